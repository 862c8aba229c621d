/*
 * Signals that setting a CSE array formula failed. The message comes from the
 * FailedToSetCseArrayFormula resource, and no inner exception is attached.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class FailedToSetCseArrayFormulaException : TalbeviaException
    {
        public FailedToSetCseArrayFormulaException()
            : base(Resources.FailedToSetCseArrayFormula)
        {
        }

        /// <summary>
        /// Deserialization path for [Serializable]; the base class restores the message and other
        /// state.
        /// </summary>
        protected FailedToSetCseArrayFormulaException(
            SerializationInfo info,
            StreamingContext context
        )
            : base(info, context)
        {
        }
    }
}
