using System;
using Talbevia.Reports.Properties;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    /// <summary>
    /// Project forecast template of one connection. Each detail row calls the forecast write-back
    /// function with the header's project and revision and the row's values, and the header asks
    /// for the project's budget update; importing the sheet recalculates these formulas while the
    /// write-back data is collected.
    /// </summary>
    internal class ProjectForecastWritebackTemplate : Template<ProjectForecastWritebackTemplateHeader, ProjectForecastWritebackTemplateDetail>
    {
        public ProjectForecastWritebackTemplate(Microsoft.Office.Interop.Excel.Worksheet activeWS) : base(activeWS)
        {
        }

        public override string Title => Resources.ProjectForecastWritebackTitle;

        protected override System.Resources.ResourceManager ResourceManager => Resources.ResourceManager;

        public string DefaultConnectionName { get; set; }

        protected override void WriteTemplateInternal()
        {
            Worksheet.Range["ConnectionName"].Value2 = DefaultConnectionName;

            WriteStatusFormula();
        }

        /// <summary>
        /// Fills the status column with the write-back call of each row. The row's cells are
        /// referred to by the table's column captions, which are known only once the table is
        /// written. A row whose input cells are all empty stays blank instead of failing on its
        /// missing arguments, so unused rows of the table are not written back.
        /// </summary>
        private void WriteStatusFormula()
        {
            var table = GetListObjectFromWorksheet(Worksheet, TableName);

            string ThisRow(string propertyName) => $"{table.Name}[@[{GetColumn(table, propertyName).Name}]]";

            var arguments = new[]
            {
                "ConnectionName",
                "Project",
                "Revision",
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.Task)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.AccountGroup)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.CostCode)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.InventoryItem)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.FinancialPeriod)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.Quantity)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.Amount)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.RevisedQuantity)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.RevisedAmount)),
                ThisRow(nameof(ProjectForecastWritebackTemplateDetail.Description)),
            };

            // The input columns run from the task to the description, side by side.
            var inputCells = $"{table.Name}[@[{GetColumn(table, nameof(ProjectForecastWritebackTemplateDetail.Task)).Name}]:" +
                $"[{GetColumn(table, nameof(ProjectForecastWritebackTemplateDetail.Description)).Name}]]";

            GetColumn(table, nameof(ProjectForecastWritebackTemplateDetail.Status)).DataBodyRange.Formula =
                $"=IF(COUNTA({inputCells})=0,\"\",{WritebackFunctionNames.WritebackProjectForecast}({string.Join(",", arguments)}))";
        }

        /// <summary>
        /// The table column of a detail field, found through the sheet name the template gave it.
        /// </summary>
        private Microsoft.Office.Interop.Excel.ListColumn GetColumn(Microsoft.Office.Interop.Excel.ListObject table, string propertyName)
        {
            Microsoft.Office.Interop.Excel.Range column = Worksheet.Range[TableName + propertyName, Type.Missing];
            return table.ListColumns[column.Column - table.DataBodyRange.Column + 1];
        }
    }
}
