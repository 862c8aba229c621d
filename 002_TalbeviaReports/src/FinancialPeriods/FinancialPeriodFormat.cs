/*
 * Three layouts for financial period identifiers, differing in the order of ordinal and year.
 */
namespace Talbevia.Reports.FinancialPeriods
{
public enum FinancialPeriodFormat
{
OrdinalDashYear,
OrdinalYear,
YearOrdinal
}
}
