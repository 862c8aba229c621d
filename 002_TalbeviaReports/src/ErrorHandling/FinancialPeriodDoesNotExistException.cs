using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.ErrorHandling
{
    /// <summary>
    /// Thrown when a financial period is not among the connection's periods.
    /// </summary>
    [Serializable]
    public class FinancialPeriodDoesNotExistException : TalbeviaException
    {
        public FinancialPeriodDoesNotExistException(string financialPeriod)
            : base(string.Format(Resources.FinancialPeriodDoesNotExist, financialPeriod))
        {
        }

        protected FinancialPeriodDoesNotExistException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
