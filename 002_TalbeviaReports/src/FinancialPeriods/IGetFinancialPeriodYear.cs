/*
 * Returns the year of a financial period as an integer.
 */
namespace Talbevia.Reports.FinancialPeriods
{
public interface IGetFinancialPeriodYear
{
int GetFinancialPeriodYear( string financialPeriod );
}
}
