/*
 * Exception whose message is a resource template filled in with the given mail-sending option
 * value, and which can be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution
{
    [Serializable]
    public class InvalidEmailDeliveryOptionException : TalbeviaException
    {
        public InvalidEmailDeliveryOptionException(string mailSendingOption) : base(Resources.InvalidEmailDeliveryOptionP0.Format(mailSendingOption))
        {
        }

        /// <summary>
        /// Serialization constructor: it passes the stored state to the base type so a deserialized
        /// instance is restored.
        /// </summary>
        protected InvalidEmailDeliveryOptionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
