/*
 * Asynchronously builds a 2-D array of periods from start and end periods, an adjustment-period
 * switch and a sort order passed as objects.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Functions.GeneralLedger
{
public interface IFinancialPeriodListFunctionComputer
{
Task<object[,]> ComputeAsync(
string startPeriod  ,
string endPeriod ,
IFunctionArgument< object > shouldIncludeAdjustmentPeriodsAsObject ,
IFunctionArgument< object > sortOrderAsObject );
}
}
