/*
 * Signals that setting a dynamic array formula failed, as distinct from the CSE case. The message
 * comes from the FailedToSetDynamicArrayFormula resource, with no inner exception.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class FailedToSetDynamicArrayFormulaException : TalbeviaException
    {
        public FailedToSetDynamicArrayFormulaException()
            : base(Resources.FailedToSetDynamicArrayFormula)
        {
        }

        /// <summary>
        /// Required for [Serializable] to round-trip; the base class handles every stored field.
        /// </summary>
        protected FailedToSetDynamicArrayFormulaException(
            SerializationInfo info,
            StreamingContext context
        )
            : base(info, context)
        {
        }
    }
}
