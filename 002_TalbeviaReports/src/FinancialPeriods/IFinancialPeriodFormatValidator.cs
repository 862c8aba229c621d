/*
 * Checks that a financial period string matches the expected format, returning nothing.
 */
namespace Talbevia.Reports.FinancialPeriods
{
public interface IFinancialPeriodFormatValidator
{
void EnsureFormatIs( string financialPeriod , FinancialPeriodFormat financialPeriodFormat );
}
}
