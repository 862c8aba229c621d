/*
 * Named argument value, plus a typed covariant view whose Value hides the object-typed one.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface IFunctionArgument<out TValue> : IFunctionArgument
{
new TValue Value { get; }
}

public interface IFunctionArgument
{
object Value { get; }
string Name { get; }
}
}
