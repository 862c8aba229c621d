using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// This exception is thrown when a distribution is requested for an unknown format.
    /// </summary>
    [Serializable]
    public class UnsupportedDistributionFormatException : Core.ErrorHandling.TalbeviaException
    {
        /// <summary>
        /// Item must not be null, because its Format is read to build the message before the base
        /// constructor runs.
        /// </summary>
        public UnsupportedDistributionFormatException(DistributionTemplateDetail item)
            : base(Core.Util.StringExtensions.Format(Core.Properties.Resources.UnsupportedDistributionFormat, item.Format))
        {

        }

        /// <summary>
        /// Deserialization constructor that lets this serializable exception be rebuilt from stored
        /// data.
        /// </summary>
        protected UnsupportedDistributionFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
