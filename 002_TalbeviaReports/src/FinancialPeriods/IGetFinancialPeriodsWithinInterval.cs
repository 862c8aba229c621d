/*
 * Asynchronously lists the financial period identifiers between a starting period identifier and
 * an ending one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
public interface IGetFinancialPeriodsWithinInterval
{
Task< IEnumerable< string > > GetFinancialPeriodsInRangeAsync( string startingPeriodId , string endindPeriodId );
}
}
