using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a name matches more than one range of a workbook, so no single range can be chosen.
    /// </summary>
    [Serializable]
    public class MoreThanOneRangeWithNameExistsInWorkbookException : TalbeviaException
    {
        public MoreThanOneRangeWithNameExistsInWorkbookException(string name)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.MoreThanOneRangeWithNameP0ExistsInWorkbook, name))
        {
        }

        protected MoreThanOneRangeWithNameExistsInWorkbookException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
