/*
 * Attempts to coerce an object to bool, yielding a nullable result.
 */
using System;

namespace Talbevia.Reports.Functions.Common
{
public interface ITryCoerceToBoolean
{
Nullable< bool > TryCoerce( object value );
}
}
