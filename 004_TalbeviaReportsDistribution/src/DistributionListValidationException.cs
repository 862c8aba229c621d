/*
 * Serializable exception carrying caller-supplied validation text, titled with the
 * DistributionListErrors resource.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.Properties;
    using Core.ErrorHandling;

    [Serializable]
    public class DistributionListValidationException : TalbeviaException
    {
        public DistributionListValidationException(string errorMessage)
            : base(errorMessage)
        {
            // Title is set after the base call; the caller's message is passed through as is,
            // without formatting.
            this.Title = Resources.DistributionListErrors;
        }

        protected DistributionListValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
