/*
 * Wraps a registry base path so it is passed as a distinct, typed constructor argument.
 */
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Core.Persistence
{
    [ExcludeFromCodeCoverage]
    public struct BasePathValue
    {
        public readonly string Value;

        public BasePathValue(string value)
        {
            Value = value;
        }
    }
}
