/*
 * Async financial-period lookups by year and period number, by date, and period counts per year.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports
{
    public interface IFinancialPeriodHelper
    {
        Task<string> GetFinPeriod(int year, int? periodNumber);
        Task<int> GetPeriodCount(int year);
        Task<string> GetFinPeriodByDate(DateTime? date);
    }
}
