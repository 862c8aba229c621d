using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when code that must run on Excel's main thread runs on another one.
    /// </summary>
    [Serializable]
    public class ThreadIsNotMainException : Exception
    {
        public ThreadIsNotMainException()
            : base("The current thread is not Excel's main thread.")
        {
        }

        protected ThreadIsNotMainException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
