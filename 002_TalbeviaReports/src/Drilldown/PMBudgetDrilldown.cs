using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Data;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// Lays out project budget lines: the line's keys, then every budget figure the project budget
    /// functions can return. Amounts are in base currency, as the plain budget balance types are.
    /// </summary>
    internal class PMBudgetDrilldown : IDrilldownFormatter<PMBudgetDrilldownRow>
    {
        /// <summary>
        /// Column numbers are 1-based offsets inside the row range, each following the previous one.
        /// </summary>
        private const int SourceCell = 1;
        private const int Connection = SourceCell + 1;
        private const int Project = Connection + 1;
        private const int Task = Project + 1;
        private const int CostCode = Task + 1;
        private const int AccountGroup = CostCode + 1;
        private const int InventoryID = AccountGroup + 1;
        private const int Description = InventoryID + 1;
        private const int Uom = Description + 1;
        private const int UnitRate = Uom + 1;
        private const int OriginalQuantity = UnitRate + 1;
        private const int OriginalAmount = OriginalQuantity + 1;
        private const int RevisedQuantity = OriginalAmount + 1;
        private const int RevisedAmount = RevisedQuantity + 1;
        private const int ChangeOrderAmount = RevisedAmount + 1;
        private const int OriginalCommittedQuantity = ChangeOrderAmount + 1;
        private const int OriginalCommittedAmount = OriginalCommittedQuantity + 1;
        private const int RevisedCommittedQuantity = OriginalCommittedAmount + 1;
        private const int RevisedCommittedAmount = RevisedCommittedQuantity + 1;
        private const int CommittedOpenQuantity = RevisedCommittedAmount + 1;
        private const int CommittedOpenAmount = CommittedOpenQuantity + 1;
        private const int CommittedReceivedQuantity = CommittedOpenAmount + 1;
        private const int CommittedInvoicedQuantity = CommittedReceivedQuantity + 1;
        private const int CommittedInvoicedAmount = CommittedInvoicedQuantity + 1;
        private const int AmountToInvoice = CommittedInvoicedAmount + 1;
        private const int CostToComplete = AmountToInvoice + 1;
        private const int CostAtCompletion = CostToComplete + 1;

        private readonly IDrilldownHelper _helper;

        public PMBudgetDrilldown(IDrilldownHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Keeps only the items whose entity is a budget line, so FillRowAsync's cast always
        /// succeeds.
        /// </summary>
        public IEnumerable<DrilldownData> Reduce(IEnumerable<DrilldownData> data)
        {
            return data.Where(d => d.Entity is PMBudgetDrilldownRow);
        }

        public void FillHeader(Range row)
        {
            void setHeader(int column, string text, bool alignRight)
            {
                _helper.SetHeader(row.Columns[column], text, alignRight);
            }

            setHeader(SourceCell, Resources.SourceCell, false);
            setHeader(Connection, Resources.Connection, false);
            setHeader(Project, Resources.Project, false);
            setHeader(Task, Resources.Task, false);
            setHeader(CostCode, Resources.CostCode, false);
            setHeader(AccountGroup, Resources.AccountGroup, false);
            setHeader(InventoryID, Resources.InventoryID, false);
            setHeader(Description, Resources.Description, false);
            setHeader(Uom, Resources.Uom, false);
            setHeader(UnitRate, Resources.UnitRate, true);
            setHeader(OriginalQuantity, Resources.OriginalQuantity, true);
            setHeader(OriginalAmount, Resources.OriginalAmount, true);
            setHeader(RevisedQuantity, Resources.RevisedQuantity, true);
            setHeader(RevisedAmount, Resources.RevisedAmount, true);
            setHeader(ChangeOrderAmount, Resources.ChangeOrderAmount, true);
            setHeader(OriginalCommittedQuantity, Resources.OriginalCommittedQuantity, true);
            setHeader(OriginalCommittedAmount, Resources.OriginalCommittedAmount, true);
            setHeader(RevisedCommittedQuantity, Resources.RevisedCommittedQuantity, true);
            setHeader(RevisedCommittedAmount, Resources.RevisedCommittedAmount, true);
            setHeader(CommittedOpenQuantity, Resources.CommittedOpenQuantity, true);
            setHeader(CommittedOpenAmount, Resources.CommittedOpenAmount, true);
            setHeader(CommittedReceivedQuantity, Resources.CommittedReceivedQuantity, true);
            setHeader(CommittedInvoicedQuantity, Resources.CommittedInvoicedQuantity, true);
            setHeader(CommittedInvoicedAmount, Resources.CommittedInvoicedAmount, true);
            setHeader(AmountToInvoice, Resources.AmountToInvoice, true);
            setHeader(CostToComplete, Resources.CostToComplete, true);
            setHeader(CostAtCompletion, Resources.CostAtCompletion, true);
        }

        /// <summary>
        /// Codes are looked up in the caches of the row's own connection. Text columns get the text
        /// format before their value so codes keep leading zeros.
        /// </summary>
        public async Task FillRowAsync(Range row, DrilldownData data)
        {
            var entity = (PMBudgetDrilldownRow)data.Entity;
            var budget = entity.Budget;

            var scope = Common.GetConnectionScope((AcumaticaConnection)data.Connection);
            var project = await scope.Context.Resolve<ICache<string, Project>>().GetAsync(budget.ProjectID);
            // Single throws when the cached project has no task with this TaskID, or more than one.
            var task = project.Tasks.Single(t => t.TaskID == budget.TaskID);
            var costCode = await scope.Context.Resolve<ICache<string, CostCode>>().GetAsync(budget.CostCodeID);
            var accountGroup = await scope.Context.Resolve<ICache<string, AccountGroup>>().GetAsync(budget.AccountGroupID);
            var inventoryItem = await scope.Context.Resolve<ICache<string, InventoryItem>>().GetAsync(budget.InventoryID);

            // An empty address with a sub-address makes the link jump to the source cell inside the
            // workbook.
            row.Hyperlinks.Add(row.Columns[SourceCell], string.Empty, SubAddress: data.SourceAddress, TextToDisplay: _helper.GetDisplayAddress(data.SourceAddress));

            SetText(Connection, data.Connection.Name);

            row.Hyperlinks.Add(row.Columns[Project], DrilldownConstants.RedirectUrl + Uri.EscapeDataString(string.Concat(
                data.Connection.Url,
                "/?CompanyID=", data.Connection.Tenant,
                "&ScreenId=PM301000&ContractCD=", project.ProjectCD))
            , TextToDisplay: project.ProjectCD.TrimEnd());

            row.Hyperlinks.Add(row.Columns[Task], DrilldownConstants.RedirectUrl + Uri.EscapeDataString(string.Concat(
                data.Connection.Url,
                "/?CompanyID=", data.Connection.Tenant,
                "&ScreenId=PM302000&ProjectID=", project.ProjectCD,
                "&TaskCD=", task.TaskCD))
            , TextToDisplay: task.TaskCD.TrimEnd());

            SetText(CostCode, costCode.CostCodeCD);
            SetText(AccountGroup, accountGroup.AccountGroupCD);
            SetText(InventoryID, inventoryItem.InventoryCD);
            SetText(Description, budget.Description);
            SetText(Uom, budget.Uom);

            SetNumber(UnitRate, DrilldownConstants.CurrencyFormat, budget.Rate);

            // Subtract negates every summed figure, so the footer totals match the cell's figure.
            var sign = entity.Subtract ? -1 : 1;
            SetNumber(OriginalQuantity, DrilldownConstants.QuantityFormat, sign * budget.Qty);
            SetNumber(OriginalAmount, DrilldownConstants.CurrencyFormat, sign * budget.Amount);
            SetNumber(RevisedQuantity, DrilldownConstants.QuantityFormat, sign * budget.RevisedQty);
            SetNumber(RevisedAmount, DrilldownConstants.CurrencyFormat, sign * budget.RevisedAmount);
            SetNumber(ChangeOrderAmount, DrilldownConstants.CurrencyFormat, sign * budget.ChangeOrderAmount);
            SetNumber(OriginalCommittedQuantity, DrilldownConstants.QuantityFormat, sign * budget.CommittedOrigQty);
            SetNumber(OriginalCommittedAmount, DrilldownConstants.CurrencyFormat, sign * budget.CommittedOrigAmount);
            SetNumber(RevisedCommittedQuantity, DrilldownConstants.QuantityFormat, sign * budget.CommittedQty);
            SetNumber(RevisedCommittedAmount, DrilldownConstants.CurrencyFormat, sign * budget.CommittedAmount);
            SetNumber(CommittedOpenQuantity, DrilldownConstants.QuantityFormat, sign * budget.CommittedOpenQty);
            SetNumber(CommittedOpenAmount, DrilldownConstants.CurrencyFormat, sign * budget.CommittedOpenAmount);
            SetNumber(CommittedReceivedQuantity, DrilldownConstants.QuantityFormat, sign * budget.CommittedReceivedQty);
            SetNumber(CommittedInvoicedQuantity, DrilldownConstants.QuantityFormat, sign * budget.CommittedInvoicedQty);
            SetNumber(CommittedInvoicedAmount, DrilldownConstants.CurrencyFormat, sign * budget.CommittedInvoicedAmount);
            SetNumber(AmountToInvoice, DrilldownConstants.CurrencyFormat, sign * budget.AmountToInvoice);
            SetNumber(CostToComplete, DrilldownConstants.CurrencyFormat, sign * budget.CostToComplete);
            SetNumber(CostAtCompletion, DrilldownConstants.CurrencyFormat, sign * budget.CostAtCompletion);

            void SetText(int column, string value)
            {
                ((Range)row.Columns[column]).NumberFormat = "@";
                ((Range)row.Columns[column]).Value = value;
            }

            void SetNumber(int column, string numberFormat, decimal value)
            {
                ((Range)row.Columns[column]).NumberFormat = numberFormat;
                ((Range)row.Columns[column]).Value = value;
            }
        }

        public void FillFooter(Range row)
        {
            ((Range)row.Columns[Description]).Value = "Total:";
            ((Range)row.Columns[Description]).Font.Bold = true;
            ((Range)row.Columns[Description]).HorizontalAlignment = XlConstants.xlRight;

            // Every figure but the unit rate, which is a price, gets a total.
            _helper.SetFooterAutoSum(row.Columns[OriginalQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[OriginalAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[RevisedQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[RevisedAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[ChangeOrderAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[OriginalCommittedQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[OriginalCommittedAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[RevisedCommittedQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[RevisedCommittedAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[CommittedOpenQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[CommittedOpenAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[CommittedReceivedQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[CommittedInvoicedQuantity], DrilldownConstants.QuantityFormat);
            _helper.SetFooterAutoSum(row.Columns[CommittedInvoicedAmount], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[AmountToInvoice], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[CostToComplete], DrilldownConstants.CurrencyFormat);
            _helper.SetFooterAutoSum(row.Columns[CostAtCompletion], DrilldownConstants.CurrencyFormat);
        }

        /// <summary>
        /// Rows are ordered by connection, then the budget line's keys from project down to item.
        /// </summary>
        public IEnumerable<int> SortColumns => new[] { Connection, Project, Task, CostCode, AccountGroup, InventoryID };
    }
}
