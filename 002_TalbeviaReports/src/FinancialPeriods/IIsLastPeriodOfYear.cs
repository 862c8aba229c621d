/*
 * Asynchronously tells whether a financial period is the last one of its year.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
public interface IIsLastPeriodOfYear
{
Task< bool > IsLastPeriodOfYearAsync( string financialPeriod );
}
}
