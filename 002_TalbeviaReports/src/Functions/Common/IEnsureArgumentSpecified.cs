/*
 * Checks that a function argument was specified, returning nothing.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface IEnsureArgumentSpecified
{
void EnsureSpecified< TValue >( IFunctionArgument<TValue> value);
}

}
