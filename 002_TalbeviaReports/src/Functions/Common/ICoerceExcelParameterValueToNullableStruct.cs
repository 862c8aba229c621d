/*
 * Coerces a raw parameter object into a nullable int, decimal or DateTime, with the parameter name
 * passed alongside each value.
 */
using System;

namespace Talbevia.Reports.Functions.Common
{
public interface ICoerceExcelParameterValueToNullableStruct
{
int? CoerceToNullableInt( object parameterValue , string parameterName );
decimal? CoerceToNullableDecimal( object parameterValue , string parameterName );
DateTime? CoerceToNullableDateTime( object parameterValue , string parameterName );
}
}
