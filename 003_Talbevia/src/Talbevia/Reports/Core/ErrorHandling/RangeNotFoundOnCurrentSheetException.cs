using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a required named range is missing from the sheet being read.
    /// </summary>
    [Serializable]
    public class RangeNotFoundOnCurrentSheetException : TalbeviaException
    {
        public RangeNotFoundOnCurrentSheetException(string name)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.RangeP0NotFoundOnCurrentSheet, name))
        {
        }

        protected RangeNotFoundOnCurrentSheetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
