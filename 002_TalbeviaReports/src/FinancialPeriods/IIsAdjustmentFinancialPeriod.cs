/*
 * Asynchronously tells whether a financial period is an adjustment period.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
public interface IIsAdjustmentFinancialPeriod
{
Task< bool > IsAdjustmentFinancialPeriodAsync( string financialPeriod );
}
}
