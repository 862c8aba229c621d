/*
 * Checks that a function argument is an integer and returns it.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface IEnsureArgumentInteger
{
int EnsureInteger< TValue >( IFunctionArgument<TValue> value);
}
}
