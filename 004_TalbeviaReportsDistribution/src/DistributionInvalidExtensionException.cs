/*
 * Serializable exception describing a distribution template item whose format does not match the
 * requested target file extension.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.Properties;
    using Core.ErrorHandling;
    using Core.Util;

    [Serializable]
    public class DistributionInvalidExtensionException : TalbeviaException
    {
        /// <summary>
        /// The resource text is formatted with the target extension first and item.Format second,
        /// so its placeholders must follow that order; a null item throws before the base
        /// constructor runs.
        /// </summary>
        public DistributionInvalidExtensionException(DistributionTemplateDetail item, string targetExtension)
            : base(Resources.DistributionInvalidExtension.Format(targetExtension, item.Format))
        {
        }

        protected DistributionInvalidExtensionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
