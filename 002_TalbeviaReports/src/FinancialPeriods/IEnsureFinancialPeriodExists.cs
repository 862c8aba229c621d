/*
 * Asynchronously checks that the given financial period exists.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.FinancialPeriods
{
public interface IEnsureFinancialPeriodExists
{
Task EnsureExistsAsync( string financialPeriod );
}
}
