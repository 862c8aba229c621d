using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when Excel has no range for the given reference.
    /// </summary>
    [Serializable]
    public class NoApplicationRangeByReferenceException : TalbeviaException
    {
        public NoApplicationRangeByReferenceException(string rangeReference)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.NoRangeByReferenceP0, rangeReference))
        {
        }

        protected NoApplicationRangeByReferenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
