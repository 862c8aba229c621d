/*
 * Writes project forecast lines as drilldown rows in a worksheet. Reduce keeps only forecast
 * entities, FillHeader labels thirteen fixed columns, FillRowAsync writes one forecast per row,
 * and FillFooter totals the four numeric columns. All of these methods share the column constants,
 * so a header, its cell values and its footer total land in the same column. FillRowAsync looks up
 * the display codes through caches taken from the row's connection scope. It also links the
 * project and revision cells to pages built from that connection's URL and tenant.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;
using Autofac;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Excel = Microsoft.Office.Interop.Excel;
using Core = Microsoft.Office.Core;
using Talbevia.Reports.Properties;

using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Drilldown
{
    internal class PMForecastDrilldown : IDrilldownFormatter<PMForecastDrilldownRow>
    {
       
        /// <summary>
        /// Columns are numbered from 1 and each constant chains off the previous one, so SourceCell
        /// is 1, Connection 2, Task 5 and RevisedBudgetedAmount 13; inserting a column only needs
        /// the next constant rechained.
        /// </summary>
        private const int SourceCell = 1;
        private const int Connection = SourceCell+1;
        private const int Project = Connection+1;
        private const int Revision = Project+1;
        private const int Task = Revision+1;
        private const int CostCode = Task+1;
        private const int AccountGroup = CostCode+1;
        private const int InventoryID = AccountGroup+1;
        private const int Description = InventoryID + 1;
        private const int OriginalBudgetedQuantity = Description+1;
        private const int OriginalBudgetedAmount = OriginalBudgetedQuantity+1;
        private const int RevisedBudgetedQuantity = OriginalBudgetedAmount+1;
        private const int RevisedBudgetedAmount = RevisedBudgetedQuantity+1;

        private readonly IDrilldownHelper _helper;

        public PMForecastDrilldown(IDrilldownHelper helper)
        {
            _helper = helper;
        }
       
        /// <summary>
        /// Keeps only items whose Entity is a PMForecastDrilldownRow, the type FillRowAsync casts
        /// Entity to.
        /// </summary>
        public IEnumerable<DrilldownData> Reduce(IEnumerable<DrilldownData> data)
        {
            return data.Where(d => d.Entity is PMForecastDrilldownRow);
        }

        public void FillHeader(Excel.Range row)
        {
            // Binds the header row so each call names only the column, the resource text and the
            // alignment; only the four numeric columns are right-aligned.
            void setHeader(int column, string text, bool alignRight)
            {
                _helper.SetHeader(row.Columns[column], text, alignRight);
            }

            setHeader(SourceCell,Resources.SourceCell, false);
            setHeader(Connection ,Resources.Connection, false);
            setHeader(Project, Resources.Project, false);
            setHeader(Revision, Resources.Revision, false);
            setHeader(Task, Resources.Task, false);
            setHeader(CostCode, Resources.CostCode, false);
            setHeader(AccountGroup, Resources.AccountGroup, false);
            setHeader(InventoryID, Resources.InventoryID, false);
            setHeader(Description, Resources.Description, false);
            setHeader(OriginalBudgetedQuantity, Resources.OriginalBudgetedQuantity, true);
            setHeader(OriginalBudgetedAmount, Resources.OriginalBudgetedAmount, true);
            setHeader(RevisedBudgetedQuantity, Resources.RevisedBudgetedQuantity, true);
            setHeader(RevisedBudgetedAmount, Resources.RevisedBudgetedAmount, true);
        }

        public async Task FillRowAsync(Excel.Range row, DrilldownData data)
        {
            var entity = (PMForecastDrilldownRow)data.Entity;
            // The caches come from this connection's scope, so rows from different connections
            // resolve their codes against their own connection.
            IConnectionScope scope = Common.GetConnectionScope((AcumaticaConnection)data.Connection);

            var projectCache = scope.Context.Resolve<ICache<string, Project>>();
            var costCodeCache = scope.Context.Resolve<ICache<string, CostCode>>();
            var accountGroupCache = scope.Context.Resolve<ICache<string, AccountGroup>>();
            var inventoryItemCache = scope.Context.Resolve<ICache<string, InventoryItem>>();
            var finPeriodCache = scope.Context.Resolve<ICache<string, FinPeriod>>();

            // Project, cost code, account group and inventory item are fetched by the IDs stored
            // on the forecast line.
            var project = await projectCache.GetAsync(entity.Forecast.ProjectID);
            // The task comes from the project's own task list; Single throws unless exactly one
            // task has the forecast's TaskID.
            var task = project.Tasks.Where(t => t.TaskID == entity.Forecast.TaskID).Single();
            var costCode = await costCodeCache.GetAsync(entity.Forecast.CostCodeID);
            var accountGroup = await accountGroupCache.GetAsync(entity.Forecast.AccountGroupID);
            var inventoryItem = await inventoryItemCache.GetAsync(entity.Forecast.InventoryID);

            // The first column links back to the cell the drilldown started from, with the helper
            // supplying the shortened display text.
            row.Hyperlinks.Add(row.Columns[SourceCell],"", data.SourceAddress, TextToDisplay: _helper.GetDisplayAddress(data.SourceAddress));
            ((Excel.Range)row.Columns[Connection]).NumberFormat = "@";
            ((Excel.Range)row.Columns[Connection]).FormulaR1C1 = data.Connection.Name;
            // Builds a link to a page of the current connection; screenId selects the page and
            // each pair becomes a name=value query parameter.
            string BuildUrl(string screenId, params (string,string)[] parameters)
            {
                var p = string.Empty;
                // With no pairs, p stays empty and the URL ends at ScreenId; for example,
                // ("ContractCD","P1") gives "&ContractCD=P1".
                if(parameters != null && parameters.Length > 0)
                {
                    p = "&" + string.Join("&", parameters.Select(o => $"{o.Item1}={o.Item2}"));
                }
                // The pair values are inserted unescaped here, and the finished inner URL is
                // escaped once as a whole so it can be passed as the single u parameter.
                string url = $"{data.Connection.Url}/?CompanyID={data.Connection.Tenant}&ScreenId={screenId}{p}";
                return $"https://secure.example/redirect.htm?u={Uri.EscapeDataString(url)}";
            }
            // The link carries the untrimmed ProjectCD, while the cell shows it with trailing
            // spaces removed.
            row.Hyperlinks.Add(row.Columns[Project], BuildUrl("PM301000",("ContractCD",project.ProjectCD)), TextToDisplay: project.ProjectCD.TrimEnd());
            ((Excel.Range)row.Columns[Task]).NumberFormat = "@";
            ((Excel.Range)row.Columns[Task]).FormulaR1C1 = task.TaskCD;
            // The revision link needs both the project code and the revision ID to locate the
            // page.
            row.Hyperlinks.Add(row.Columns[Revision], BuildUrl("PM209600",("ProjectID",project.ProjectCD),("RevisionID",entity.Forecast.RevisionID)), TextToDisplay: entity.Forecast.RevisionID.TrimEnd());
            ((Excel.Range)row.Columns[CostCode]).NumberFormat = "@";
            ((Excel.Range)row.Columns[CostCode]).FormulaR1C1 = costCode.CostCodeCD;
            ((Excel.Range)row.Columns[AccountGroup]).NumberFormat = "@";
            ((Excel.Range)row.Columns[AccountGroup]).FormulaR1C1 = accountGroup.AccountGroupCD;
            ((Excel.Range)row.Columns[InventoryID]).NumberFormat = "@";
            ((Excel.Range)row.Columns[InventoryID]).FormulaR1C1 = inventoryItem.InventoryCD;
            ((Excel.Range)row.Columns[Description]).NumberFormat = "@";
            ((Excel.Range)row.Columns[Description]).FormulaR1C1 = entity.Forecast.Description;

            // Subtract flips the sign of all four figures, so a subtracted line reduces every
            // footer total.
            var sign = entity.Subtract ? -1 : +1;
            ((Excel.Range)row.Columns[OriginalBudgetedQuantity]).NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            ((Excel.Range)row.Columns[OriginalBudgetedQuantity]).FormulaR1C1 = sign * entity.Forecast.Qty;
            ((Excel.Range)row.Columns[OriginalBudgetedAmount]).NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            ((Excel.Range)row.Columns[OriginalBudgetedAmount]).FormulaR1C1 = sign * entity.Forecast.CuryAmount;
            ((Excel.Range)row.Columns[RevisedBudgetedQuantity]).NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            ((Excel.Range)row.Columns[RevisedBudgetedQuantity]).FormulaR1C1 = sign * entity.Forecast.RevisedQty;
            ((Excel.Range)row.Columns[RevisedBudgetedAmount]).NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
            ((Excel.Range)row.Columns[RevisedBudgetedAmount]).FormulaR1C1 = sign * entity.Forecast.CuryRevisedAmount;
        }

        /// <summary>
        /// The footer labels the Description column, which sits just left of the numeric columns,
        /// and sums only those four numeric columns.
        /// </summary>
        public void FillFooter(Excel.Range row)
        {
            ((Excel.Range)row.Columns[Description]).FormulaR1C1 = "Total:";
            ((Excel.Range)row.Columns[Description]).Font.Bold = true;
            ((Excel.Range)row.Columns[Description]).HorizontalAlignment = Excel.XlConstants.xlRight;
            // This is the same number format as the row cells, so the totals line up with the
            // figures above them.
            _helper.SetFooterAutoSum(row.Columns[OriginalBudgetedQuantity], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
            _helper.SetFooterAutoSum(row.Columns[OriginalBudgetedAmount], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
            _helper.SetFooterAutoSum(row.Columns[RevisedBudgetedQuantity], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
            _helper.SetFooterAutoSum(row.Columns[RevisedBudgetedAmount], "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)");
        }

        /// <summary>
        /// Sort keys run from connection to inventory item, with Revision placed before Task to
        /// match the column order; the source link, description and amounts are never used for
        /// sorting.
        /// </summary>
        public IEnumerable<int> SortColumns => new[] { Connection, Project, Revision, Task, CostCode, AccountGroup, InventoryID };


    }
}
