// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The rest of Range; 001's embedded part declares Address (as the indexer), Areas, Borders,
    /// EntireColumn, EntireRow, Font, Interior and SpecialCells. VARIANT members are dynamic, as
    /// embedded interop types present them.
    /// </summary>
    public partial interface Range
    {
        /// <summary>
        /// The default member (Item): range[row, column] or range[index]. C# gives every indexer of
        /// one type the same name, and 001's Address indexer fixed it, so the name is Address here
        /// too. Two overloads without optional parameters, so that Rows[1] and Cells[1, 1] pick
        /// Item over the Address indexer.
        /// </summary>
        [IndexerName("Address")]
        dynamic this[object RowIndex] { get; }

        [IndexerName("Address")]
        dynamic this[object RowIndex, object ColumnIndex] { get; }

        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        int Count { get; }
        int Row { get; }
        int Column { get; }
        Range CurrentArray { get; }
        Worksheet Worksheet { get; }
        ListObject ListObject { get; }
        dynamic Name { get; set; }
        Validation Validation { get; }

        dynamic Value { get; set; }
        dynamic Value2 { get; set; }
        dynamic Formula { get; set; }
        dynamic Formula2 { get; set; }
        dynamic Text { get; }
        dynamic NumberFormat { get; set; }
        dynamic HorizontalAlignment { get; set; }
        dynamic Hidden { get; set; }
        dynamic HasArray { get; }
        dynamic HasFormula { get; }
        dynamic ColumnWidth { get; set; }

        object Select();
        object Clear();

        /// <summary>Returns a value (Excel's own is void) because the add-in discards it with "_ =".</summary>
        object Merge([Optional] object Across);

        /// <summary>
        /// The accessor-style call range.get_Address(...). The Address indexer already owns the
        /// accessor name with an XlReferenceStyle parameter, so ReferenceStyle is object here.
        /// </summary>
        string get_Address([Optional] object RowAbsolute, [Optional] object ColumnAbsolute, [Optional] object ReferenceStyle, [Optional] object External, [Optional] object RelativeTo);

        Range get_Resize([Optional] object RowSize, [Optional] object ColumnSize);
        Range get_Offset([Optional] object RowOffset, [Optional] object ColumnOffset);

        dynamic AutoFilter([Optional] object Field, [Optional] object Criteria1, [Optional, DefaultParameterValue(XlAutoFilterOperator.xlAnd)] XlAutoFilterOperator Operator, [Optional] object Criteria2, [Optional] object VisibleDropDown);

        Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt, [Optional] object SearchOrder, [Optional, DefaultParameterValue(XlSearchDirection.xlNext)] XlSearchDirection SearchDirection, [Optional] object MatchCase, [Optional] object MatchByte, [Optional] object SearchFormat);

        dynamic NavigateArrow([Optional] object TowardPrecedent, [Optional] object ArrowNumber, [Optional] object LinkNumber);

        dynamic ShowDependents([Optional] object Remove);

        dynamic ShowPrecedents([Optional] object Remove);

        dynamic FormulaR1C1 { get; set; }
        Hyperlinks Hyperlinks { get; }

        dynamic Calculate();
        dynamic AutoFit();

        /// <summary>
        /// The accessor-style call range.set_Value(RangeValueDataType, value) of Excel's
        /// parameterized Value property; the Value property above serves the plain form.
        /// </summary>
        void set_Value(object RangeValueDataType, object value);
    }
}
