using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace Talbevia.Reports.Drilldown
{
    public class DrilldownHelper : IDrilldownHelper
    {
        /// <summary>
        /// The row of the last header written; a block's footer sums the rows between its header
        /// and itself.
        /// </summary>
        private int _headerRow;

        public string GetDisplayAddress(string address)
        {
            // Drops any "[Book]" prefix and the quote closing a quoted sheet name, so
            // "'[Book1]Sheet 1'!A1" becomes "Sheet 1'!A1"; without a ']' IndexOf returns -1 and
            // the whole address is kept.
            return address.Substring(address.IndexOf(']') + 1).Replace("'!", "!");
        }

        public void SetFooterAutoSum(Range range, string numberFormat)
        {
            // Sums the block's data rows, from the one below its header down to the one above the
            // footer; a header at row 5 and a footer at row 12 give =SUM(R[-6]C:R[-1]C), rows 6 to
            // 11, so blocks written above stay out of the total.
            range.FormulaR1C1 = string.Format("=SUM(R[-{0}]C:R[-1]C)", range.Row - _headerRow - 1);
            range.Font.Bold = true;
            range.NumberFormat = numberFormat;
            range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlContinuous;
        }

        public void SetHeader(Range range, string text, bool alignRight)
        {
            _headerRow = range.Row;
            range.set_Value(Missing.Value, text);
            range.Font.Bold = true;
            range.Font.Underline = XlUnderlineStyle.xlUnderlineStyleSingle;

            if (alignRight) {
                range.HorizontalAlignment = XlConstants.xlRight;
            }
        }
    }
}
