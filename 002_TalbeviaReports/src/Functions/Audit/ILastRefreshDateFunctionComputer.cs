/*
 * Computes the last refresh date as a double, taking no arguments.
 */
namespace Talbevia.Reports.Functions.Audit
{
public interface ILastRefreshDateFunctionComputer
{
double Compute( );
}
}
