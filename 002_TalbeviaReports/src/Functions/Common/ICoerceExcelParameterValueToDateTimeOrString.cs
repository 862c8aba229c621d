/*
 * Coerces an object argument to either a DateTime or a string.
 */
namespace Talbevia.Reports.Functions.Common
{
public interface ICoerceExcelParameterValueToDateTimeOrString
{
IFunctionArgument< object > CoerceToDateTimeOrString( IFunctionArgument< object > parameterValue );
}
}
