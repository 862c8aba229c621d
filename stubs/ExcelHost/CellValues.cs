// Stand-in for Excel's cell values: what a cell holds, what COM hands out and takes in, how a value is displayed.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ExcelDna.Integration;

namespace ExcelHost
{
    /// <summary>
    /// A cell holds null (empty), a double, a string, a bool or an <see cref="ExcelError"/> (the
    /// Excel-DNA error codes; the stub's enum names only #N/A, the others are its numeric values).
    /// Through COM an error is the Int32 0x800A07D0 + code, as the interop assemblies hand it out.
    /// </summary>
    public static class CellValues
    {
        public static readonly ExcelError Null = (ExcelError)0;
        public static readonly ExcelError Div0 = (ExcelError)7;
        public static readonly ExcelError Value = (ExcelError)15;
        public static readonly ExcelError Ref = (ExcelError)23;
        public static readonly ExcelError Name = (ExcelError)29;
        public static readonly ExcelError Num = (ExcelError)36;
        public static readonly ExcelError NA = ExcelError.ExcelErrorNA;
        public static readonly ExcelError Spill = (ExcelError)45;

        private static readonly (ExcelError Error, string Text)[] ErrorTexts =
        {
            (Null, "#NULL!"), (Div0, "#DIV/0!"), (Value, "#VALUE!"), (Ref, "#REF!"), (Name, "#NAME?"),
            (Num, "#NUM!"), (NA, "#N/A"), ((ExcelError)43, "#GETTING_DATA"), (Spill, "#SPILL!"), ((ExcelError)47, "#CALC!"),
        };

        private const int ComErrorBase = unchecked((int)0x800A07D0);

        public static string ErrorText(ExcelError error) =>
            ErrorTexts.FirstOrDefault(e => e.Error == error).Text ?? "#ERR" + (int)error;

        public static bool TryParseError(string text, out ExcelError error)
        {
            foreach (var (e, t) in ErrorTexts)
            {
                if (string.Equals(t, text, StringComparison.OrdinalIgnoreCase))
                {
                    error = e;
                    return true;
                }
            }

            error = default;
            return false;
        }

        /// <summary>A cell's value as Value2 returns it.</summary>
        public static object ToCom(object value) => value is ExcelError error ? ComErrorBase + (int)error : value;

        /// <summary>A value written through COM (Value, Value2) as the cell keeps it; strings are read as typed input.</summary>
        public static object FromCom(object value)
        {
            switch (value)
            {
                case null:
                case Missing _:
                case DBNull _:
                case ExcelEmpty _:
                case ExcelMissing _:
                    return null;
                case string s:
                    return ParseInput(s);
                case bool _:
                case double _:
                case ExcelError _:
                    return value;
                case DateTime d:
                    return d.ToOADate();
                case ErrorWrapper w:
                    return (ExcelError)(w.ErrorCode - ComErrorBase);
                case IConvertible c when IsNumeric(value):
                    return c.ToDouble(CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public static bool IsNumeric(object value) =>
            value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
            || value is long || value is ulong || value is float || value is double || value is decimal;

        /// <summary>Text as a user types it into a cell: a number, TRUE/FALSE, an error, or text ('text keeps it text).</summary>
        public static object ParseInput(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            if (text[0] == '\'')
            {
                return text.Substring(1);
            }

            var trimmed = text.Trim();
            if (string.Equals(trimmed, "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(trimmed, "FALSE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (TryParseError(trimmed, out var error))
            {
                return error;
            }

            var percent = trimmed.EndsWith("%", StringComparison.Ordinal);
            var number = percent ? trimmed.Substring(0, trimmed.Length - 1) : trimmed;
            if (double.TryParse(number, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var d)
                || double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return percent ? d / 100 : d;
            }

            return text;
        }

        /// <summary>How the cell shows the value (Range.Text): the number format applied to numbers.</summary>
        public static string Display(object value, string numberFormat)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case ExcelError e:
                    return ErrorText(e);
                case double d:
                    return FormatNumber(d, numberFormat);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public static bool IsDateFormat(string numberFormat)
        {
            if (string.IsNullOrEmpty(numberFormat) || numberFormat.Equals("General", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var f = numberFormat.ToLowerInvariant();
            return (f.Contains("y") || f.Contains("d") || f.Contains("h")) && !f.Contains("0") && !f.Contains("#");
        }

        private static string FormatNumber(double d, string numberFormat)
        {
            if (string.IsNullOrEmpty(numberFormat) || numberFormat.Equals("General", StringComparison.OrdinalIgnoreCase) || numberFormat == "@")
            {
                return d.ToString("G15", CultureInfo.InvariantCulture);
            }

            try
            {
                if (IsDateFormat(numberFormat))
                {
                    // Excel's m is a month, except next to h or s where it is minutes.
                    var format = numberFormat.Replace("m", "M").Replace("hh:MM", "HH:mm").Replace("h:MM", "H:mm").Replace(":ss", ":ss");
                    return DateTime.FromOADate(d).ToString(format, CultureInfo.InvariantCulture);
                }

                return d.ToString(numberFormat, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return d.ToString("G15", CultureInfo.InvariantCulture);
            }
        }
    }
}
