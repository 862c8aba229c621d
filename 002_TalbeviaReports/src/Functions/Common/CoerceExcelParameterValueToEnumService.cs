using System;
using System.Globalization;
using System.Linq;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Reads an enum argument by its number (as the argument suggestions offer it, e.g. 1, 2, 3)
    /// or by its name in any case.
    /// </summary>
    public class CoerceExcelParameterValueToEnumService : ICoerceExcelParameterValueToEnum
    {
        private readonly IIsArgumentMissing _isArgumentMissing;

        public CoerceExcelParameterValueToEnumService(IIsArgumentMissing isArgumentMissing)
        {
            _isArgumentMissing = isArgumentMissing;
        }

        public IFunctionArgument<TEnum> CoerceToEnumWithDefault<TSource, TEnum>(IFunctionArgument<TSource> value, TEnum defaultIfMissing)
        {
            if (_isArgumentMissing.IsMissing(value))
                return FunctionArgument.Create(defaultIfMissing, value.Name);

            var enumType = typeof(TEnum);
            object number = null;
            switch (value.Value)
            {
                case double real when real == Math.Floor(real):
                    number = Convert.ChangeType(real, Enum.GetUnderlyingType(enumType), CultureInfo.InvariantCulture);
                    break;
                case int integer:
                    number = Convert.ChangeType(integer, Enum.GetUnderlyingType(enumType), CultureInfo.InvariantCulture);
                    break;
                case string text when int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var parsed):
                    number = Convert.ChangeType(parsed, Enum.GetUnderlyingType(enumType), CultureInfo.InvariantCulture);
                    break;
                case string text when Enum.GetNames(enumType).Any(name => string.Equals(name, text.Trim(), StringComparison.OrdinalIgnoreCase)):
                    return FunctionArgument.Create((TEnum)Enum.Parse(enumType, text.Trim(), ignoreCase: true), value.Name);
            }

            if (number == null || !Enum.IsDefined(enumType, number))
            {
                var allowedValues = string.Join(", ", Enum.GetValues(enumType).Cast<object>()
                    .Select(allowed => Convert.ToInt64(allowed, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture)));
                throw new TalbeviaFunctionArgumentException(value.Name,
                    string.Format(Resources.ValueP0ForArgumentP1IsNotOneOfAllowedValuesP2, value.Value, value.Name, allowedValues));
            }

            return FunctionArgument.Create((TEnum)Enum.ToObject(enumType, number), value.Name);
        }
    }
}
