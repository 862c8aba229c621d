using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a workbook has no worksheet with the requested name.
    /// </summary>
    [Serializable]
    public class NoWorksheetWithNameExistsInWorkbookException : TalbeviaException
    {
        public NoWorksheetWithNameExistsInWorkbookException(string workbookName, string worksheetName)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.NoWorksheetWithNameP0ExistsInWorkbookP1, worksheetName, workbookName))
        {
        }

        protected NoWorksheetWithNameExistsInWorkbookException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
