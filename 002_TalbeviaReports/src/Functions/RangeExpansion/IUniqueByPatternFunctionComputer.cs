/*
 * Filters a 2-D range argument to unique values that match a pattern, using a column index passed
 * as an object.
 */
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface IUniqueByPatternFunctionComputer
{
object[ , ] Compute( IFunctionArgument< object[ , ] > range , IFunctionArgument< string > pattern , IFunctionArgument< object > columnIndexObject );
}
}
