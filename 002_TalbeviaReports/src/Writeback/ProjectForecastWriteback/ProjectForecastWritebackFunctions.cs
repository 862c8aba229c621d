using Autofac;
using ExcelDna.Integration;
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Config;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.Registration;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	/// <summary>
	/// A facade for the project forecast write-back functions. A cell only shows the status of its
	/// line; the line is gathered for upload when the cell calculates while the write-back data is
	/// being collected.
	/// </summary>
	public static class ProjectForecastWritebackFunctions
	{
		#region Helper Methods
		/// <summary>
		/// The service comes from the scope of the cell's connection, so it checks the values
		/// against that connection's caches.
		/// </summary>
		private static IProjectForecastWritebackService WritebackServiceFactory(IFunctionComputationContext context) =>
			Common.GetConnectionScope(context.Connection).Context.Resolve<IProjectForecastWritebackService>();

		private static decimal? CoerceToNullableDecimal(IFunctionComputationContext context, object value, string argumentName) =>
			Common.GetConnectionScope(context.Connection).Context.Resolve<ICoerceExcelParameterValueToNullableStruct>()
				.CoerceToNullableDecimal(value, argumentName);

		/// <summary>
		/// Runs a write-back call for the calling cell. Whatever it collects is tagged with the
		/// cell, its connection and the workbook options, so the upload knows where the line goes
		/// and the cell finds its status again. The result cache is skipped: a cached value would
		/// leave the line out of the collection when the sheet is imported.
		/// </summary>
		private static object RunWriteback(string connectionName, Func<IFunctionComputationContext, Task<string>> writeback, object[] arguments, string callerFunctionName)
		{
			return Common.Container.Resolve<IFunctionRunner>().Run(
				connectionName,
				async context =>
				{
					var writebackDataCollector = Common.Container.Resolve<IWritebackDataCollector>();
					writebackDataCollector.CurrentCellAddress = context.CellAddressR1C1;
					writebackDataCollector.CurrentConnection = context.Connection;
					writebackDataCollector.CurrentOptions = context.WorkbookOptions;
					return await writeback(context).ConfigureAwait(false);
				},
				arguments,
				callerFunctionName,
				skipFunctionResultCache: true);
		}
		#endregion

		#region Project Forecast Write-back
		/// <summary>
		/// One forecast line of a project revision. Blank quantities, amounts and description are
		/// passed on as missing, so a line with none of them is skipped rather than written back.
		/// </summary>
		[ExcelFunction(
			Name = WritebackFunctionNames.WritebackProjectForecast,
			Description = Tokens.FunctionWritebackProjectForecastHint,
			Category = Tokens.FunctionPMCategoryHint)]
		public static object WritebackProjectForecast(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToUpdateHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionToUpdateHint)]
				string revision,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentTask,
				Description = Tokens.FunctionTaskToUpdateHint)]
				string task,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentAccountGroup,
				Description = Tokens.FunctionAccountGroupToUpdateHint)]
				string accountGroup,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentCostCode,
				Description = Tokens.FunctionCostCodeHint)]
				string costCode,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentInventoryItem,
				Description = Tokens.FunctionInventoryItemToUpdateHint)]
				string inventoryItem,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentPeriod,
				Description = Tokens.FunctionFinancialPeriodHint)]
				string period,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentQuantity,
				Description = Tokens.FunctionQuantityHint)]
				object quantity,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentAmount,
				Description = Tokens.FunctionAmountHint)]
				object amount,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentRevisedQuantity,
				Description = Tokens.FunctionRevisedQuantityHint)]
				object revisedQuantity,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentRevisedAmount,
				Description = Tokens.FunctionRevisedAmountHint)]
				object revisedAmount,
			[ExcelOptionalArgument(
				Name = Tokens.FunctionArgumentLineDescription,
				Description = Tokens.FunctionProjectWritebackLineDescriptionHint)]
				string lineDescription)
		{
			return RunWriteback(
				connectionName,
				async info => await WritebackServiceFactory(info).WritebackProjectForecastAsync(new ProjectForecastWritebackArguments
				{
					Project = project,
					Revision = revision,
					Task = task,
					AccountGroup = accountGroup,
					CostCode = costCode,
					InventoryItem = inventoryItem,
					Period = period,
					Quantity = CoerceToNullableDecimal(info, quantity, Resources.FunctionArgumentQuantity),
					Amount = CoerceToNullableDecimal(info, amount, Resources.FunctionArgumentAmount),
					RevisedQuantity = CoerceToNullableDecimal(info, revisedQuantity, Resources.FunctionArgumentRevisedQuantity),
					RevisedAmount = CoerceToNullableDecimal(info, revisedAmount, Resources.FunctionArgumentRevisedAmount),
					// Excel hands a blank cell to a text argument as empty text.
					LineDescription = string.IsNullOrWhiteSpace(lineDescription) ? null : lineDescription
				}).ConfigureAwait(false),
				new object[] { project, revision, task, accountGroup, costCode, inventoryItem, period, quantity, amount, revisedQuantity, revisedAmount, lineDescription },
				nameof(WritebackProjectForecast));
		}

		/// <summary>
		/// Asks for the budget of a project to be updated from a forecast revision, after the
		/// forecast lines of the same connection are written back.
		/// </summary>
		[ExcelFunction(
			Name = WritebackFunctionNames.WritebackProjectUpdateBudget,
			Description = Tokens.UpdateProjectBudget,
			Category = Tokens.FunctionPMCategoryHint)]
		public static object WritebackProjectUpdateBudget(
			[ExcelArgument(
				Name = Tokens.FunctionArgumentConnection,
				Description = Tokens.FunctionConnectionParameterHint)]
				string connectionName,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentProject,
				Description = Tokens.FunctionProjectToUpdateHint)]
				string project,
			[ExcelArgument(
				Name = Tokens.FunctionArgumentRevision,
				Description = Tokens.FunctionForecastRevisionToUpdateHint)]
				string revision)
		{
			return RunWriteback(
				connectionName,
				async info => await WritebackServiceFactory(info).WritebackProjectUpdateBudget(project, revision).ConfigureAwait(false),
				new object[] { project, revision },
				nameof(WritebackProjectUpdateBudget));
		}
		#endregion
	}
}
