/*
 * Exposes project-management lookups and balances as Excel worksheet functions declared through
 * Excel-DNA attributes. Every public method hands its work to FunctionsHelper.RunAsTask. It passes
 * the connection name, an async lambda, an array of its other arguments and its own name. The
 * lambda receives a computation context whose Connection picks an Autofac scope, and every service
 * below is resolved from that scope except the argument checker. The description and date
 * functions read single entities from per-type caches and return a not-found message string when a
 * code is unknown. The balance functions call PMHelper: the amount variants first choose a base or
 * project-currency balance type, while the quantity and forecast variants call PMHelper's
 * positional overload directly.
 */
using Autofac;
using Autofac.Core;
using ExcelDna.Integration;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talbevia.Reports.Config;
using Talbevia.Reports.Data;
using Talbevia.Reports.Functions;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.Registration;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports
{
	/// <summary>
	/// A facade for PM functions
	/// </summary>
	public static class PMFunctions
	{
		#region Helper Methods
		/// <summary>
		/// Resolves the string-keyed cache for entity type T from the Autofac scope tied to the
		/// context's connection. Two calls with different connections can therefore get different
		/// cache instances, depending on how each scope registers ICache. T is limited to entities
		/// that expose a last-modified timestamp, which is what the ICache registration demands.
		/// </summary>
		private static ICache<string, T> CacheFactory<T>(IFunctionComputationContext context) where T : IEntityWithLastModifiedDateTime
		{
			return Common.GetConnectionScope(context.Connection).Context.Resolve<ICache<string, T>>();
		}

		/// <summary>
		/// Shared lookup for the single-entity functions. It checks that the code argument was
		/// given, fetches the entity by that code from the connection's cache, and projects one
		/// value out of it with func. The result is typed object so one return path can carry
		/// either the projected value or a formatted not-found message. When TResult is string,
		/// callers cannot tell a real description from a not-found message by type.
		/// </summary>
		private static async Task<object> GetFromCache<T, TResult>(IFunctionComputationContext context, string argumentValue, string argumentName, string notFoundFormat, Func<T, TResult> func) where T : IEntityWithLastModifiedDateTime
		{
			// The argument check is resolved from the root Common.Container, not from the
			// connection scope, and runs before the cache is touched. argumentName is only the
			// display name handed to FunctionArgument.Create together with the raw value.
			Common.Container.Resolve<IEnsureArgumentSpecified>().EnsureSpecified(FunctionArgument.Create(argumentValue, argumentName));
			// ConfigureAwait(false) lets the rest of this method continue on a pool thread rather
			// than the captured context. Nothing below needs the calling thread: it only formats
			// strings and runs the projection.
			var entity = await CacheFactory<T>(context).GetAsync(argumentValue).ConfigureAwait(false);
			// A missing entity is reported as text rather than raised. argumentValue fills
			// placeholder {0} of notFoundFormat, so the cell shows the code the user typed inside
			// the resource message.
			if (entity == null)
				return string.Format(notFoundFormat, argumentValue);
			// func runs only for a found entity, so projections such as a => a.Description need no
			// null check on the entity itself.
			TResult result = func(entity);
			// Null projections become an empty string. For TResult = DateTime?, a project with no
			// StartDate yields null here and thus "", while a set date boxes as a plain DateTime.
			// The cast to object gives the two ternary branches a common type, which string.Empty
			// and DateTime? would otherwise lack.
			return result == null ? string.Empty : (object)result;
		}
		#endregion

		#region Descriptions
		/// <summary>
		/// Worksheet entry point for an account group's description. Attribute arguments must be
		/// compile-time constants, so names and hints come from Tokens, while the runtime messages
		/// passed below come from Resources.
		/// </summary>
		[ExcelFunction(
			Name = "ACCOUNTGROUPDESCRIPTION",
			Description = Tokens.FunctionAccountGroupDescriptionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411231-ACCOUNTGROUPDESCRIPTION")]
		public static object AccountGroupDescription(
			[ExcelArgument(Name = Tokens.FunctionArgumentConnection, Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(Name = Tokens.FunctionArgumentAccountGroup, Description = Tokens.FunctionAccountGroupHint)]
				string accountGroupCD)
		{
			// Looks the code up in the AccountGroup cache. It yields the Description, the
			// account-group not-found message, or "" when the description is null. Only
			// accountGroupCD goes into the argument array, because the connection name is already
			// passed as RunAsTask's first argument.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<AccountGroup, string>(context, accountGroupCD, Resources.FunctionArgumentAccountGroup, Resources.AccountGroupNotFound,
					a => a.Description).ConfigureAwait(false),
				new object[] { accountGroupCD },
				nameof(AccountGroupDescription)
			);
		}

		/// <summary>
		/// Worksheet entry point for a cost code's description. It has the same shape as the
		/// account-group function, with its own cache type and messages.
		/// </summary>
		[ExcelFunction(
			Name = "COSTCODEDESCRIPTION",
			Description = Tokens.FunctionCostCodeDescriptionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411251-COSTCODEDESCRIPTION")]
		public static object CostCodeDescription(
			[ExcelArgument(Name = Tokens.FunctionArgumentConnection, Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(Name = Tokens.FunctionArgumentCostCode, Description = Tokens.FunctionCostCodeHint)]
				string costCodeCD)
		{
			// Reads CostCode entities through GetFromCache, keyed by costCodeCD exactly as typed.
			// The Resources.FunctionArgumentCostCode label names the argument for the
			// specified-check, and CostCodeNotFound supplies the message for an unknown code.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<CostCode, string>(context, costCodeCD, Resources.FunctionArgumentCostCode, Resources.CostCodeNotFound,
					c => c.Description).ConfigureAwait(false),
				new object[] { costCodeCD },
				nameof(CostCodeDescription)
			);
		}

		/// <summary>
		/// Worksheet entry point for an inventory item's description. It is looked up by the
		/// inventory code the user supplies.
		/// </summary>
		[ExcelFunction(
			Name = "INVENTORYITEMDESCRIPTION",
			Description = Tokens.FunctionInventoryItemDescriptionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411291-INVENTORYITEMDESCRIPTION")]
		public static object InventoryItemDescription(
			[ExcelArgument(Name = Tokens.FunctionArgumentConnection, Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(Name = Tokens.FunctionArgumentInventoryItem, Description = Tokens.FunctionInventoryIDHint)]
				string inventoryCD)
		{
			// Uses the InventoryItem cache with inventoryCD as the key and projects Description. A
			// null description becomes "", and an unknown code produces InventoryItemNotFound
			// filled with that code.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<InventoryItem, string>(context, inventoryCD, Resources.FunctionArgumentInventoryItem, Resources.InventoryItemNotFound,
					c => c.Description).ConfigureAwait(false),
				new object[] { inventoryCD },
				nameof(InventoryItemDescription)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's description. Its lookup is the same one the
		/// project-task functions reuse as their first step.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTDESCRIPTION",
			Description = Tokens.FunctionProjectDescriptionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411311-PROJECTDESCRIPTION")]
		public static object ProjectDescription(
			[ExcelArgument(Name = Tokens.FunctionArgumentConnection, Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(Name = Tokens.FunctionArgumentProject, Description = Tokens.FunctionProjectIDHint)]
				string projectCD)
		{
			// Fetches the Project by projectCD and returns its Description. The argument check and
			// not-found text use the project resources that GetProjectTaskPropertyFromCache also
			// uses, so the messages stay the same across project and task functions.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<Project, string>(context, projectCD, Resources.FunctionArgumentProject, Resources.ProjectNotFound,
					p => p.Description).ConfigureAwait(false),
				new object[] { projectCD },
				nameof(ProjectDescription)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's start date. It returns a date value rather than
		/// text when the project has one.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTSTARTDATE",
			Description = Tokens.FunctionProjectStartDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411351-PROJECTSTARTDATE")]
		public static object ProjectStartDate(
			[ExcelArgument(Name = Tokens.FunctionArgumentConnection, Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(Name = Tokens.FunctionArgumentProject, Description = Tokens.FunctionProjectIDHint)]
				string projectCD)
		{
			// TResult is DateTime?, so a project without a start date gives "" and a dated project
			// gives a boxed DateTime. An unknown projectCD still returns the ProjectNotFound
			// string, so the cell can hold either type.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<Project, DateTime?>(context, projectCD, Resources.FunctionArgumentProject, Resources.ProjectNotFound,
					p => p.StartDate).ConfigureAwait(false),
				new object[] { projectCD },
				nameof(ProjectStartDate)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's end date. It shares the Project cache and the
		/// messages with the start-date function.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTENDDATE",
			Description = Tokens.FunctionProjectEndDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218812-PROJECTTASKENDDATE")]
		public static object ProjectEndDate(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD)
		{
			// Projects EndDate as DateTime?. As with the start date, null maps to "", and an
			// unknown projectCD maps to the project not-found message.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetFromCache<Project, DateTime?>(context, projectCD, Resources.FunctionArgumentProject, Resources.ProjectNotFound,
					p => p.EndDate).ConfigureAwait(false),
				new object[] { projectCD },
				nameof(ProjectEndDate)
			);
		}

		/// <summary>
		/// Worksheet entry point for a task's description within a project. Both codes are
		/// required, and the task is only looked up once the project resolves.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTASKDESCRIPTION",
			Description = Tokens.FunctionProjectTaskDescriptionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218792-PROJECTTASKDESCRIPTION")]
		public static object ProjectTaskDescription(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskIDHint)]
				string taskCD)
		{
			// Delegates to the two-step task lookup with a Description projection. Both codes go
			// into the argument array in the same order as the parameters.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetProjectTaskPropertyFromCache(context,
					projectCD, taskCD, pt => pt.Description).ConfigureAwait(false),
				new object[] { projectCD, taskCD },
				nameof(ProjectTaskDescription)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project task's actual start date, found through the project
		/// first and then the task.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTASKSTARTDATE",
			Description = Tokens.FunctionProjectTaskStartDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411391-PROJECTTASKSTARTDATE")]
		public static object ProjectTaskStartDate(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskIDHint)]
				string taskCD)
		{
			// Projects StartDate from the ProjectTask. The helper's getProperty returns object, so
			// a DateTime? is boxed before the null check, and an unset date still ends up as "".
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetProjectTaskPropertyFromCache(context, projectCD,
					taskCD, pt => pt.StartDate).ConfigureAwait(false),
				new object[] { projectCD, taskCD },
				nameof(ProjectTaskStartDate)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project task's end date. It takes the same project and task
		/// arguments as the other task functions.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTASKENDDATE",
			Description = Tokens.FunctionProjectTaskEndDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218812-PROJECTTASKENDDATE")]
		public static object ProjectTaskEndDate(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskIDHint)]
				string taskCD)
		{
			// Projects EndDate through the shared task helper. The message order is unchanged:
			// project problems are reported before task problems.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetProjectTaskPropertyFromCache(context, projectCD, taskCD, pt => 
					pt.EndDate).ConfigureAwait(false),
				new object[] { projectCD, taskCD },
				nameof(ProjectTaskEndDate)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project task's planned start date, as distinct from its
		/// actual StartDate.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTASKPLANNEDSTARTDATE",
			Description = Tokens.FunctionProjectTaskPlannedStartDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411411-PROJECTTASKPLANNEDSTARTDATE")]
		public static object ProjectTaskPlannedStartDate(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskIDHint)]
				string taskCD)
		{
			// Projects PlannedStartDate. A null value becomes "", and a missing task yields
			// ProjectTaskNotFound naming both codes.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetProjectTaskPropertyFromCache(context, projectCD, taskCD,
					pt => pt.PlannedStartDate).ConfigureAwait(false),
				new object[] { projectCD, taskCD },
				nameof(ProjectTaskPlannedStartDate)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project task's planned end date. It is the last of the
		/// task-property functions that share GetProjectTaskPropertyFromCache.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTASKPLANNEDENDDATE",
			Description = Tokens.FunctionProjectTaskPlannedEndDateHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411431-PROJECTTASKPLANNEDENDDATE")]
		public static object ProjectTaskPlannedEndDate(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectIDHint)]
				string projectCD,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskIDHint)]
				string taskCD)
		{
			// Projects PlannedEndDate through the same two-step lookup. Only getProperty differs
			// between the five task functions.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async context => await GetProjectTaskPropertyFromCache(context, projectCD, taskCD,
					pt => pt.PlannedEndDate).ConfigureAwait(false),
				new object[] { projectCD, taskCD },
				nameof(ProjectTaskPlannedEndDate)
			);
		}

		/// <summary>
		/// Resolves a project task in two steps, first by project code and then by task within that
		/// project, and returns one property through getProperty. The result is the property value,
		/// "", the project not-found string, or the task not-found string. This mirrors
		/// GetFromCache's contract so the task functions behave like the single-entity ones.
		/// </summary>
		private static async Task<object> GetProjectTaskPropertyFromCache(IFunctionComputationContext context,
			string projectCD, string taskCD, Func<ProjectTask, object> getProperty)
		{
			// Reuses GetFromCache with an identity projection, so projectValue is either the
			// Project itself or the project not-found string. A found project is non-null, so the
			// empty-string branch in GetFromCache cannot apply here.
			object projectValue = await GetFromCache<Project, Project>(
				context, projectCD, Resources.FunctionArgumentProject, Resources.ProjectNotFound, p => p);

			// The type test separates the two outcomes. A string means the project lookup already
			// failed; it falls through to the final return unchanged, and taskCD is never checked.
			if (projectValue is Project project)
			{
				// The task argument is validated only once a project has been found, so a bad
				// project code is reported before anything about the task. The check again comes
				// from the root container, as in GetFromCache.
				Common.Container.Resolve<IEnsureArgumentSpecified>().EnsureSpecified(
					FunctionArgument.Create(taskCD, Resources.FunctionArgumentTask));

				// Tasks are cached under a composite key: the project's internal ProjectID, a
				// pipe, then the task code. For a project whose ProjectID is 42 and a task code
				// "PH1", the key is "42|PH1". The projectCD the user typed is not part of the key,
				// so this format must match how entries are keyed in the ProjectTask cache.
				ProjectTask projectTask = await CacheFactory<ProjectTask>(context).
					GetAsync(project.ProjectID + "|" + taskCD);

				// The task not-found message takes the task code as {0} and the user's project
				// code as {1}, so the resource text must use both placeholders in that order.
				if (projectTask == null)
					return string.Format(Resources.ProjectTaskNotFound, taskCD, projectCD);
				// A null property value, such as an unset date or description, becomes "",
				// matching how GetFromCache treats null projections.
				return getProperty(projectTask) ?? string.Empty;
			}
			// Reached only when the project lookup returned its not-found string, which is passed
			// straight back to the caller.
			return projectValue;
		}
		#endregion

		#region Project and Project Task Balances
		/// <summary>
		/// Worksheet entry point for a project's beginning amount as of one financial period.
		/// Project and period are plain arguments; task, account group, cost code, inventory item,
		/// branch and the currency flag are marked optional. useProjectCurrency is typed object so
		/// that the coercion step in GetProjectBalanceAsync, not parameter binding, decides how the
		/// raw cell value becomes a boolean.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTBEGINNINGAMOUNT",
			Description = Tokens.FunctionProjectBeginningAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411471-PROJECTBEGINNINGAMOUNT")]
		public static object ProjectBeginningAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentAsOfPeriod,
				Description = Tokens.FunctionFinancialPeriodHint)]
				string asOfPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// asOfPeriod fills both FromPeriod and ToPeriod, giving PMHelper a one-period range.
			// The base and currency balance types are passed as a pair, and the flag picks between
			// them later. The argument array carries the raw useProjectCurrency value, not its
			// coerced boolean.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.BeginningAmount, BalanceType.CuryBeginningAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem,
						FromPeriod = asOfPeriod,
						ToPeriod = asOfPeriod,
						Branch = branch
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, asOfPeriod, branch, useProjectCurrency },
				nameof(ProjectBeginningAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's beginning quantity. It takes the same filters as
		/// the amount version but has no currency flag, since quantities have a single balance type
		/// here.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTBEGINNINGQUANTITY",
			Description = Tokens.FunctionProjectBeginningQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218832-PROJECTBEGINNINGQUANTITY")]
		public static object ProjectBeginningQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentAsOfPeriod,
				Description = Tokens.FunctionFinancialPeriodHint)]
				string asOfPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch)
		{
			// Calls PMHelper's positional overload directly with BeginningQuantity. The null after
			// project fills the revision slot that only the forecast functions set. Branch comes
			// before the two period arguments, both of which are asOfPeriod. The argument array
			// repeats that null in second place but lists asOfPeriod before branch, so its order
			// differs from the call's.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.BeginningQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, branch, asOfPeriod, asOfPeriod),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem, asOfPeriod, branch },
				nameof(ProjectBeginningQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's ending amount as of one financial period. The
		/// optional project-currency flag chooses which balance type is read.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTENDINGAMOUNT",
			Description = Tokens.FunctionProjectEndingAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218892-PROJECTENDINGAMOUNT")]
		public static object ProjectEndingAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentAsOfPeriod,
				Description = Tokens.FunctionFinancialPeriodHint)]
				string asOfPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs EndingAmount with CuryEndingAmount and collapses the period range to
			// asOfPeriod for both ends, exactly as the beginning-amount function does. The
			// argument array keeps the same layout as the other single-period amount function.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.EndingAmount, BalanceType.CuryEndingAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem,
						FromPeriod = asOfPeriod,
						ToPeriod = asOfPeriod,
						Branch = branch
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, asOfPeriod, branch, useProjectCurrency },
				nameof(ProjectEndingAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's ending quantity as of one period. It has no
		/// currency flag.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTENDINGQUANTITY",
			Description = Tokens.FunctionProjectEndingQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411591-PROJECTENDINGQUANTITY")]
		public static object ProjectEndingQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentAsOfPeriod,
				Description = Tokens.FunctionFinancialPeriodHint)]
				string asOfPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch)
		{
			// Passes EndingQuantity and asOfPeriod as both range ends through the positional
			// overload. Revision is left null, and branch is passed ahead of the periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.EndingQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, branch, asOfPeriod, asOfPeriod),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem, asOfPeriod, branch },
				nameof(ProjectEndingQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's turnover amount across a period range. Both
		/// fromPeriod and toPeriod are required arguments, unlike the single as-of period of the
		/// beginning and ending functions.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTURNOVERAMOUNT",
			Description = Tokens.FunctionProjectTurnoverAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015218912-PROJECTTURNOVERAMOUNT")]
		public static object ProjectTurnoverAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Unlike the beginning and ending amounts, FromPeriod and ToPeriod get separate values
			// here. The argument array therefore holds both periods before branch and the raw
			// currency flag.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.TurnoverAmount, BalanceType.CuryTurnoverAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem,
						Branch = branch,
						FromPeriod = fromPeriod,
						ToPeriod = toPeriod
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod, branch, useProjectCurrency },
				nameof(ProjectTurnoverAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's turnover quantity across a period range, with no
		/// currency flag.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTTURNOVERQUANTITY",
			Description = Tokens.FunctionProjectTurnoverQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411751-PROJECTTURNOVERQUANTITY")]
		public static object ProjectTurnoverQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentBranch,
				Description = Tokens.FunctionBranchHint)]
				string branch)
		{
			// Sends TurnoverQuantity with the distinct from and to periods, a null revision, and
			// branch ahead of the periods. The array keeps the null revision slot and lists the
			// periods before branch.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.TurnoverQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, branch, fromPeriod, toPeriod),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod, branch },
				nameof(ProjectTurnoverQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's budget amount. It takes no period or branch
		/// arguments, so the balance is not limited by time or branch in this call.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTBUDGETAMOUNT",
			Description = Tokens.FunctionProjectBudgetAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015411771-PROJECTBUDGETAMOUNT")]
		public static object ProjectBudgetAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Only the project, task, account group, cost code and inventory item properties are
			// set. Branch and both periods are left at whatever ProjectBalanceArguments
			// initialises them to. Pairs BudgetAmount with CuryBudgetAmount for the currency
			// switch.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.BudgetAmount, BalanceType.CuryBudgetAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectBudgetAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's budget quantity. Like the budget amount, it takes
		/// no periods and no branch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTBUDGETQUANTITY",
			Description = Tokens.FunctionProjectBudgetQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412731-PROJECTBUDGETQUANTITY")]
		public static object ProjectBudgetQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// The last three positional arguments, branch, from period and to period, are null
			// alongside the null revision. The argument array stops after inventoryItem, with the
			// same null in the revision position.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.BudgetQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectBudgetQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised budget amount, with the optional
		/// project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTREVISEDBUDGETAMOUNT",
			Description = Tokens.FunctionProjectRevisedBudgetAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015220112-PROJECTREVISEDBUDGETAMOUNT")]
		public static object ProjectRevisedBudgetAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Maps to the RevisedAmount and CuryRevisedAmount pair. The filter set has no period
			// or branch, the same as the original budget amount.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.RevisedAmount, BalanceType.CuryRevisedAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectRevisedBudgetAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised budget quantity, without periods, branch
		/// or currency.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTREVISEDBUDGETQUANTITY",
			Description = Tokens.FunctionProjectRevisedBudgetQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412771-PROJECTREVISEDBUDGETQUANTITY")]
		public static object ProjectRevisedBudgetQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Passes RevisedQuantity with null revision, branch and periods through the positional
			// overload, mirroring the budget-quantity call.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.RevisedQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectRevisedBudgetQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's change-order amount, with the optional
		/// project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCHANGEORDERAMOUNT",
			Description = Tokens.FunctionProjectChangeOrderAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015220132-PROJECTCHANGEORDERAMOUNT")]
		public static object ProjectChangeOrderAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs ChangeOrderAmount with CuryChangeOrderAmount. Only the five entity filters are
			// set in ProjectBalanceArguments.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.ChangeOrderAmount, BalanceType.CuryChangeOrderAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectChangeOrderAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's change-order quantity.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCHANGEORDERQUANTITY",
			Description = Tokens.FunctionProjectChangeOrderQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412851-PROJECTCHANGEORDERQUANTITY")]
		public static object ProjectChangeOrderQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Uses ChangeOrderQuantity with nulls for revision, branch and both periods. The
			// argument array holds the project, a null, and the four remaining filters.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.ChangeOrderQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectChangeOrderQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's committed amount, with the optional
		/// project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDAMOUNT",
			Description = Tokens.FunctionProjectCommittedAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412871-PROJECTCOMMITTEDAMOUNT")]
		public static object ProjectCommittedAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs CommittedAmount with CuryCommittedAmount. The currency flag is coerced and
			// resolved in GetProjectBalanceAsync before PMHelper is called.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.CommittedAmount, BalanceType.CuryCommittedAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectCommittedAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's committed quantity.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDQUANTITY",
			Description = Tokens.FunctionProjectCommittedQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412891-PROJECTCOMMITTEDQUANTITY")]
		public static object ProjectCommittedQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Passes CommittedQuantity through the positional overload with null revision, branch
			// and periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.CommittedQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectCommittedQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for the invoiced part of a project's commitments, given as an
		/// amount with the optional project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDINVOICEDAMOUNT",
			Description = Tokens.FunctionProjectCommittedInvoicedAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412911-PROJECTCOMMITTEDINVOICEDAMOUNT")]
		public static object ProjectCommittedInvoicedAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs CommittedInvoicedAmount with CuryCommittedInvoicedAmount. It has the same
			// filter set and argument array layout as the other commitment amounts.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.CommittedInvoicedAmount, BalanceType.CuryCommittedInvoicedAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectCommittedInvoicedAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for the invoiced quantity of a project's commitments.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDINVOICEDQUANTITY",
			Description = Tokens.FunctionProjectCommittedInvoicedQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412931-PROJECTCOMMITTEDINVOICEDQUANTITY")]
		public static object ProjectCommittedInvoicedQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Uses CommittedInvoicedQuantity with nulls for revision, branch and both periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.CommittedInvoicedQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectCommittedInvoicedQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for the open part of a project's commitments, given as an amount
		/// with the optional project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDOPENAMOUNT",
			Description = Tokens.FunctionProjectCommittedOpenAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015412971-PROJECTCOMMITTEDOPENAMOUNT")]
		public static object ProjectCommittedOpenAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs CommittedOpenAmount with CuryCommittedOpenAmount. Only the entity filters are
			// set.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.CommittedOpenAmount, BalanceType.CuryCommittedOpenAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectCommittedOpenAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for the open quantity of a project's commitments.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDOPENQUANTITY",
			Description = Tokens.FunctionProjectCommittedOpenQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015220292-PROJECTCOMMITTEDOPENQUANTITY")]
		public static object ProjectCommittedOpenQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Passes CommittedOpenQuantity with null revision, branch and periods through the
			// positional overload.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.CommittedOpenQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectCommittedOpenQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for the received quantity of a project's commitments. This class
		/// has no matching amount function for received commitments.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOMMITTEDRECEIVEDQUANTITY",
			Description = Tokens.FunctionProjectCommittedReceivedQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015413011-PROJECTCOMMITTEDRECEIVEDQUANTITY")]
		public static object ProjectCommittedReceivedQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Uses CommittedReceivedQuantity with the same null revision, branch and period slots
			// as the other commitment quantities.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.CommittedReceivedQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectCommittedReceivedQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised committed amount, with the optional
		/// project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTREVISEDCOMMITTEDAMOUNT",
			Description = Tokens.FunctionProjectRevisedCommittedAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015413031-PROJECTREVISEDCOMMITTEDAMOUNT")]
		public static object ProjectRevisedCommittedAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs RevisedCommittedAmount with CuryRevisedCommittedAmount. No period or branch is
			// set.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.RevisedCommittedAmount, BalanceType.CuryRevisedCommittedAmount,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectRevisedCommittedAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised committed quantity.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTREVISEDCOMMITTEDQUANTITY",
			Description = Tokens.FunctionProjectRevisedCommittedQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015413051-PROJECTREVISEDCOMMITTEDQUANTITY")]
		public static object ProjectRevisedCommittedQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem)
		{
			// Passes RevisedCommittedQuantity through the positional overload with null revision,
			// branch and periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.RevisedCommittedQuantity,
						project, null, task, accountGroup, costCode, inventoryItem, null, null, null),
				new object[] { project, null, task, accountGroup, costCode, inventoryItem },
				nameof(ProjectRevisedCommittedQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's cost at completion. It is amount only, with the
		/// optional project-currency switch and no quantity counterpart in this class.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOSTATCOMPLETION",
			Description = Tokens.FunctionProjectCostAtCompletionHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015413091-PROJECTCOSTATCOMPLETION")]
		public static object ProjectCostAtCompletion(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs CostAtCompletion with CuryCostAtCompletion. Only the five entity filters go
			// into ProjectBalanceArguments.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.CostAtCompletion, BalanceType.CuryCostAtCompletion,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectCostAtCompletion)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's cost to complete. Like cost at completion, it is
		/// amount only, with the currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTCOSTTOCOMPLETE",
			Description = Tokens.FunctionProjectCostToCompleteHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015220372-PROJECTCOSTTOCOMPLETE")]
		public static object ProjectCostToComplete(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// Pairs CostToComplete with CuryCostToComplete. It has the same argument array layout
			// as the other amount functions without periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.CostToComplete, BalanceType.CuryCostToComplete,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectCostToComplete)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's pending invoice amount, with the optional
		/// project-currency switch.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTPENDINGINVOICEAMOUNT",
			Description = Tokens.FunctionProjectPendingInvoiceAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360015413131-PROJECTPENDINGINVOICEAMOUNT")]
		public static object ProjectPendingInvoiceAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentUseProjectCurrency,
				Description = Tokens.FunctionUseProjectCurrencyHint)]
				object useProjectCurrency)
		{
			// The worksheet name and the balance type differ: this function reads AmountToInvoice,
			// or CuryAmountToInvoice when the currency flag is true.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await GetProjectBalanceAsync(info, useProjectCurrency,
					BalanceType.AmountToInvoice, BalanceType.CuryAmountToInvoice,
					new ProjectBalanceArguments()
					{
						Project = project,
						Task = task,
						AccountGroup = accountGroup,
						CostCode = costCode,
						InventoryItem = inventoryItem
					}).ConfigureAwait(false),
				new object[] { project, task, accountGroup, costCode, inventoryItem, useProjectCurrency },
				nameof(ProjectPendingInvoiceAmount)
			);
		}

		/// <summary>
		/// Common path for every amount function that has a currency flag. It coerces the flag,
		/// asks the resolver which of the two balance types applies, then calls PMHelper's
		/// ProjectBalanceArguments overload. The caller supplies both candidate types, so adding an
		/// amount function means passing a matching base and Cury pair.
		/// </summary>
		private static async Task<decimal> GetProjectBalanceAsync(IFunctionComputationContext info, object useProjectCurrencyArgument,
			BalanceType baseBalanceType, BalanceType curyBalanceType, ProjectBalanceArguments args)
		{
			// All three services are resolved from the same connection scope, so the flag
			// coercion, the type choice and the balance query share one scope.
			IComponentContext context = Common.GetConnectionScope(info.Connection).Context;
			// The raw cell value is coerced with a default of false. The default applies when the
			// coercer finds no usable value, so an omitted flag leads to the base, non-currency
			// balance type. Value unwraps the coercer's result into the boolean used next.
			var useProjectCurrency = context.Resolve<ICoerceExcelParameterValueToBoolean>().
				CoerceToBooleanWithDefault(FunctionArgument.Create<object>(useProjectCurrencyArgument,
					Resources.FunctionArgumentUseProjectCurrency), false).Value;
			// The resolver receives the boolean plus both candidate types and returns the one to
			// query. It is awaited, so this choice may itself need data from the connection.
			var balanceType = await context.Resolve<IResolveProjectBalanceType>().
				ResolveBalanceTypeAsync(useProjectCurrency, baseBalanceType, curyBalanceType).ConfigureAwait(false);

			// The chosen balance type and the caller's filter object go to PMHelper together with
			// the workbook options from the context. The decimal it returns is this method's
			// result.
			return await context.Resolve<PMHelper>().GetProjectBalanceAsync(info.WorkbookOptions, balanceType, args).
				ConfigureAwait(false);
		}
		#endregion

		#region Project and Project Task Forecasts
		/// <summary>
		/// Worksheet entry point for a project's forecast amount. A forecast revision is a required
		/// argument, and so are the from and to periods. It has no currency flag, so it does not go
		/// through GetProjectBalanceAsync.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTFORECASTAMOUNT",
			Description = Tokens.FunctionProjectForecastAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360037419971-PROJECTFORECASTAMOUNT-function")]
		public static object ProjectForecastAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionHint)]
				string revision,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod)
		{
			// This group is the only one that fills the revision slot of the positional overload.
			// Branch is passed as null because the function takes no branch argument. The argument
			// array lists the revision second, in the slot the quantity functions fill with null.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.ForecastAmount,
						project, revision, task, accountGroup, costCode, inventoryItem, null, fromPeriod, toPeriod),
				new object[] { project, revision, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod },
				nameof(ProjectForecastAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's forecast quantity. It takes the same required
		/// revision and period range as the forecast amount.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTFORECASTQUANTITY",
			Description = Tokens.FunctionProjectForecastQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360037050972-PROJECTFORECASTQUANTITY-function")]
		public static object ProjectForecastQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionHint)]
				string revision,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod)
		{
			// Passes ForecastQuantity with the revision, a null branch and the from and to
			// periods. It has the same argument array layout as the forecast amount.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.ForecastQuantity,
						project, revision, task, accountGroup, costCode, inventoryItem, null, fromPeriod, toPeriod),
				new object[] { project, revision, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod },
				nameof(ProjectForecastQuantity)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised forecast amount for a given revision and
		/// period range.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTFORECASTREVISEDAMOUNT",
			Description = Tokens.FunctionProjectForecastRevisedAmountHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360037420731-PROJECTFORECASTREVISEDAMOUNT-function")]
		public static object ProjectForecastRevisedAmount(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionHint)]
				string revision,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod)
		{
			// Uses ForecastRevisedAmount through the positional overload. Apart from the balance
			// type, the call matches the other forecast functions.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.ForecastRevisedAmount,
						project, revision, task, accountGroup, costCode, inventoryItem, null, fromPeriod, toPeriod),
				new object[] { project, revision, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod },
				nameof(ProjectForecastRevisedAmount)
			);
		}

		/// <summary>
		/// Worksheet entry point for a project's revised forecast quantity for a given revision and
		/// period range.
		/// </summary>
		[ExcelFunction(
			Name = "PROJECTFORECASTREVISEDQUANTITY",
			Description = Tokens.FunctionProjectForecastRevisedQuantityHint,
			Category = Tokens.FunctionPMCategoryHint,
			HelpTopic = "https://support.talbevia.com/hc/articles/360037420591-PROJECTFORECASTREVISEDQUANTITY-function")]
		public static object ProjectForecastRevisedQuantity(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToIncludeHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionHint)]
				string revision,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToIncludeHint)]
				string task,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToIncludeHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeToIncludeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToIncludeHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentFromPeriod,
				Description = Tokens.FunctionFinancialPeriodFromHint)]
				string fromPeriod,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentToPeriod,
				Description = Tokens.FunctionFinancialPeriodToHint)]
				string toPeriod)
		{
			// Passes ForecastRevisedQuantity with the revision, a null branch and both periods.
			// The argument array repeats the forecast layout: project, revision, the four filters,
			// then the periods.
			return FunctionsHelper.RunAsTask(
				connectionName,
				async info => await Common.GetConnectionScope(info.Connection).Context.Resolve<PMHelper>().
					GetProjectBalanceAsync(info.WorkbookOptions, BalanceType.ForecastRevisedQuantity,
						project, revision, task, accountGroup, costCode, inventoryItem, null, fromPeriod, toPeriod),
				new object[] { project, revision, task, accountGroup, costCode, inventoryItem, fromPeriod, toPeriod },
				nameof(ProjectForecastRevisedQuantity)
			);
		}
		#endregion
	}
}
