using System.Collections.Generic;

namespace Talbevia.Reports.FinancialPeriods
{
/// <summary>
/// Orders MM-YYYY period ids chronologically.
/// </summary>
public interface IFinancialPeriodComparer : IComparer< string >
{
}
}
