using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Writeback.GLBudgetWriteback;
using Talbevia.Reports.Writeback.GLWriteback;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports add-in's ribbon tab and its cell context-menu entry. Each control's label is
    /// the RibbonLabel resource of its id; each action calls the handler or service that does it.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : ExcelRibbon
    {
        public static IRibbonUI Instance { get; private set; }

        public override string GetCustomUI(string RibbonID) => @"<customUI xmlns=""http://schemas.microsoft.com/office/2009/07/customui"" onLoad=""OnLoad"">
  <ribbon>
    <tabs>
      <tab id=""TalbeviaReports"" getLabel=""GetRibbonName"">
        <group id=""ConnectionsGroup"" getLabel=""GetLocalizedLabel"">
          <button id=""ConnectionManager"" getLabel=""GetLocalizedLabel"" onAction=""OnConnectionManager"" getEnabled=""GetEnabledWorkbookOpen"" />
          <button id=""ClearCache"" getLabel=""GetLocalizedLabel"" onAction=""OnClearCache"" getEnabled=""GetEnabledWorkbookOpen"" />
          <menu id=""RefreshAll"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""RefreshSmart"" getLabel=""GetLocalizedLabel"" onAction=""OnRefreshSmart"" />
            <button id=""RefreshFull"" getLabel=""GetLocalizedLabel"" onAction=""OnRefreshFull"" />
            <button id=""RefreshCancel"" getLabel=""GetLocalizedLabel"" onAction=""OnRefreshCancel"" />
          </menu>
        </group>
        <group id=""OptionsGroup"" getLabel=""GetLocalizedLabel"">
          <button id=""Options"" getLabel=""GetLocalizedLabel"" onAction=""OnOptions"" getEnabled=""GetEnabledWorkbookOpen"" />
        </group>
        <group id=""WritebackGroup"" getLabel=""GetLocalizedLabel"">
          <menu id=""GLWriteBack"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""GLNewWorksheet"" getLabel=""GetLocalizedLabel"" onAction=""OnGLNewWorksheet"" />
            <button id=""GLImport"" getLabel=""GetLocalizedLabel"" onAction=""OnGLImport"" />
          </menu>
          <menu id=""BudgetWriteback"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""BudgetNewWorksheet"" getLabel=""GetLocalizedLabel"" onAction=""OnBudgetNewWorksheet"" />
            <button id=""BudgetImport"" getLabel=""GetLocalizedLabel"" onAction=""OnBudgetImport"" />
            <button id=""BudgetImportSelectedRows"" getLabel=""GetLocalizedLabel"" onAction=""OnBudgetImportSelectedRows"" />
          </menu>
          <menu id=""ProjectForecastWriteback"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""ProjectForecastNewWorksheet"" getLabel=""GetLocalizedLabel"" onAction=""OnProjectForecastNewWorksheet"" />
            <button id=""ProjectForecastImport"" getLabel=""GetLocalizedLabel"" onAction=""OnProjectForecastImport"" />
            <button id=""ProjectForecastImportSelectedRows"" getLabel=""GetLocalizedLabel"" onAction=""OnProjectForecastImportSelectedRows"" />
          </menu>
        </group>
        <group id=""AnalysisGroup"" getLabel=""GetLocalizedLabel"">
          <button id=""ChartOfAccounts"" getLabel=""GetLocalizedLabel"" onAction=""OnChartOfAccounts"" getEnabled=""GetEnabledWorkbookOpen"" />
          <button id=""Drilldown"" getLabel=""GetLocalizedLabel"" onAction=""OnDrilldown"" getEnabled=""GetEnabledWorkbookOpen"" />
          <menu id=""HideZeroRows"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""HideZeroRowsButton"" getLabel=""GetLocalizedLabel"" onAction=""OnHideZeroRows"" />
            <button id=""HideZeroRowsAutoHideUnhide"" getLabel=""GetLocalizedLabel"" onAction=""OnHideZeroRowsAutoHideUnhide"" />
          </menu>
          <menu id=""HideZeroColumns"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""HideZeroColumnsButton"" getLabel=""GetLocalizedLabel"" onAction=""OnHideZeroColumns"" />
            <button id=""HideZeroColumnsAutoHideUnhide"" getLabel=""GetLocalizedLabel"" onAction=""OnHideZeroColumnsAutoHideUnhide"" />
          </menu>
          <button id=""ReapplyHideZeroRanges"" getLabel=""GetLocalizedLabel"" onAction=""OnReapplyHideZeroRanges"" getEnabled=""GetEnabledWorkbookOpen"" />
          <menu id=""UnhideAll"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""UnhideAllButton"" getLabel=""GetLocalizedLabel"" onAction=""OnUnhideAll"" />
            <button id=""UnhideAllAndForgetAutoHideUnhideRanges"" getLabel=""GetLocalizedLabel"" onAction=""OnUnhideAllAndForget"" />
          </menu>
        </group>
        <group id=""DistributionGroup"" getLabel=""GetLocalizedLabel"">
          <button id=""NewDistributionList"" getLabel=""GetLocalizedLabel"" onAction=""OnNewDistributionList"" getEnabled=""GetEnabledWorkbookOpen"" />
          <button id=""ValidateDistributionList"" getLabel=""GetLocalizedLabel"" onAction=""OnValidateDistributionList"" getEnabled=""GetEnabledWorkbookOpen"" />
          <menu id=""Distribute"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""DistributeAll"" getLabel=""GetLocalizedLabel"" onAction=""OnDistributeAll"" />
            <button id=""DistributeSelectedRows"" getLabel=""GetLocalizedLabel"" onAction=""OnDistributeSelectedRows"" />
          </menu>
          <button id=""InsertFolderPath"" getLabel=""GetLocalizedLabel"" onAction=""OnInsertFolderPath"" getEnabled=""GetEnabledWorkbookOpen"" />
        </group>
        <group id=""ToolsGroup"" getLabel=""GetLocalizedLabel"">
          <menu id=""RemoveFormulas"" getLabel=""GetLocalizedLabel"" getEnabled=""GetEnabledWorkbookOpen"">
            <button id=""RemoveFormulasAll"" getLabel=""GetLocalizedLabel"" onAction=""OnRemoveFormulasAll"" />
            <button id=""RemoveFormulasTalbeviaOnly"" getLabel=""GetLocalizedLabel"" onAction=""OnRemoveFormulasTalbeviaOnly"" />
          </menu>
        </group>
      </tab>
    </tabs>
  </ribbon>
  <contextMenus>
    <contextMenu idMso=""ContextMenuCell"">
      <button id=""DrilldownContextMenu"" getLabel=""GetLocalizedLabel"" onAction=""OnDrilldown"" />
    </contextMenu>
  </contextMenus>
</customUI>";

        public void OnLoad(IRibbonUI ribbon)
        {
            Instance = ribbon;
        }

        public string GetRibbonName(IRibbonControl control) => Resources.ProductName;

        public string GetLocalizedLabel(IRibbonControl control) =>
            Resources.ResourceManager.GetString($"RibbonLabel{control.Id}") ?? control.Id;

        public bool GetEnabledWorkbookOpen(IRibbonControl control) => Common.ExcelApplication.ActiveWorkbook != null;

        public void OnConnectionManager(IRibbonControl control) =>
            Attempt(() => Resolve<IConnectionManager>().Show(ConnectionManagerMode.Default, Common.ExcelApplication.ActiveWorkbook));

        public void OnOptions(IRibbonControl control) => Attempt(() => Resolve<IShowDialog>().ShowModal<View.Options>());

        public void OnClearCache(IRibbonControl control) =>
            Attempt(() => Resolve<IClearCachesForNonOfflineConnections>().ClearCachesForNonOfflineConnections(Common.ExcelApplication.ActiveWorkbook.Name));

        public void OnRefreshSmart(IRibbonControl control) =>
            Attempt(() => Resolve<IUserTriggeredRefreshController>().OnRefreshWanted(CacheClearingBehavior.KeepCache));

        public void OnRefreshFull(IRibbonControl control) =>
            Attempt(() => Resolve<IUserTriggeredRefreshController>().OnRefreshWanted(CacheClearingBehavior.ClearCache));

        public void OnRefreshCancel(IRibbonControl control) =>
            Attempt(() => Resolve<ICancelRefresh>().CancelRefresh(Common.ExcelApplication.ActiveWorkbook.Name));

        public async void OnGLNewWorksheet(IRibbonControl control) => await AttemptAsync(GLWritebackHelper.OnNewWorksheetClickAsync);

        public async void OnGLImport(IRibbonControl control) => await AttemptAsync(GLWritebackHelper.OnImportClick);

        public void OnBudgetNewWorksheet(IRibbonControl control) => Attempt(() => Resolve<IShowDialog>().ShowModal<View.NewBudgetWorksheet>());

        public async void OnBudgetImport(IRibbonControl control) =>
            await AttemptAsync(() => GLBudgetWritebackHelper.ImportTemplateAsync(ActiveWorksheet, null));

        public async void OnBudgetImportSelectedRows(IRibbonControl control) =>
            await AttemptAsync(() => GLBudgetWritebackHelper.ImportTemplateAsync(ActiveWorksheet, Resolve<IGetSelectedRowIndices>().SelectedRowIndices));

        public void OnProjectForecastNewWorksheet(IRibbonControl control) =>
            Attempt(() => Resolve<IShowDialog>().ShowModal<View.NewProjectForecastWorksheet>());

        public async void OnProjectForecastImport(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<ProjectForecastWritebackHelper>().ImportAsync(ActiveWorksheet.UsedRange));

        public async void OnProjectForecastImportSelectedRows(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<ProjectForecastWritebackHelper>().ImportAsync((Range)Common.ExcelApplication.Selection));

        public void OnChartOfAccounts(IRibbonControl control) => Attempt(() => Resolve<IShowDialog>().ShowModal<View.InsertChartOfAccounts>());

        public async void OnDrilldown(IRibbonControl control) => await AttemptAsync(() => Resolve<IDrilldownBusiness>().OnDrilldownClick());

        public async void OnHideZeroRows(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IHideZeroRangesForCurrentSelection>().HideOnlyAsync(RowsOrColumnsOrientation.Rows));

        public async void OnHideZeroRowsAutoHideUnhide(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IHideZeroRangesForCurrentSelection>().MarkAsAutoHideUnhideAsync(RowsOrColumnsOrientation.Rows));

        public async void OnHideZeroColumns(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IHideZeroRangesForCurrentSelection>().HideOnlyAsync(RowsOrColumnsOrientation.Columns));

        public async void OnHideZeroColumnsAutoHideUnhide(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IHideZeroRangesForCurrentSelection>().MarkAsAutoHideUnhideAsync(RowsOrColumnsOrientation.Columns));

        public async void OnReapplyHideZeroRanges(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IAutoHideZeroRanges>().ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow));

        public async void OnUnhideAll(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IUnhideAllRowsAndColumnsOnWorksheet>().UnhideAllOnWorksheetAsync(ActiveWorksheet));

        public async void OnUnhideAllAndForget(IRibbonControl control) => await AttemptAsync(() =>
        {
            var worksheet = ActiveWorksheet;
            // Forgotten first, so that remembered ranges don't hide the rows again.
            Resolve<IAutoHideZeroRanges>().ForgetAutoHideRangesOnWorksheet(worksheet);
            return Resolve<IUnhideAllRowsAndColumnsOnWorksheet>().UnhideAllOnWorksheetAsync(worksheet);
        });

        public async void OnNewDistributionList(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IDistributionTemplateManager>().CreateNewDistributionWorksheetAsync());

        public async void OnValidateDistributionList(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IDistributionTemplateManager>().ValidateCurrentWorksheetAsync());

        public async void OnDistributeAll(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IDistributionTemplateManager>().DistributeAllOnCurrentWorksheetAsync());

        public async void OnDistributeSelectedRows(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<IDistributionTemplateManager>().DistributeSelectedRowsOnCurrentWorksheetAsync());

        public void OnInsertFolderPath(IRibbonControl control) => Attempt(() => Resolve<IInsertFolderPathIntoActiveCellService>().Insert());

        public async void OnRemoveFormulasAll(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<ICopyWorkbook>().CopyToNewWorkbookAsync(Common.ExcelApplication.ActiveWorkbook, CopyWorkbookFormulasMode.RemoveAllFormulas));

        public async void OnRemoveFormulasTalbeviaOnly(IRibbonControl control) =>
            await AttemptAsync(() => Resolve<ICopyWorkbook>().CopyToNewWorkbookAsync(Common.ExcelApplication.ActiveWorkbook, CopyWorkbookFormulasMode.RemoveTalbeviaFormulas));

        private static Worksheet ActiveWorksheet => (Worksheet)Common.ExcelApplication.ActiveSheet;

        /// <summary>
        /// Errors are shown through the handler, never rethrown into Excel.
        /// </summary>
        private static void Attempt(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Resolve<IMessageBoxErrorHandler>().HandleIfNeeded(e);
            }
        }

        private static async Task AttemptAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception e)
            {
                Resolve<IMessageBoxErrorHandler>().HandleIfNeeded(e);
            }
        }

        private static TService Resolve<TService>() => Common.Container.Resolve<TService>();
    }
}
