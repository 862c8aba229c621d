using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Thrown when a required worksheet function argument was left out or blank.
    /// </summary>
    [Serializable]
    public class MissingRequiredFunctionArgumentException : TalbeviaFunctionArgumentException
    {
        public MissingRequiredFunctionArgumentException(string argumentName)
            : base(argumentName, string.Format(Resources.ParameterP0IsRequired, argumentName))
        {
        }

        protected MissingRequiredFunctionArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
