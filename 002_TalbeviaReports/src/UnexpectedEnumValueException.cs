using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports
{
    /// <summary>
    /// Thrown where a switch meets an enum value it has no case for, i.e. a bug, not a user error.
    /// </summary>
    [Serializable]
    public class UnexpectedEnumValueException : Exception
    {
        public UnexpectedEnumValueException(string enumName, object value)
            : base($"Unexpected value {value} of enum {enumName}.")
        {
        }

        protected UnexpectedEnumValueException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
