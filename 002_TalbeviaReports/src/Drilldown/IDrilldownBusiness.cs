using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownBusiness
{
Task OnDrilldownClick( );
/// <summary>
/// The flag tells callers whether the returned values are quantities or currency amounts.
/// </summary>
Task< ( IEnumerable< DrilldownData > Result , bool IsQuantity ) > GetDrilldownDataForCell( Range cell );
}
}
