using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Config
{
    /// <summary>
    /// The keys of the Reports add-in's resources that the worksheet functions' attributes name
    /// (an attribute takes constants only); registration localizes them.
    /// </summary>
    public static class Tokens
    {
        public const string FunctionAccountGroupDescriptionHint = nameof(Resources.FunctionAccountGroupDescriptionHint);
        public const string FunctionAccountGroupHint = nameof(Resources.FunctionAccountGroupHint);
        public const string FunctionAccountGroupToIncludeHint = nameof(Resources.FunctionAccountGroupToIncludeHint);
        public const string FunctionAccountGroupToUpdateHint = nameof(Resources.FunctionAccountGroupToUpdateHint);
        public const string FunctionAmountHint = nameof(Resources.FunctionAmountHint);
        public const string FunctionArgumentAccountGroup = nameof(Resources.FunctionArgumentAccountGroup);
        public const string FunctionArgumentAmount = nameof(Resources.FunctionArgumentAmount);
        public const string FunctionArgumentAsOfPeriod = nameof(Resources.FunctionArgumentAsOfPeriod);
        public const string FunctionArgumentBranch = nameof(Resources.FunctionArgumentBranch);
        public const string FunctionArgumentConnection = nameof(Resources.FunctionArgumentConnection);
        public const string FunctionArgumentCostCode = nameof(Resources.FunctionArgumentCostCode);
        public const string FunctionArgumentFromPeriod = nameof(Resources.FunctionArgumentFromPeriod);
        public const string FunctionArgumentInventoryItem = nameof(Resources.FunctionArgumentInventoryItem);
        public const string FunctionArgumentLineDescription = nameof(Resources.FunctionArgumentLineDescription);
        public const string FunctionArgumentPeriod = nameof(Resources.FunctionArgumentPeriod);
        public const string FunctionArgumentProject = nameof(Resources.FunctionArgumentProject);
        public const string FunctionArgumentQuantity = nameof(Resources.FunctionArgumentQuantity);
        public const string FunctionArgumentRevisedAmount = nameof(Resources.FunctionArgumentRevisedAmount);
        public const string FunctionArgumentRevisedQuantity = nameof(Resources.FunctionArgumentRevisedQuantity);
        public const string FunctionArgumentRevision = nameof(Resources.FunctionArgumentRevision);
        public const string FunctionArgumentTask = nameof(Resources.FunctionArgumentTask);
        public const string FunctionArgumentToPeriod = nameof(Resources.FunctionArgumentToPeriod);
        public const string FunctionArgumentUseProjectCurrency = nameof(Resources.FunctionArgumentUseProjectCurrency);
        public const string FunctionBranchHint = nameof(Resources.FunctionBranchHint);
        public const string FunctionConnectionParameterHint = nameof(Resources.FunctionConnectionParameterHint);
        public const string FunctionCostCodeDescriptionHint = nameof(Resources.FunctionCostCodeDescriptionHint);
        public const string FunctionCostCodeHint = nameof(Resources.FunctionCostCodeHint);
        public const string FunctionCostCodeToIncludeHint = nameof(Resources.FunctionCostCodeToIncludeHint);
        public const string FunctionFinancialPeriodFromHint = nameof(Resources.FunctionFinancialPeriodFromHint);
        public const string FunctionFinancialPeriodHint = nameof(Resources.FunctionFinancialPeriodHint);
        public const string FunctionFinancialPeriodToHint = nameof(Resources.FunctionFinancialPeriodToHint);
        public const string FunctionForecastRevisionHint = nameof(Resources.FunctionForecastRevisionHint);
        public const string FunctionForecastRevisionToUpdateHint = nameof(Resources.FunctionForecastRevisionToUpdateHint);
        public const string FunctionInventoryIDHint = nameof(Resources.FunctionInventoryIDHint);
        public const string FunctionInventoryItemDescriptionHint = nameof(Resources.FunctionInventoryItemDescriptionHint);
        public const string FunctionInventoryItemToIncludeHint = nameof(Resources.FunctionInventoryItemToIncludeHint);
        public const string FunctionInventoryItemToUpdateHint = nameof(Resources.FunctionInventoryItemToUpdateHint);
        public const string FunctionPMCategoryHint = nameof(Resources.FunctionPMCategoryHint);
        public const string FunctionProjectBeginningAmountHint = nameof(Resources.FunctionProjectBeginningAmountHint);
        public const string FunctionProjectBeginningQuantityHint = nameof(Resources.FunctionProjectBeginningQuantityHint);
        public const string FunctionProjectBudgetAmountHint = nameof(Resources.FunctionProjectBudgetAmountHint);
        public const string FunctionProjectBudgetQuantityHint = nameof(Resources.FunctionProjectBudgetQuantityHint);
        public const string FunctionProjectChangeOrderAmountHint = nameof(Resources.FunctionProjectChangeOrderAmountHint);
        public const string FunctionProjectChangeOrderQuantityHint = nameof(Resources.FunctionProjectChangeOrderQuantityHint);
        public const string FunctionProjectCommittedAmountHint = nameof(Resources.FunctionProjectCommittedAmountHint);
        public const string FunctionProjectCommittedInvoicedAmountHint = nameof(Resources.FunctionProjectCommittedInvoicedAmountHint);
        public const string FunctionProjectCommittedInvoicedQuantityHint = nameof(Resources.FunctionProjectCommittedInvoicedQuantityHint);
        public const string FunctionProjectCommittedOpenAmountHint = nameof(Resources.FunctionProjectCommittedOpenAmountHint);
        public const string FunctionProjectCommittedOpenQuantityHint = nameof(Resources.FunctionProjectCommittedOpenQuantityHint);
        public const string FunctionProjectCommittedQuantityHint = nameof(Resources.FunctionProjectCommittedQuantityHint);
        public const string FunctionProjectCommittedReceivedQuantityHint = nameof(Resources.FunctionProjectCommittedReceivedQuantityHint);
        public const string FunctionProjectCostAtCompletionHint = nameof(Resources.FunctionProjectCostAtCompletionHint);
        public const string FunctionProjectCostToCompleteHint = nameof(Resources.FunctionProjectCostToCompleteHint);
        public const string FunctionProjectDescriptionHint = nameof(Resources.FunctionProjectDescriptionHint);
        public const string FunctionProjectEndDateHint = nameof(Resources.FunctionProjectEndDateHint);
        public const string FunctionProjectEndingAmountHint = nameof(Resources.FunctionProjectEndingAmountHint);
        public const string FunctionProjectEndingQuantityHint = nameof(Resources.FunctionProjectEndingQuantityHint);
        public const string FunctionProjectForecastAmountHint = nameof(Resources.FunctionProjectForecastAmountHint);
        public const string FunctionProjectForecastQuantityHint = nameof(Resources.FunctionProjectForecastQuantityHint);
        public const string FunctionProjectForecastRevisedAmountHint = nameof(Resources.FunctionProjectForecastRevisedAmountHint);
        public const string FunctionProjectForecastRevisedQuantityHint = nameof(Resources.FunctionProjectForecastRevisedQuantityHint);
        public const string FunctionProjectIDHint = nameof(Resources.FunctionProjectIDHint);
        public const string FunctionProjectPendingInvoiceAmountHint = nameof(Resources.FunctionProjectPendingInvoiceAmountHint);
        public const string FunctionProjectRevisedBudgetAmountHint = nameof(Resources.FunctionProjectRevisedBudgetAmountHint);
        public const string FunctionProjectRevisedBudgetQuantityHint = nameof(Resources.FunctionProjectRevisedBudgetQuantityHint);
        public const string FunctionProjectRevisedCommittedAmountHint = nameof(Resources.FunctionProjectRevisedCommittedAmountHint);
        public const string FunctionProjectRevisedCommittedQuantityHint = nameof(Resources.FunctionProjectRevisedCommittedQuantityHint);
        public const string FunctionProjectStartDateHint = nameof(Resources.FunctionProjectStartDateHint);
        public const string FunctionProjectTaskDescriptionHint = nameof(Resources.FunctionProjectTaskDescriptionHint);
        public const string FunctionProjectTaskEndDateHint = nameof(Resources.FunctionProjectTaskEndDateHint);
        public const string FunctionProjectTaskPlannedEndDateHint = nameof(Resources.FunctionProjectTaskPlannedEndDateHint);
        public const string FunctionProjectTaskPlannedStartDateHint = nameof(Resources.FunctionProjectTaskPlannedStartDateHint);
        public const string FunctionProjectTaskStartDateHint = nameof(Resources.FunctionProjectTaskStartDateHint);
        public const string FunctionProjectToIncludeHint = nameof(Resources.FunctionProjectToIncludeHint);
        public const string FunctionProjectToUpdateHint = nameof(Resources.FunctionProjectToUpdateHint);
        public const string FunctionProjectTurnoverAmountHint = nameof(Resources.FunctionProjectTurnoverAmountHint);
        public const string FunctionProjectTurnoverQuantityHint = nameof(Resources.FunctionProjectTurnoverQuantityHint);
        public const string FunctionProjectWritebackLineDescriptionHint = nameof(Resources.FunctionProjectWritebackLineDescriptionHint);
        public const string FunctionQuantityHint = nameof(Resources.FunctionQuantityHint);
        public const string FunctionRevisedAmountHint = nameof(Resources.FunctionRevisedAmountHint);
        public const string FunctionRevisedQuantityHint = nameof(Resources.FunctionRevisedQuantityHint);
        public const string FunctionTaskIDHint = nameof(Resources.FunctionTaskIDHint);
        public const string FunctionTaskToIncludeHint = nameof(Resources.FunctionTaskToIncludeHint);
        public const string FunctionTaskToUpdateHint = nameof(Resources.FunctionTaskToUpdateHint);
        public const string FunctionUseProjectCurrencyHint = nameof(Resources.FunctionUseProjectCurrencyHint);
        public const string FunctionWritebackProjectForecastHint = nameof(Resources.FunctionWritebackProjectForecastHint);
        public const string UpdateProjectBudget = nameof(Resources.UpdateProjectBudget);
    }
}
