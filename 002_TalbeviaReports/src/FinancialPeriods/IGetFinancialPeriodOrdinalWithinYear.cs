/*
 * Returns the ordinal position of a financial period within its year.
 */
namespace Talbevia.Reports.FinancialPeriods
{
public interface IGetFinancialPeriodOrdinalWithinYear
{
int GetFinancialPeriodOrdinalWithinYear( string financialPeriod );
}
}
