/*
 * Validates a single project forecast writeback call and, while the writeback collector is active,
 * queues it as a line entity or an update-budget entity, then returns the status to show in the
 * calling cell. Both entry points first check the license, then require their arguments and
 * confirm that the named records exist in lookup caches, throwing ArgumentException with a
 * formatted resource message when one is not found. The status is read from the collector's
 * current cell data, so after ProjectForecastUploadService has run it reports that cell's success
 * or error text.
 */
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastWritebackService : IProjectForecastWritebackService
    {
        private readonly ICache<string, FinPeriod> _finPeriods;
        private readonly ICache<string, Project> _projects;
        private readonly ICache<string, ProjectTaskCode> _projectTaskCodes;
        private readonly ICache<string, AccountGroup> _accountGroups;
        private readonly ICache<string, CostCode> _costCodes;
        private readonly ICache<string, InventoryItem> _inventoryItems;
        private readonly IWritebackDataCollector _writebackDataCollector;
        private readonly IValidateLicense _licenseValidator;
        private readonly IEnsureArgumentSpecified _ensureArgumentSpecified;

        public ProjectForecastWritebackService(IWritebackDataCollector writebackDataCollector,
            IValidateLicense licenseValidator,
            IEnsureArgumentSpecified ensureArgumentSpecified,
            ICache<string, FinPeriod> finPeriods,
            ICache<string, Project> projects,
            ICache<string, ProjectTaskCode> projectTaskCodes,
            ICache<string, AccountGroup> accountGroups,
            ICache<string, CostCode> costCodes,
            ICache<string, InventoryItem> inventoryItems)
        {
            _writebackDataCollector = writebackDataCollector;
            _finPeriods = finPeriods;
            _projects = projects;
            _projectTaskCodes = projectTaskCodes;
            _accountGroups = accountGroups;
            _costCodes = costCodes;
            _inventoryItems = inventoryItems;
            _licenseValidator = licenseValidator;
            _ensureArgumentSpecified = ensureArgumentSpecified;
        }

        public async Task<string> WritebackProjectForecastAsync(ProjectForecastWritebackArguments arguments)
        {
            await _licenseValidator.ValidateAdvancedFeaturesRestrictedAsync();
            // Project, revision, task, account group and period must be given, while inventory
            // item, cost code and the amounts are optional. Revision is only required and is never
            // checked against a cache.
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(arguments.Project, Resources.FunctionArgumentProject));
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(arguments.Revision, Resources.FunctionArgumentRevision));
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(arguments.Task, Resources.FunctionArgumentTask));
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(arguments.AccountGroup, Resources.FunctionArgumentAccountGroup));
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(arguments.Period, Resources.FunctionArgumentPeriod));

            await Validate(arguments.Project, _projects, Resources.ProjectNotFound, arguments.Project);
            // The task is looked up by its code alone; the project is passed only to fill in the
            // not-found message.
            await Validate(arguments.Task, _projectTaskCodes, Resources.ProjectTaskNotFound, arguments.Task, arguments.Project);
            await Validate(arguments.AccountGroup, _accountGroups, Resources.AccountGroupNotFound, arguments.AccountGroup);

            if (!string.IsNullOrWhiteSpace(arguments.InventoryItem))
            {
                await Validate(arguments.InventoryItem, _inventoryItems, Resources.InventoryItemNotFound, arguments.InventoryItem);
            }

            if (!string.IsNullOrWhiteSpace(arguments.CostCode))
            {
                await Validate(arguments.CostCode, _costCodes, Resources.CostCodeNotFound, arguments.CostCode);
            }

            if (!string.IsNullOrWhiteSpace(arguments.Period))
            {
                await Validate(arguments.Period, _finPeriods, Resources.FinancialPeriodDoesNotExist, arguments.Period);
            }

            // Nullable decimals box to null when unset, so this is true only when no quantity,
            // amount or description was given. Such a call returns Skipped and queues nothing,
            // while a call with an Amount of 0 boxes to 0 and is queued.
            if (new object[] {arguments.Quantity, arguments.Amount, arguments.RevisedQuantity, arguments.RevisedAmount, arguments.LineDescription}.All(v => v == null))
            {
                return "Skipped";
            }

            return CollectIfActiveAndReturnStatus(new ProjectForecastLineWritebackDto
            {
                Project = arguments.Project,
                Revision = arguments.Revision,
                Task = arguments.Task,
                AccountGroup = arguments.AccountGroup,
                InventoryItem = string.IsNullOrWhiteSpace(arguments.InventoryItem) ? "<N/A>" : arguments.InventoryItem,
                CostCode = string.IsNullOrWhiteSpace(arguments.CostCode) ? null : arguments.CostCode,
                Quantity = arguments.Quantity,
                Amount = arguments.Amount,
                RevisedQuantity = arguments.RevisedQuantity,
                RevisedAmount = arguments.RevisedAmount,
                FinancialPeriod = arguments.Period,
                Description = arguments.LineDescription
            });
        }

        /// <summary>
        /// Only the project is checked against a cache; the revision is required but not looked up.
        /// </summary>
        public async Task<string> WritebackProjectUpdateBudget(string project, string revision)
        {
            await _licenseValidator.ValidateAdvancedFeaturesRestrictedAsync();
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(project, Resources.FunctionArgumentProject));
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(revision, Resources.FunctionArgumentRevision));
            await Validate(project, _projects, Resources.ProjectNotFound, project);
            return CollectIfActiveAndReturnStatus(new ProjectForecastUpdateBudgetWritebackDto
            {
                Project = project,
                ForecastRevision = revision,
            });
        }

        /// <summary>
        /// A null result from the cache counts as not found; the params are the format arguments
        /// for the message.
        /// </summary>
        private async Task Validate<T>(string arg, ICache<string, T> cache, string exceptionFormat, params string[] exceptionFormatParams)
        {
            if(await cache.GetAsync(arg) == null)
                throw new System.ArgumentException(string.Format(exceptionFormat, exceptionFormatParams));
        }

        /// <summary>
        /// Collects only while the collector is active but reads the status in every case: a
        /// non-blank status already set on the current cell's data wins, and otherwise Pending is
        /// returned, including when there is no current cell data.
        /// </summary>
        private string CollectIfActiveAndReturnStatus(IWritebackEntity writebackEntity)
        {
            if (_writebackDataCollector.IsActive)
            {
                _writebackDataCollector.Collect(writebackEntity);
            }
            var writebackData = _writebackDataCollector.CurrentCellData;
            if (writebackData != null && !string.IsNullOrWhiteSpace(writebackData.Status))
                return writebackData.Status;
            return "Pending";
        }
    }
}
