/*
 * Serializable exception raised for a target file path when overwriting is not enabled, with the
 * path shown in a resource message.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.Properties;
    using Core.ErrorHandling;
    using Core.Util;

    [Serializable]
    public class DistributionOverwriteNotEnabledException : TalbeviaException
    {
        /// <summary>
        /// The path is the single format argument, so the resource text needs one placeholder to
        /// show it.
        /// </summary>
        public DistributionOverwriteNotEnabledException(string targetFilePath)
            : base(Resources.DistributionOverwriteNotEnabled.Format(targetFilePath))
        {
        }

        protected DistributionOverwriteNotEnabledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
