/*
 * Tests whether a typed function argument or a raw object value is missing.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface IIsArgumentMissing
{
bool IsMissing< TValue >( IFunctionArgument<TValue> value);
bool IsMissing( object value);
}
}
