using System;
using System.Globalization;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Excel passes numbers as doubles; a whole double, an int or text holding a whole number is
    /// an integer, anything else fails naming the argument.
    /// </summary>
    public class EnsureArgumentIntegerService : IEnsureArgumentInteger
    {
        public int EnsureInteger<TValue>(IFunctionArgument<TValue> value)
        {
            switch (value.Value)
            {
                case int integer:
                    return integer;
                case double number when number == Math.Floor(number) && number >= int.MinValue && number <= int.MaxValue:
                    return (int)number;
                case string text when int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var parsed):
                    return parsed;
                default:
                    throw new TalbeviaFunctionArgumentException(value.Name,
                        string.Format(Resources.ExpectedArgumentP0ToBeIntegerButWasP1, value.Name, value.Value));
            }
        }
    }
}
