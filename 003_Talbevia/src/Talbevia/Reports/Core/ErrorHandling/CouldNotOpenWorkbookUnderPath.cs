using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when Excel fails to open the workbook at a path; the cause is the inner exception.
    /// </summary>
    [Serializable]
    public class CouldNotOpenWorkbookUnderPath : TalbeviaException
    {
        public CouldNotOpenWorkbookUnderPath(string path, Exception innerException)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.CouldNotOpenWorkbookUnderPathP0, path), innerException)
        {
        }

        protected CouldNotOpenWorkbookUnderPath(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
