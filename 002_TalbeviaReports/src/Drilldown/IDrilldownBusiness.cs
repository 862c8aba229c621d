using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownBusiness
{
Task OnDrilldownClick( );
/// <summary>
/// The flag tells callers whether a protected sheet kept some precedents from being followed.
/// </summary>
Task< ( IEnumerable< DrilldownData > Data , bool IsProtected ) > GetDrilldownDataForCell( Range cell );
}
}
