using System;
using System.Text.RegularExpressions;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// A From/To argument is either a date or a financial period: text in the period form MM-YYYY
    /// stays text, a date (a serial number, as Excel passes dates, or text that reads as a date)
    /// becomes a DateTime, and anything else is left as it is. A missing value stays missing.
    /// </summary>
    public class CoerceToDateTimeOrPeriodService : ICoerceExcelParameterValueToDateTimeOrString
    {
        private static readonly Regex _periodRegex = new Regex(@"^\d{2}-\d{4}$", RegexOptions.Compiled);

        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly ITryCoerceToDateTime _tryCoerceToDateTime;

        public CoerceToDateTimeOrPeriodService(IIsArgumentMissing isArgumentMissing, ITryCoerceToDateTime tryCoerceToDateTime)
        {
            _isArgumentMissing = isArgumentMissing;
            _tryCoerceToDateTime = tryCoerceToDateTime;
        }

        public IFunctionArgument<object> CoerceToDateTimeOrString(IFunctionArgument<object> parameterValue)
        {
            if (_isArgumentMissing.IsMissing(parameterValue))
                return parameterValue;

            switch (parameterValue.Value)
            {
                case double serialNumber:
                    return parameterValue.WithNewValue(DateTime.FromOADate(serialNumber));
                case string text when _periodRegex.IsMatch(text.Trim()):
                    return parameterValue.WithNewValue(text.Trim());
                case string text when _tryCoerceToDateTime.TryCoerce(text) is DateTime date:
                    return parameterValue.WithNewValue(date);
                default:
                    return parameterValue;
            }
        }
    }
}
