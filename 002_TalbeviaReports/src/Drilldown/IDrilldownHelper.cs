/*
 * Drilldown sheet helpers: header text with optional right alignment, a footer auto-sum with a
 * number format, and a display address.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownHelper
{
void SetHeader( Range range , string text , bool alignRight );
void SetFooterAutoSum( Range range , string numberFormat );
string GetDisplayAddress( string address );
}
}
