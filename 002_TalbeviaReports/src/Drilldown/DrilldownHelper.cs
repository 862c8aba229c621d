using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace Talbevia.Reports.Drilldown
{
    public class DrilldownHelper : IDrilldownHelper
    {
        public string GetDisplayAddress(string address)
        {
            // Drops any "[Book]" prefix and the quote closing a quoted sheet name, so
            // "'[Book1]Sheet 1'!A1" becomes "Sheet 1'!A1"; without a ']' IndexOf returns -1 and
            // the whole address is kept.
            return address.Substring(address.IndexOf(']') + 1).Replace("'!", "!");
        }

        public void SetFooterAutoSum(Range range, string numberFormat)
        {
            // Sums every row from row 1 down to the one above the footer; a footer at row 12 gets
            // =SUM(R[-11]C:R[-1]C), i.e. rows 1 to 11, so the header row falls inside the range.
            range.FormulaR1C1 = string.Format("=SUM(R[-{0}]C:R[-1]C)", range.Row - 1);
            range.Font.Bold = true;
            range.NumberFormat = numberFormat;
            range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlContinuous;
        }

        public void SetHeader(Range range, string text, bool alignRight)
        {
            range.set_Value(Missing.Value, text);
            range.Font.Bold = true;
            range.Font.Underline = XlUnderlineStyle.xlUnderlineStyleSingle;

            if (alignRight) {
                range.HorizontalAlignment = XlConstants.xlRight;
            }
        }
    }
}
