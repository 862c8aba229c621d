/*
 * Exception from the TalbeviaException hierarchy that carries only a message, with no extra
 * fields.
 */
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    [System.Serializable]
    public class VbaExecutionScopeException : TalbeviaException
    {
        public VbaExecutionScopeException(string errorMessage) : base(errorMessage)
        {
        }

        /// <summary>
        /// Needed with [Serializable] so a deserialized instance can be rebuilt through the base.
        /// </summary>
        protected VbaExecutionScopeException(SerializationInfo info, StreamingContext context) : 
            base(info, context)
        {
        }
    }
}
