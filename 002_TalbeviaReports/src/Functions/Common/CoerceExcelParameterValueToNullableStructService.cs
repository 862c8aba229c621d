using System;
using System.Globalization;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// A missing argument gives null; numbers come from Excel as doubles (dates as serial
    /// numbers) or as text in the user's culture.
    /// </summary>
    public class CoerceExcelParameterValueToNullableStructService : ICoerceExcelParameterValueToNullableStruct
    {
        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly ITryCoerceToDateTime _tryCoerceToDateTime;

        public CoerceExcelParameterValueToNullableStructService(IIsArgumentMissing isArgumentMissing, ITryCoerceToDateTime tryCoerceToDateTime)
        {
            _isArgumentMissing = isArgumentMissing;
            _tryCoerceToDateTime = tryCoerceToDateTime;
        }

        public int? CoerceToNullableInt(object parameterValue, string parameterName)
        {
            var number = CoerceToNullableDecimal(parameterValue, parameterName);
            if (number.HasValue && number.Value != decimal.Truncate(number.Value))
                throw new TalbeviaFunctionArgumentException(parameterName,
                    string.Format(Resources.ExpectedArgumentP0ToBeIntegerButWasP1, parameterName, parameterValue));

            return (int?)number;
        }

        public decimal? CoerceToNullableDecimal(object parameterValue, string parameterName)
        {
            if (_isArgumentMissing.IsMissing(parameterValue))
                return null;

            switch (parameterValue)
            {
                case double number:
                    return (decimal)number;
                case int number:
                    return number;
                case decimal number:
                    return number;
                case string text when decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out var parsed):
                    return parsed;
                default:
                    throw NotConvertible(parameterValue, parameterName);
            }
        }

        public DateTime? CoerceToNullableDateTime(object parameterValue, string parameterName)
        {
            if (_isArgumentMissing.IsMissing(parameterValue))
                return null;

            switch (parameterValue)
            {
                case DateTime date:
                    return date;
                case double serialNumber:
                    return DateTime.FromOADate(serialNumber);
                case string text:
                    return _tryCoerceToDateTime.TryCoerce(text) ?? throw NotConvertible(parameterValue, parameterName);
                default:
                    throw NotConvertible(parameterValue, parameterName);
            }
        }

        private static TalbeviaFunctionArgumentException NotConvertible(object parameterValue, string parameterName)
        {
            return new TalbeviaFunctionArgumentException(parameterName,
                string.Format(Resources.ValueP0ForArgumentP1CannotConvertToNumber, parameterValue, parameterName));
        }
    }
}
