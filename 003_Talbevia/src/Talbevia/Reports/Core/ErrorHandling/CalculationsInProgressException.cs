using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a command cannot start because Excel is still calculating.
    /// </summary>
    [Serializable]
    public class CalculationsInProgressException : TalbeviaException
    {
        public CalculationsInProgressException()
            : base(Resources.CalculationsInProgress)
        {
        }

        protected CalculationsInProgressException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
