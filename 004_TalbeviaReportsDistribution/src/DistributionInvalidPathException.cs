/*
 * Serializable exception reporting a target file path that distribution rejected, with the path
 * placed into a resource message.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.Properties;
    using Core.ErrorHandling;
    using Core.Util;

    [Serializable]
    public class DistributionInvalidPathException : TalbeviaException
    {
        /// <summary>
        /// The path is the only format argument, so the resource text should contain a single
        /// placeholder.
        /// </summary>
        public DistributionInvalidPathException(string targetFilePath)
            : base(Resources.DistributionInvalidPath.Format(targetFilePath))
        {
        }

        protected DistributionInvalidPathException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
