using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    /// <summary>
    /// Header of the project forecast template: the connection, project and forecast revision
    /// every detail line writes to, in rows 3 to 5 of column 1.
    /// </summary>
    internal class ProjectForecastWritebackTemplateHeader : TemplateRow
    {
        [TemplateField("Connection", Required = true, Row = 3, Column = 1)]
        public string ConnectionName { get; set; }

        [TemplateField("Project", Required = true, Row = 4, Column = 1)]
        public string Project { get; set; }

        [TemplateField("Revision", Required = true, Row = 5, Column = 1)]
        public string Revision { get; set; }

        /// <summary>
        /// Asks for the project's budget to be updated from the revision once the lines are
        /// written back, and shows the status of that request. It stays blank until the project
        /// and the revision are filled in. Written last, so the names it reads exist by then.
        /// </summary>
        [TemplateField(
            "UpdateProjectBudget",
            Formula = "=IF(AND(Project<>\"\",Revision<>\"\")," + WritebackFunctionNames.WritebackProjectUpdateBudget + "(ConnectionName,Project,Revision),\"\")",
            Required = false,
            Row = 3,
            Column = 4,
            MergeColumns = 2)]
        public string UpdateBudgetStatus { get; set; }
    }
}
