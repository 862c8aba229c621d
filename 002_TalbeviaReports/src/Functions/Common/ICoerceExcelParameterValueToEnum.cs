/*
 * Coerces a function argument to an enum type, falling back to a default when the argument is
 * missing.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface ICoerceExcelParameterValueToEnum
{
IFunctionArgument< TEnum > CoerceToEnumWithDefault< TSource , TEnum >( IFunctionArgument< TSource > value , TEnum defaultIfMissing );
}
}
