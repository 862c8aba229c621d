// Stand-in for Excel's cell addressing: A1 and R1C1 addresses of cell rectangles, written and read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ExcelHost
{
    /// <summary>A rectangle of cells; rows and columns are 1-based and inclusive.</summary>
    public readonly struct Rect : IEquatable<Rect>
    {
        public Rect(int top, int left, int bottom, int right)
        {
            Top = Math.Min(top, bottom);
            Left = Math.Min(left, right);
            Bottom = Math.Max(top, bottom);
            Right = Math.Max(left, right);
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }
        public int RowCount => Bottom - Top + 1;
        public int ColumnCount => Right - Left + 1;
        public bool IsSingleCell => Top == Bottom && Left == Right;
        public bool IsEntireRows => Left == 1 && Right == CellAddress.MaxColumns;
        public bool IsEntireColumns => Top == 1 && Bottom == CellAddress.MaxRows;

        public static Rect Cell(int row, int column) => new Rect(row, column, row, column);

        public bool Contains(int row, int column) => row >= Top && row <= Bottom && column >= Left && column <= Right;

        public bool Intersects(Rect other) =>
            other.Top <= Bottom && other.Bottom >= Top && other.Left <= Right && other.Right >= Left;

        public Rect? Intersect(Rect other) =>
            Intersects(other)
                ? new Rect(Math.Max(Top, other.Top), Math.Max(Left, other.Left), Math.Min(Bottom, other.Bottom), Math.Min(Right, other.Right))
                : (Rect?)null;

        public Rect Union(Rect other) =>
            new Rect(Math.Min(Top, other.Top), Math.Min(Left, other.Left), Math.Max(Bottom, other.Bottom), Math.Max(Right, other.Right));

        public bool Equals(Rect other) => Top == other.Top && Left == other.Left && Bottom == other.Bottom && Right == other.Right;

        public override bool Equals(object obj) => obj is Rect other && Equals(other);

        public override int GetHashCode() => (Top * 397) ^ (Left * 17) ^ (Bottom * 31) ^ Right;

        public override string ToString() => CellAddress.FormatA1(this, false, false);
    }

    public static class CellAddress
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        private static readonly Regex CellPattern = new Regex(@"^(\$?)([A-Za-z]{1,3})(\$?)(\d{1,7})$", RegexOptions.Compiled);
        private static readonly Regex ColumnPattern = new Regex(@"^(\$?)([A-Za-z]{1,3})$", RegexOptions.Compiled);
        private static readonly Regex RowPattern = new Regex(@"^(\$?)(\d{1,7})$", RegexOptions.Compiled);

        public static string ColumnName(int column)
        {
            var name = new StringBuilder();
            while (column > 0)
            {
                var rest = (column - 1) % 26;
                name.Insert(0, (char)('A' + rest));
                column = (column - 1) / 26;
            }

            return name.ToString();
        }

        public static int ColumnNumber(string letters)
        {
            var column = 0;
            foreach (var c in letters.ToUpperInvariant())
            {
                column = column * 26 + (c - 'A' + 1);
            }

            return column;
        }

        /// <summary>A single cell "A1" / "$A$1"; false when the text is not one.</summary>
        public static bool TryParseCell(string text, out int row, out int column, out bool rowAbsolute, out bool columnAbsolute)
        {
            row = column = 0;
            rowAbsolute = columnAbsolute = false;
            var match = CellPattern.Match(text);
            if (!match.Success)
            {
                return false;
            }

            column = ColumnNumber(match.Groups[2].Value);
            row = int.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
            columnAbsolute = match.Groups[1].Length > 0;
            rowAbsolute = match.Groups[3].Length > 0;
            return row >= 1 && row <= MaxRows && column >= 1 && column <= MaxColumns;
        }

        /// <summary>
        /// One area without a sheet: "A1", "A1:B3", "A:C" (whole columns), "2:4" (whole rows).
        /// </summary>
        public static bool TryParseArea(string text, out Rect rect)
        {
            rect = default;
            var parts = text.Trim().Split(':');
            if (parts.Length == 1)
            {
                if (TryParseCell(parts[0], out var r, out var c, out _, out _))
                {
                    rect = Rect.Cell(r, c);
                    return true;
                }

                return false;
            }

            if (parts.Length != 2)
            {
                return false;
            }

            if (TryParseCell(parts[0], out var r1, out var c1, out _, out _) && TryParseCell(parts[1], out var r2, out var c2, out _, out _))
            {
                rect = new Rect(r1, c1, r2, c2);
                return true;
            }

            var col1 = ColumnPattern.Match(parts[0]);
            var col2 = ColumnPattern.Match(parts[1]);
            if (col1.Success && col2.Success)
            {
                rect = new Rect(1, ColumnNumber(col1.Groups[2].Value), MaxRows, ColumnNumber(col2.Groups[2].Value));
                return rect.Right <= MaxColumns;
            }

            var row1 = RowPattern.Match(parts[0]);
            var row2 = RowPattern.Match(parts[1]);
            if (row1.Success && row2.Success)
            {
                rect = new Rect(int.Parse(row1.Groups[2].Value, CultureInfo.InvariantCulture), 1,
                    int.Parse(row2.Groups[2].Value, CultureInfo.InvariantCulture), MaxColumns);
                return rect.Top >= 1 && rect.Bottom <= MaxRows;
            }

            return false;
        }

        /// <summary>
        /// A whole address: optional sheet ("Sheet1!", "'My sheet'!", "[Book1]Sheet1!") and one or
        /// more areas separated by commas. The sheet part comes back unquoted, null when absent.
        /// </summary>
        public static bool TryParse(string text, out string workbookName, out string sheetName, out List<Rect> areas)
        {
            workbookName = null;
            sheetName = null;
            areas = new List<Rect>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim();
            var bang = text.LastIndexOf('!');
            if (bang >= 0)
            {
                var sheet = text.Substring(0, bang);
                text = text.Substring(bang + 1);
                if (sheet.Length >= 2 && sheet[0] == '\'' && sheet[sheet.Length - 1] == '\'')
                {
                    sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
                }

                if (sheet.StartsWith("[", StringComparison.Ordinal) && sheet.IndexOf(']') > 0)
                {
                    workbookName = sheet.Substring(1, sheet.IndexOf(']') - 1);
                    sheet = sheet.Substring(sheet.IndexOf(']') + 1);
                }

                sheetName = sheet;
            }

            foreach (var part in text.Split(','))
            {
                if (!TryParseArea(part, out var rect))
                {
                    return false;
                }

                areas.Add(rect);
            }

            return areas.Count > 0;
        }

        public static string FormatCell(int row, int column, bool rowAbsolute, bool columnAbsolute) =>
            (columnAbsolute ? "$" : string.Empty) + ColumnName(column) + (rowAbsolute ? "$" : string.Empty) + row.ToString(CultureInfo.InvariantCulture);

        public static string FormatA1(Rect rect, bool rowAbsolute, bool columnAbsolute)
        {
            var r = rowAbsolute ? "$" : string.Empty;
            var c = columnAbsolute ? "$" : string.Empty;
            if (rect.IsEntireColumns && !rect.IsEntireRows)
            {
                return c + ColumnName(rect.Left) + ":" + c + ColumnName(rect.Right);
            }

            if (rect.IsEntireRows && !rect.IsEntireColumns)
            {
                return r + rect.Top.ToString(CultureInfo.InvariantCulture) + ":" + r + rect.Bottom.ToString(CultureInfo.InvariantCulture);
            }

            var first = FormatCell(rect.Top, rect.Left, rowAbsolute, columnAbsolute);
            return rect.IsSingleCell ? first : first + ":" + FormatCell(rect.Bottom, rect.Right, rowAbsolute, columnAbsolute);
        }

        /// <summary>R1C1 address; relative parts are offsets from (baseRow, baseColumn).</summary>
        public static string FormatR1C1(Rect rect, bool rowAbsolute, bool columnAbsolute, int baseRow, int baseColumn)
        {
            string Row(int row) => rowAbsolute ? "R" + row : row == baseRow ? "R" : "R[" + (row - baseRow) + "]";
            string Column(int column) => columnAbsolute ? "C" + column : column == baseColumn ? "C" : "C[" + (column - baseColumn) + "]";

            if (rect.IsEntireColumns && !rect.IsEntireRows)
            {
                return rect.Left == rect.Right ? Column(rect.Left) : Column(rect.Left) + ":" + Column(rect.Right);
            }

            if (rect.IsEntireRows && !rect.IsEntireColumns)
            {
                return rect.Top == rect.Bottom ? Row(rect.Top) : Row(rect.Top) + ":" + Row(rect.Bottom);
            }

            var first = Row(rect.Top) + Column(rect.Left);
            return rect.IsSingleCell ? first : first + ":" + Row(rect.Bottom) + Column(rect.Right);
        }

        /// <summary>A sheet name as a formula writes it: quoted when it holds anything but letters, digits, '_' and '.'.</summary>
        public static string QuoteSheet(string sheetName) =>
            sheetName.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.') && !char.IsDigit(sheetName[0]) && !TryParseCell(sheetName, out _, out _, out _, out _)
                ? sheetName
                : "'" + sheetName.Replace("'", "''") + "'";

        public static string Join(IEnumerable<string> parts) => string.Join(",", parts);
    }
}
