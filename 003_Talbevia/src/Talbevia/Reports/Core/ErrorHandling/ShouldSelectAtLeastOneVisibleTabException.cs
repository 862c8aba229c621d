using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a selection of tabs leaves no visible tab in the workbook.
    /// </summary>
    [Serializable]
    public class ShouldSelectAtLeastOneVisibleTabException : TalbeviaException
    {
        public ShouldSelectAtLeastOneVisibleTabException()
            : base(Resources.ShouldSelectAtLeastOneVisibleTab)
        {
        }

        protected ShouldSelectAtLeastOneVisibleTabException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
