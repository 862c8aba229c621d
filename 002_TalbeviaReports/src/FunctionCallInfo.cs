using System;
using System.Collections.Generic;
using Talbevia.Reports.Util;

namespace Talbevia.Reports
{
    /// <summary>
    /// Identifies a worksheet function call by the function's name and its argument values, so
    /// that identical calls on one connection share a cached result whatever cell they are in.
    /// </summary>
    public sealed class FunctionCallInfo : IEquatable<FunctionCallInfo>
    {
        public FunctionCallInfo(string functionName, IReadOnlyList<object> arguments)
        {
            FunctionName = functionName;
            Arguments = arguments ?? Array.Empty<object>();
        }

        public string FunctionName { get; }

        public IReadOnlyList<object> Arguments { get; }

        public bool Equals(FunctionCallInfo other)
        {
            return other != null
                && string.Equals(FunctionName, other.FunctionName, StringComparison.Ordinal)
                && ObjectArrayEqualityComparer.Instance.Equals(Arguments, other.Arguments);
        }

        public override bool Equals(object obj) => Equals(obj as FunctionCallInfo);

        public override int GetHashCode()
        {
            unchecked
            {
                return ((FunctionName?.GetHashCode() ?? 0) * 397) ^ ObjectArrayEqualityComparer.Instance.GetHashCode(Arguments);
            }
        }
    }
}
