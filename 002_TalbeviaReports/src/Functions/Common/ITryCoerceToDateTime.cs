/*
 * Attempts to parse a string as a DateTime, yielding a nullable result.
 */
using System;

namespace Talbevia.Reports.Functions.Common
{
public interface ITryCoerceToDateTime
{
DateTime? TryCoerce( string value );
}
}
