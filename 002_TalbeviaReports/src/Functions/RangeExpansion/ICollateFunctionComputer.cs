/*
 * Combines three 2-D arrays and a rest array into one 2-D array.
 */
namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface ICollateFunctionComputer
{
object[ , ] Compute( object[ , ] first , object[ , ] second , object[ , ] third , object[] rest );
}
}
