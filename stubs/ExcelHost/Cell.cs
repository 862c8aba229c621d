// Stand-in for one cell of an Excel worksheet: its value, its formula, and the dynamic or legacy array it anchors or belongs to.
namespace ExcelHost
{
    public sealed class Cell
    {
        internal Cell(HostWorksheet sheet, int row, int column)
        {
            Sheet = sheet;
            Row = row;
            Column = column;
        }

        public HostWorksheet Sheet { get; }

        public int Row { get; }

        public int Column { get; }

        /// <summary>The constant, or the formula's last result: null, double, string, bool or ExcelError.</summary>
        public object Value { get; internal set; }

        public Formula Formula { get; internal set; }

        /// <summary>For a cell a dynamic array spilled into: the cell holding the formula.</summary>
        public Cell SpillAnchor { get; internal set; }

        /// <summary>For a formula cell whose array result spills: the cells it fills, itself included.</summary>
        public Rect? SpillArea { get; internal set; }

        /// <summary>For a formula cell showing #SPILL!: the cells its array would fill.</summary>
        public Rect? BlockedSpillArea { get; internal set; }

        /// <summary>For the first cell of a legacy (Ctrl+Shift+Enter) array formula: the cells its result fills, itself included.</summary>
        public Rect? ArrayArea { get; internal set; }

        /// <summary>For another cell of a legacy array formula: the cell holding the formula.</summary>
        public Cell ArrayAnchor { get; internal set; }

        public string NumberFormat { get; internal set; }

        public string FormulaText => Formula?.ToText(Sheet, Row, Column);

        public bool IsEmpty => Value == null && Formula == null && SpillAnchor == null && ArrayAnchor == null && NumberFormat == null;

        /// <summary>Holds nothing a spilling array may not overwrite.</summary>
        internal bool IsBlank => Value == null && Formula == null && SpillAnchor == null && ArrayAnchor == null;

        public override string ToString() => Sheet.Name + "!" + CellAddress.FormatCell(Row, Column, false, false);
    }
}
