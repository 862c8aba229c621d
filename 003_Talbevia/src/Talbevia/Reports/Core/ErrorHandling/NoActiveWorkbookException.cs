using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when an operation needs the active workbook and none is open.
    /// </summary>
    [Serializable]
    public class NoActiveWorkbookException : TalbeviaException
    {
        public NoActiveWorkbookException()
            : base(Resources.NoWorkbookOpen)
        {
        }

        protected NoActiveWorkbookException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
