using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a worksheet has no range of its own with the requested name.
    /// </summary>
    [Serializable]
    public class NoWorksheetScopedRangeWithNameException : TalbeviaException
    {
        public NoWorksheetScopedRangeWithNameException(string worksheetName, string name)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.NoWorksheetScopedRangeNameP0FoundWorksheetP1, name, worksheetName))
        {
        }

        protected NoWorksheetScopedRangeWithNameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
