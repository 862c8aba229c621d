/*
 * Turns flat forecast writeback lines into BudgetForecast models, one for each distinct project
 * and revision pair, and gives each model the lines of that pair as its forecast details. Every
 * detail field is built from the matching line field, wrapped in StringValue or DecimalValue and
 * passed through NullOr.
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastModelConverter : IProjectForecastModelConverter
    {
        public IEnumerable<BudgetForecast> Convert(IEnumerable<ProjectForecastLineWritebackDto> lines)
        {
            return lines
                .GroupBy(line => (line.Project, line.Revision))
                .Select(grouping => {
                    var (project, revision) = grouping.Key;
                    return new BudgetForecast
                    {
                        Project = new StringValue(project),
                        Revision = new StringValue(revision),
                        ForecastDetails = grouping.Select(line => new ProjectBudgetForecastLine
                        {
                            AccountGroup = line.AccountGroup.NullOr(new StringValue(line.AccountGroup)),
                            CostCode = line.CostCode.NullOr(new StringValue(line.CostCode)),
                            InventoryID = line.InventoryItem.NullOr(new StringValue(line.InventoryItem)),
                            FinancialPeriod = line.FinancialPeriod.NullOr(new StringValue(line.FinancialPeriod)),
                            ProjectTask = line.Task.NullOr(new StringValue(line.Task)),
                            Project = line.Project.NullOr(new StringValue(line.Project)),
                            Revision = line.Revision.NullOr(new StringValue(line.Revision)),
                            OriginalBudgetedAmount = line.Amount.NullOr(new DecimalValue(line.Amount)),
                            OriginalBudgetedQuantity = line.Quantity.NullOr(new DecimalValue(line.Quantity)),
                            RevisedBudgetedAmount = line.RevisedAmount.NullOr(new DecimalValue(line.RevisedAmount)),
                            RevisedBudgetedQuantity = line.RevisedQuantity.NullOr(new DecimalValue(line.RevisedQuantity)),
                            Description  = line.Description.NullOr(new StringValue(line.Description))
                        }).ToList(),
                    };
                });
        }
    }
}
