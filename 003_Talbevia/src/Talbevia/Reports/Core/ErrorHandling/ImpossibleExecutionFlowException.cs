using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown where the code reaches a state its own logic rules out, i.e. a bug, not a user error.
    /// </summary>
    [Serializable]
    public class ImpossibleExecutionFlowException : Exception
    {
        public ImpossibleExecutionFlowException(string message)
            : base(message)
        {
        }

        protected ImpossibleExecutionFlowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
