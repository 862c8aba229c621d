/*
 * Declares an empty, sealed marker attribute with no members or behavior.
 */
using System;

#pragma warning disable 1591 // Ignore "Missing XML comment for publicly visible type or member"

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {

    }
}
