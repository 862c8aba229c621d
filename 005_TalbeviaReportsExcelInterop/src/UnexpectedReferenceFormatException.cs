/*
 * Exception whose message embeds an unrecognized Excel reference format string, deriving from
 * TalbeviaException.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class UnexpectedReferenceFormatException : TalbeviaException
    {
        public UnexpectedReferenceFormatException(string referenceFormat) : base($"Unexpected Excel reference format: {referenceFormat}")
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base constructor.
        /// </summary>
        protected UnexpectedReferenceFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
