using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a cell being read holds an Excel error value.
    /// </summary>
    [Serializable]
    public class ErrorInCellException : TalbeviaException
    {
        public ErrorInCellException(string fieldName)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.ErrorInCellP0, fieldName))
        {
        }

        protected ErrorInCellException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
