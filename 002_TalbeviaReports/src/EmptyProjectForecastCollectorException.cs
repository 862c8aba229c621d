using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports
{
    /// <summary>
    /// Thrown when an upload finds no project forecast function in the source sheet.
    /// </summary>
    [Serializable]
    public class EmptyProjectForecastCollectorException : TalbeviaException
    {
        public EmptyProjectForecastCollectorException()
            : base(string.Format(CultureInfo.CurrentCulture, Resources.EmptyProjectForecastCollectorException, Resources.ProjectForecastWritebackSheet))
        {
        }

        protected EmptyProjectForecastCollectorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
