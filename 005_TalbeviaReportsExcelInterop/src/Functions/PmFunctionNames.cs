/*
 * Project management function names held as constants, with All collecting them for
 * FormulaHelper's formula detection. The first group gives descriptions and dates for account
 * groups, cost codes, inventory items, projects and tasks. The rest are measures over balances,
 * budgets, change orders, commitments and forecasts, mostly as Amount and Quantity pairs, plus a
 * few single values.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class PmFunctionNames
    {
        /// <summary>
        /// Description lookups for account groups, cost codes, inventory items and projects,
        /// followed by the project start and end dates.
        /// </summary>
        public const string AccountGroupDescription = "ACCOUNTGROUPDESCRIPTION";
        public const string CostCodeDescription = "COSTCODEDESCRIPTION";
        public const string InventoryItemDescription = "INVENTORYITEMDESCRIPTION";
        public const string ProjectDescription = "PROJECTDESCRIPTION";
        public const string ProjectStartDate = "PROJECTSTARTDATE";
        public const string ProjectEndDate = "PROJECTENDDATE";
        
        /// <summary>
        /// Task-level counterparts: a description, the actual start and end dates, and the planned
        /// start and end dates.
        /// </summary>
        public const string ProjectTaskDescription = "PROJECTTASKDESCRIPTION";
        public const string ProjectTaskStartDate = "PROJECTTASKSTARTDATE";
        public const string ProjectTaskEndDate = "PROJECTTASKENDDATE";
        public const string ProjectTaskPlannedStartDate = "PROJECTTASKPLANNEDSTARTDATE";
        public const string ProjectTaskPlannedEndDate = "PROJECTTASKPLANNEDENDDATE";

        /// <summary>
        /// From here, beginning, ending, turnover, budget and change order measures each come as an
        /// Amount constant and a Quantity constant with matching names. A new pair needs both names
        /// added to All to be detected.
        /// </summary>
        public const string ProjectBeginningAmount = "PROJECTBEGINNINGAMOUNT";
        public const string ProjectBeginningQuantity = "PROJECTBEGINNINGQUANTITY";
        public const string ProjectEndingAmount = "PROJECTENDINGAMOUNT";
        public const string ProjectEndingQuantity = "PROJECTENDINGQUANTITY";
        public const string ProjectTurnoverAmount = "PROJECTTURNOVERAMOUNT";
        public const string ProjectTurnoverQuantity = "PROJECTTURNOVERQUANTITY";
        /// <summary>
        /// In the revised budget names, REVISED comes right after PROJECT, whereas in the forecast
        /// group further down REVISED follows FORECAST.
        /// </summary>
        public const string ProjectBudgetAmount = "PROJECTBUDGETAMOUNT";
        public const string ProjectBudgetQuantity = "PROJECTBUDGETQUANTITY";
        public const string ProjectRevisedBudgetAmount = "PROJECTREVISEDBUDGETAMOUNT";
        public const string ProjectRevisedBudgetQuantity = "PROJECTREVISEDBUDGETQUANTITY";
        public const string ProjectChangeOrderAmount = "PROJECTCHANGEORDERAMOUNT";
        public const string ProjectChangeOrderQuantity = "PROJECTCHANGEORDERQUANTITY";
        /// <summary>
        /// These two constants appear in All below, so FormulaHelper detects
        /// formulas that use them.
        /// </summary>
        public const string ProjectCommittedChangeOrderAmount = "PROJECTCOMMITTEDCHANGEORDERAMOUNT";
        public const string ProjectCommittedChangeOrderQuantity = "PROJECTCOMMITTEDCHANGEORDERQUANTITY";
        /// <summary>
        /// Committed measures: the total, invoiced, open and revised values come in Amount and
        /// Quantity pairs, while received exists only as a quantity.
        /// </summary>
        public const string ProjectCommittedAmount = "PROJECTCOMMITTEDAMOUNT";
        public const string ProjectCommittedQuantity = "PROJECTCOMMITTEDQUANTITY";
        public const string ProjectCommittedInvoicedAmount = "PROJECTCOMMITTEDINVOICEDAMOUNT";
        public const string ProjectCommittedInvoicedQuantity = "PROJECTCOMMITTEDINVOICEDQUANTITY";
        public const string ProjectCommittedOpenAmount = "PROJECTCOMMITTEDOPENAMOUNT";
        public const string ProjectCommittedOpenQuantity = "PROJECTCOMMITTEDOPENQUANTITY";
        public const string ProjectCommittedReceivedQuantity = "PROJECTCOMMITTEDRECEIVEDQUANTITY";
        public const string ProjectRevisedCommittedAmount = "PROJECTREVISEDCOMMITTEDAMOUNT";
        public const string ProjectRevisedCommittedQuantity = "PROJECTREVISEDCOMMITTEDQUANTITY";
        /// <summary>
        /// Cost at completion, cost to complete and pending invoice amount are single constants
        /// with no Quantity form.
        /// </summary>
        public const string ProjectCostAtCompletion = "PROJECTCOSTATCOMPLETION";
        public const string ProjectCostToComplete = "PROJECTCOSTTOCOMPLETE";
        public const string ProjectPendingInvoiceAmount = "PROJECTPENDINGINVOICEAMOUNT";
        /// <summary>
        /// Forecast and revised forecast values go back to the Amount and Quantity pairing.
        /// </summary>
        public const string ProjectForecastAmount = "PROJECTFORECASTAMOUNT";
        public const string ProjectForecastQuantity = "PROJECTFORECASTQUANTITY";
        public const string ProjectForecastRevisedAmount = "PROJECTFORECASTREVISEDAMOUNT";
        public const string ProjectForecastRevisedQuantity = "PROJECTFORECASTREVISEDQUANTITY";

        /// <summary>
        /// Lists all 41 constants in declaration order. A name left out of this array is not among
        /// the names FormulaHelper passes to its detector.
        /// </summary>
        public static readonly IReadOnlyList<string> All = new[]
        {
            AccountGroupDescription,
            CostCodeDescription,
            InventoryItemDescription,
            ProjectDescription,
            ProjectStartDate,
            ProjectEndDate,
            ProjectTaskDescription,
            ProjectTaskStartDate,
            ProjectTaskEndDate,
            ProjectTaskPlannedStartDate,
            ProjectTaskPlannedEndDate,
            ProjectBeginningAmount,
            ProjectBeginningQuantity,
            ProjectEndingAmount,
            ProjectEndingQuantity,
            ProjectTurnoverAmount,
            ProjectTurnoverQuantity,
            ProjectBudgetAmount,
            ProjectBudgetQuantity,
            ProjectRevisedBudgetAmount,
            ProjectRevisedBudgetQuantity,
            ProjectChangeOrderAmount,
            ProjectChangeOrderQuantity,
            ProjectCommittedChangeOrderAmount,
            ProjectCommittedChangeOrderQuantity,
            ProjectCommittedAmount,
            ProjectCommittedQuantity,
            ProjectCommittedInvoicedAmount,
            ProjectCommittedInvoicedQuantity,
            ProjectCommittedOpenAmount,
            ProjectCommittedOpenQuantity,
            ProjectCommittedReceivedQuantity,
            ProjectRevisedCommittedAmount,
            ProjectRevisedCommittedQuantity,
            ProjectCostAtCompletion,
            ProjectCostToComplete,
            ProjectPendingInvoiceAmount,
            ProjectForecastAmount,
            ProjectForecastQuantity,
            ProjectForecastRevisedAmount,
            ProjectForecastRevisedQuantity
      };
    }
}
