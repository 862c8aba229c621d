// Stand-in for Excel-DNA's XlCall, written from the add-in's calls.
using System;
using System.Text;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Calls into Excel's C API. The stand-in answers the calls the add-in makes from what the
    /// host told <see cref="ExcelDnaHost"/>: the calling cell of the function being called
    /// (<see cref="ExcelDnaHost.CallFunctionFromCell"/>) and the names of the sheets
    /// (<see cref="ExcelDnaHost.SetSheetName"/>).
    /// </summary>
    public static class XlCall
    {
        private const int xlSpecial = 0x4000;

        /// <summary>The reference of the cell whose formula called the function, or #REF! outside a cell's call.</summary>
        public const int xlfCaller = 89;

        /// <summary>The text of a reference: "[Book]Sheet!R1C1", or "[Book]Sheet!$A$1" when the second argument is true.</summary>
        public const int xlfReftext = 146;

        /// <summary>The name of a reference's sheet: "[Book]Sheet".</summary>
        public const int xlSheetNm = xlSpecial | 5;

        /// <exception cref="InvalidOperationException">The host gave nothing to answer the call with.</exception>
        /// <exception cref="NotSupportedException">The stand-in does not answer this function number.</exception>
        public static object Excel(int xlFunction, params object[] parameters)
        {
            switch (xlFunction)
            {
                case xlfCaller:
                    // As Excel, #REF! when the function was not called from a cell.
                    return (object)ExcelDnaHost.Caller ?? ExcelError.ExcelErrorRef;
                case xlSheetNm:
                    return SheetName(ReferenceArgument(parameters));
                case xlfReftext:
                    var reference = ReferenceArgument(parameters);
                    var a1 = parameters.Length > 1 && parameters[1] is bool isA1 && isA1;
                    return SheetName(reference) + "!" + (a1 ? A1(reference) : R1C1(reference));
                default:
                    throw new NotSupportedException($"XlCall.Excel({xlFunction}) is not answered by the Excel-DNA stand-in.");
            }
        }

        private static ExcelReference ReferenceArgument(object[] parameters) =>
            parameters != null && parameters.Length > 0 && parameters[0] is ExcelReference reference
                ? reference
                : throw new ArgumentException("The first argument must be an ExcelReference.", nameof(parameters));

        private static string SheetName(ExcelReference reference) =>
            ExcelDnaHost.TryGetSheetName(reference.SheetId, out var name)
                ? name
                : throw new InvalidOperationException($"No sheet name was set for sheet {reference.SheetId} (ExcelDnaHost.SetSheetName).");

        private static string R1C1(ExcelReference reference)
        {
            var first = $"R{reference.RowFirst + 1}C{reference.ColumnFirst + 1}";
            return reference.RowFirst == reference.RowLast && reference.ColumnFirst == reference.ColumnLast
                ? first
                : $"{first}:R{reference.RowLast + 1}C{reference.ColumnLast + 1}";
        }

        private static string A1(ExcelReference reference)
        {
            var first = $"${ColumnLetters(reference.ColumnFirst)}${reference.RowFirst + 1}";
            return reference.RowFirst == reference.RowLast && reference.ColumnFirst == reference.ColumnLast
                ? first
                : $"{first}:${ColumnLetters(reference.ColumnLast)}${reference.RowLast + 1}";
        }

        private static string ColumnLetters(int column)
        {
            var letters = new StringBuilder();
            for (var number = column + 1; number > 0; number = (number - 1) / 26)
            {
                letters.Insert(0, (char)('A' + (number - 1) % 26));
            }

            return letters.ToString();
        }
    }
}
