/*
 * Rewrites a financial period identifier from one format to another.
 */
namespace Talbevia.Reports.FinancialPeriods
{
public interface IFinancialPeriodFormatter
{
string Reformat( string financialPeriodId , FinancialPeriodFormat originalFormat , FinancialPeriodFormat newFormat );
}
}
