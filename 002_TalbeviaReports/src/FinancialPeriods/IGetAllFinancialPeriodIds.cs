/*
 * Asynchronously returns all financial period identifiers in order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
public interface IGetAllFinancialPeriodIds
{
Task< IEnumerable< string > > GetAllPeriodIdsInOrderAsync( );
}
}
