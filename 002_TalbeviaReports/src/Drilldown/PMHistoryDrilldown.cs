/*
 * Lays out project-history drilldown rows on a worksheet. Reduce keeps only project-history
 * entries, FillHeader writes the column titles, FillRowAsync fills one row per entry, and
 * FillFooter adds totals beneath them. For each row, the project, task, cost code, account group,
 * inventory item, financial period and branch are fetched through caches resolved from the row's
 * connection scope. The row then gets hyperlinks built on a fixed redirect prefix, plus text and
 * number cells. Header, rows, footer and SortColumns share the column constants, so changing one
 * position moves it everywhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Drilldown
{
    class PMHistoryDrilldown : IDrilldownFormatter<PMHistoryDrilldownRow>
    {
        /// <summary>
        /// One-based column positions inside the row range; Excel's Columns indexer counts from 1.
        /// </summary>
        private const int SourceCell = 1;
        private const int Transactions = 2;
        private const int Connection = 3;
        private const int Project = 4;
        private const int Task = 5;
        private const int CostCode = 6;
        private const int AccountGroup = 7;
        private const int InventoryID = 8;
        private const int Period = 9;
        private const int Branch = 10;
        private const int ActualQuantity = 11;
        private const int ActualAmount = 12;

        /// <summary>
        /// The destination address is escaped as a whole and appended after the query key, so its
        /// own query string survives as one parameter.
        /// </summary>
        private const string RedirectUrl = "https://secure.vendor.example/redirect.htm?u=";

        private readonly IDrilldownHelper _helper;

        public PMHistoryDrilldown(IDrilldownHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// FillRowAsync casts the entity to PMHistoryDrilldownRow, so entries of any other type
        /// must be dropped here.
        /// </summary>
        public IEnumerable<DrilldownData> Reduce(IEnumerable<DrilldownData> data)
        {
            return
                from d in data
                where d.Entity is PMHistoryDrilldownRow
                select d;
        }

        /// <summary>
        /// Only the two numeric columns are right-aligned, to line up with their values.
        /// </summary>
        public void FillHeader(Range row)
        {
            void setHeader(int column, string text, bool alignRight)
            {
                _helper.SetHeader(row.Columns[column], text, alignRight);
            }

            setHeader(SourceCell, Properties.Resources.SourceCell, false);
            setHeader(Transactions, Properties.Resources.Transactions, false);
            setHeader(Connection, Properties.Resources.Connection, false);
            setHeader(Project, Properties.Resources.Project, false);
            setHeader(Task, Properties.Resources.Task, false);
            setHeader(CostCode, Properties.Resources.CostCode, false);
            setHeader(AccountGroup, Properties.Resources.AccountGroup, false);
            setHeader(InventoryID, Properties.Resources.InventoryID, false);
            setHeader(Period, Properties.Resources.Period, false);
            setHeader(Branch, Properties.Resources.Branch, false);
            setHeader(ActualQuantity, Properties.Resources.ActualQuantity, true);
            setHeader(ActualAmount, Properties.Resources.ActualAmount, true);
        }

        public async Task FillRowAsync(Range row, DrilldownData data)
        {
            var entity = (PMHistoryDrilldownRow)data.Entity;

            // The cast throws InvalidCastException if the row's connection is of another
            // connection type.
            var scope = Common.GetConnectionScope((AcumaticaConnection)data.Connection);
            var project = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.Project>>().GetAsync(entity.History.ProjectID);
            // Single throws if the project has no task with this ID, or more than one.
            var task = project.Tasks.Single(t => t.TaskID == entity.History.TaskID);
            var costCode = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.CostCode>>().GetAsync(entity.History.CostCodeID);
            var accountGroup = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.AccountGroup>>().GetAsync(entity.History.AccountGroupID);
            var inventoryItem = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.InventoryItem>>().GetAsync(entity.History.InventoryID);
            // The cache key is the period ID reshaped with a dash after the first two characters,
            // e.g. "032024" becomes "03-2024". An ID shorter than six characters throws
            // ArgumentOutOfRangeException.
            var finPeriod = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.FinPeriod>>().GetAsync(entity.History.FinPeriodID.Substring(0, 2) + '-' + entity.History.FinPeriodID.Substring(2, 4));
            var branch = await scope.Context.Resolve<ICache<string, Talbevia.Reports.Data.Branch>>().GetAsync(entity.History.BranchID);

            // A code that reads "<N/A>" after trimming trailing blanks becomes an empty filter in
            // the transactions link; the InventoryID cell still shows the raw code.
            var internalInvID = inventoryItem.InventoryCD.TrimEnd() == "<N/A>" ? string.Empty : inventoryItem.InventoryCD;

            // SourceCell
            row.Hyperlinks.Add(row.Columns[SourceCell], string.Empty, SubAddress: data.SourceAddress, TextToDisplay: _helper.GetDisplayAddress(data.SourceAddress));

            // Transactions
            row.Hyperlinks.Add(row.Columns[Transactions], RedirectUrl + Uri.EscapeDataString(String.Concat(
                data.Connection.Url,
                "/?CompanyID=", data.Connection.Tenant,
                "&ScreenId=PM401000&ProjectID=", project.ProjectCD,
                "&ProjectTaskID=", task.TaskCD,
                "&AccountGroupID=", accountGroup.AccountGroupCD,
                "&CostCode=", costCode.Default ? "" : costCode.CostCodeCD,
                "&InventoryID=", internalInvID,
                "&DateFrom=", finPeriod.StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                "&DateTo=", finPeriod.EndDate.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)))
            , TextToDisplay: Properties.Resources.ViewTransactions);

            // Connection            
            row.Columns[Connection].NumberFormat = "@";
            // The "@" text format is set before the value so Excel stores it as typed instead of
            // converting it to a number or date.
            row.Columns[Connection].Value = data.Connection.Name;
            
            // Project
            row.Hyperlinks.Add(row.Columns[Project], RedirectUrl + Uri.EscapeDataString(String.Concat(
                data.Connection.Url,
                "/?CompanyID=", data.Connection.Tenant,                
                "&ScreenId=PM301000&ContractCD=", project.ProjectCD))
            , TextToDisplay: project.ProjectCD.TrimEnd());

            // Task
            row.Hyperlinks.Add(row.Columns[Task], RedirectUrl + Uri.EscapeDataString(String.Concat(
                data.Connection.Url,
                "/?CompanyID=", data.Connection.Tenant,
                "&ScreenId=PM302000&ProjectID=", project.ProjectCD,
                "&TaskCD=", task.TaskCD))
            , TextToDisplay: task.TaskCD.TrimEnd());

            // CostCode
            row.Columns[CostCode].NumberFormat = "@";
            // The cell shows the cost code even when it is the default one, which the transactions
            // link leaves empty.
            row.Columns[CostCode].Value = costCode.CostCodeCD;

            // AccountGroup        
            row.Columns[AccountGroup].NumberFormat = "@";
            row.Columns[AccountGroup].Value = accountGroup.AccountGroupCD;

            // InventoryID
            row.Columns[InventoryID].NumberFormat = "@";
            row.Columns[InventoryID].Value = inventoryItem.InventoryCD;

            // Period
            row.Columns[Period].NumberFormat = "mm-yyyy";
            // Same MM-YYYY reshaping as the period lookup key, e.g. "032024" gives "03-2024".
            row.Columns[Period].Value = entity.History.FinPeriodID.Substring(0, 2) + '-' + entity.History.FinPeriodID.Substring(2, 4);

            // Branch
            if (branch != null)
            {
                row.Columns[Branch].NumberFormat = "@";
                row.Columns[Branch].Value = branch.BranchCD;
            }

            // Actual Quantity
            var sign = entity.Subtract ? -1 : 1;

            // Accounting format: thousands separators and two decimals, negatives in parentheses,
            // zero shown as a dash, text padded.
            row.Columns[ActualQuantity].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            row.Columns[ActualQuantity].Value = sign * entity.History.FinPtdQty;

            // Actual Amount
            row.Columns[ActualAmount].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            row.Columns[ActualAmount].Value = sign * entity.History.FinPtdAmount;
        }

        /// <summary>
        /// Writes a bold, right-aligned label in the Period column and sums under the two numeric
        /// columns; the Branch column between them stays empty.
        /// </summary>
        public void FillFooter(Range row)
        {
            // Footer
            ((Range)row.Columns[Period]).Value = "Total:";
            ((Range)row.Columns[Period]).Font.Bold = true;
            ((Range)row.Columns[Period]).HorizontalAlignment = XlConstants.xlRight;

            // Uses the same accounting format as the row cells, so totals match the values above
            // them.
            _helper.SetFooterAutoSum(row.Columns[ActualQuantity], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
            _helper.SetFooterAutoSum(row.Columns[ActualAmount], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
        }

        /// <summary>
        /// Yields sort keys in priority order, from Connection down to Period. The link column, the
        /// source column and the numeric columns are not keys.
        /// </summary>
        public IEnumerable<int> SortColumns
        {
            get
            {
                yield return Connection;
                yield return Project;
                yield return Task;
                yield return CostCode;
                yield return AccountGroup;
                yield return InventoryID;
                yield return Period;
            }
        }
    }
}
