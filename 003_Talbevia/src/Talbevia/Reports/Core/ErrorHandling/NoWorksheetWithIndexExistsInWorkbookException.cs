using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a workbook has no worksheet at the requested 1-based index.
    /// </summary>
    [Serializable]
    public class NoWorksheetWithIndexExistsInWorkbookException : TalbeviaException
    {
        public NoWorksheetWithIndexExistsInWorkbookException(string workbookName, int index)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.NoWorksheetWithIndexP0ExistsInWorkbookP1, index, workbookName))
        {
        }

        protected NoWorksheetWithIndexExistsInWorkbookException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
