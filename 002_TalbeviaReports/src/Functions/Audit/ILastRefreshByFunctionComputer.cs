/*
 * Computes the last-refresh-by value as a string, taking no arguments.
 */
namespace Talbevia.Reports.Functions.Audit
{
public interface ILastRefreshByFunctionComputer
{
string Compute( );
}
}
