using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.ExcelInterop.Connection
{
    /// <summary>
    /// Identifies one worksheet function call by the function's name and the values it was called
    /// with, so an identical call can be answered from the connection's result cache. Values compare
    /// by Equals; a range's values (a two-dimensional array) compare cell by cell.
    /// </summary>
    public sealed class FunctionCallInfo : IEquatable<FunctionCallInfo>
    {
        private readonly object[] _parameters;

        public FunctionCallInfo(string functionName, object[] parameters)
        {
            FunctionName = functionName;
            _parameters = parameters ?? Array.Empty<object>();
        }

        public string FunctionName { get; }

        public IReadOnlyList<object> Parameters => _parameters;

        public bool Equals(FunctionCallInfo other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return string.Equals(FunctionName, other.FunctionName, StringComparison.Ordinal)
                   && _parameters.Length == other._parameters.Length
                   && _parameters.Zip(other._parameters, ParameterEquals).All(equal => equal);
        }

        public override bool Equals(object obj) => Equals(obj as FunctionCallInfo);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(FunctionName, StringComparer.Ordinal);

            foreach (var parameter in _parameters)
            {
                if (parameter is Array array)
                {
                    for (var dimension = 0; dimension < array.Rank; dimension++)
                        hash.Add(array.GetLength(dimension));

                    foreach (var item in array)
                        hash.Add(item);
                }
                else
                    hash.Add(parameter);
            }

            return hash.ToHashCode();
        }

        private static bool ParameterEquals(object first, object second)
        {
            if (first is Array firstArray && second is Array secondArray)
            {
                if (firstArray.Rank != secondArray.Rank)
                    return false;

                for (var dimension = 0; dimension < firstArray.Rank; dimension++)
                {
                    if (firstArray.GetLength(dimension) != secondArray.GetLength(dimension))
                        return false;
                }

                return firstArray.Cast<object>().SequenceEqual(secondArray.Cast<object>());
            }

            return Equals(first, second);
        }
    }
}
