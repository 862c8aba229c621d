/*
 * Coerces a function argument of any type to bool, using a default when the argument is missing.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface ICoerceExcelParameterValueToBoolean
{
IFunctionArgument< bool > CoerceToBooleanWithDefault< TSource >( IFunctionArgument< TSource > parameter , bool defaultIfMissing );
}
}
