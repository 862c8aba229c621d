using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Functions.GeneralLedger
{
    /// <summary>
    /// Lists the financial periods (MM-YYYY) from the start to the end period, both inclusive, as
    /// one column. A bound left out is open. Adjustment periods are included and the order is
    /// ascending unless the arguments say otherwise.
    /// </summary>
    public class FinancialPeriodListFunctionComputer : IFinancialPeriodListFunctionComputer
    {
        private readonly IGetFinancialPeriodsWithinInterval _getFinancialPeriodsWithinInterval;
        private readonly IIsAdjustmentFinancialPeriod _isAdjustmentFinancialPeriod;
        private readonly ICoerceExcelParameterValueToBoolean _coerceToBoolean;
        private readonly ICoerceExcelParameterValueToEnum _coerceToEnum;

        public FinancialPeriodListFunctionComputer(IGetFinancialPeriodsWithinInterval getFinancialPeriodsWithinInterval,
            IIsAdjustmentFinancialPeriod isAdjustmentFinancialPeriod,
            ICoerceExcelParameterValueToBoolean coerceToBoolean,
            ICoerceExcelParameterValueToEnum coerceToEnum)
        {
            _getFinancialPeriodsWithinInterval = getFinancialPeriodsWithinInterval;
            _isAdjustmentFinancialPeriod = isAdjustmentFinancialPeriod;
            _coerceToBoolean = coerceToBoolean;
            _coerceToEnum = coerceToEnum;
        }

        public async Task<object[,]> ComputeAsync(string startPeriod, string endPeriod,
            IFunctionArgument<object> shouldIncludeAdjustmentPeriodsAsObject, IFunctionArgument<object> sortOrderAsObject)
        {
            var shouldIncludeAdjustmentPeriods = _coerceToBoolean.CoerceToBooleanWithDefault(shouldIncludeAdjustmentPeriodsAsObject, true).Value;
            var sortOrder = _coerceToEnum.CoerceToEnumWithDefault(sortOrderAsObject, TalbeviaSortOrder.Ascending).Value;

            var periods = await _getFinancialPeriodsWithinInterval.GetFinancialPeriodsInRangeAsync(
                string.IsNullOrWhiteSpace(startPeriod) ? null : startPeriod.Trim(),
                string.IsNullOrWhiteSpace(endPeriod) ? null : endPeriod.Trim());

            var result = new List<string>();
            foreach (var period in periods)
            {
                if (shouldIncludeAdjustmentPeriods || !await _isAdjustmentFinancialPeriod.IsAdjustmentFinancialPeriodAsync(period))
                    result.Add(period);
            }

            // Like the history scans, an empty list is one #N/A cell rather than an empty array.
            if (!result.Any())
                return new object[,] { { ExcelError.ExcelErrorNA } };

            if (sortOrder == TalbeviaSortOrder.Descending)
                result.Reverse();

            return result.AsObjectMatrixColumn();
        }
    }
}
