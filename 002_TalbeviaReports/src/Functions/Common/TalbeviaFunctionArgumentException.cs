using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Thrown when a worksheet function's argument is wrong; names the argument.
    /// </summary>
    [Serializable]
    public class TalbeviaFunctionArgumentException : TalbeviaException
    {
        public TalbeviaFunctionArgumentException(string argumentName, string message)
            : base(message)
        {
            ArgumentName = argumentName;
        }

        protected TalbeviaFunctionArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ArgumentName = info.GetString(nameof(ArgumentName));
        }

        public string ArgumentName { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ArgumentName), ArgumentName);
        }
    }
}
