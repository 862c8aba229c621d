using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Autofac;
using ExcelDna.IntelliSense;
using Polly;
using Polly.Retry;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Connection.AcumaticaVersion;
using Talbevia.Reports.Connection.Sso;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.NamedPipe;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.IntelliSense;
using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
using Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.GeneralLedger;
using Talbevia.Reports.Functions.RangeExpansion;
using Talbevia.Reports.Functions.Tracking;
using Talbevia.Reports.GeneralLedger;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Inquiry.Caching;
using Talbevia.Reports.Mvvm.Managers;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.OData;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;
using Talbevia.Reports.ExcelInterop.OutlookInterop;
using Talbevia.Reports.Ranges;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Service;
using Talbevia.Reports.SoapApi;
using Talbevia.Reports.Startup;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Core.Util.Hashing;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Util.StringSimilarity;
using Talbevia.Reports.ViewModel;
using Talbevia.Reports.WinApi;
using Talbevia.Reports.Writeback;
using Talbevia.Reports.Writeback.GLBudgetWriteback;
using Talbevia.Reports.Writeback.GLWriteback;
using Talbevia.Reports.Writeback.ProjectForecastWriteback;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.Database;
using Talbevia.Reports.Functions.Audit;
using ITryCoerceToBoolean = Talbevia.Reports.Functions.Common.ITryCoerceToBoolean;
using ITryCoerceToDateTime = Talbevia.Reports.Functions.Common.ITryCoerceToDateTime;
using TryCoerceToBooleanService = Talbevia.Reports.Functions.Common.TryCoerceToBooleanService;
using TryCoerceToDateTimeService = Talbevia.Reports.Functions.Common.TryCoerceToDateTimeService;
using IIsUriAccessibleByHeadRequest = Talbevia.Reports.RestApi.IIsUriAccessibleByHeadRequest;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Refresh;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.ViewModel;
using Talbevia.Reports.Core.EnvironmentVariables;
using Talbevia.Reports.Filesystem;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.VbaCallbacks;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.Core.RuntimeEnvironment;
using Talbevia.Reports.Core.Logging;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.Analytics.Upselling;
using Talbevia.Reports.Core.Analytics;

namespace Talbevia.Reports
{
    /// <summary>
    /// Composition root for the add-in. Every service is registered here, and the Autofac container
    /// is built once by BuildContainer.
    /// </summary>
    public class CompositionRoot
    {
        /// <summary>
        /// Builds the container from the registration groups below. onBeforeBuild may be null, and
        /// it is passed on as it stands to RegisterAll. Autofac lets the last registration for a
        /// service win by default, so onBeforeBuild runs after every group and can replace any
        /// earlier registration, for example with a test double.
        /// </summary>
        public IContainer BuildContainer(Action<ContainerBuilder> onBeforeBuild = null)
        {
            // Groups run in this order. When two groups register the same service, the later
            // group's registration is the one resolved by default. Moving a group therefore
            // changes which implementation wins.
            Action<ContainerBuilder>[] actions =
            {
                RegisterCommonTalbeviaFunctionServices,
                RegisterConcurrencyServices,
                RegisterExcelInteropServices,
                RegisterFilesystemServices,
                RegisterGenericCachingServices,
                RegisterInquiryServices,
                RegisterIntelliSenseServices,
                RegisterKitchenSink,
                RegisterProgressReporting,
                RegisterRangeExpansionFunctions,
                RegisterGeneralLedgerFunctions,
                RegisterRestServices,
                RegisterSSOServices,
                RegisterStorageServices,
                RegisterTemplateServices,
                RegisterViewModels,
                RegisterWebRequestRetryPolicy,
                RegisterWinApiServices,
                RegisterWorkbookRefreshListeners,
                RegisterOutlookServices,
                RegisterDistributionServices,
                RegisterVersionInformationServices,
                RegisterErrorHandlingServices,
                RegisterSsoServices,
                RegisterWorkbookMultiConnectionServices,
                RegisterHideZeroRangesServices,
                RegisterStartupServices,
                RegisterSharedPartServices,
                onBeforeBuild,
            };

            // The container is built once and can't be changed afterwards. Later overrides must go
            // through onBeforeBuild, not the built container.
            return new ContainerBuilder().RegisterAll(actions).Build();
        }

        /// <summary>
        /// Sign-in services for the authorization code flow. Most of them live per connection, so
        /// each connection keeps its own principal and authorization state.
        /// </summary>
        private void RegisterSsoServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<SsoSettings, ISsoSettings>();
            builder.RegisterPerConnectionScope<GetAuthorizationCodeRetrievalUriService, IGetAuthorizationCodeRetrievalUri>();
            // One registration exposes two interfaces. Within one connection scope, callers of
            // IAuthorizationCodeFlowPrincipalManager and IRefreshOAuthPrincipal share the same
            // registration.
            builder.RegisterPerConnectionScope<AuthorizationCodeFlowPrincipalManager, IAuthorizationCodeFlowPrincipalManager, IRefreshOAuthPrincipal>();
            // The same implementation type is registered again in
            // RegisterVersionInformationServices under IIsCustomizationInstalled. These are
            // separate registrations, so the two interfaces don't share one registration.
            builder.RegisterPerConnectionScope<IsCustomizationInstalledService, ICanUseSso>();
        }

        private void RegisterErrorHandlingServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<MessageBoxErrorHandler, IMessageBoxErrorHandler>();
            builder.RegisterSingleton<ConvertFunctionExceptionToResultService, IConvertFunctionExceptionToResult>();
        }

        /// <summary>
        /// Services for e-mail report distribution. The template and the two processing scopes are
        /// per dependency, so every consumer gets a fresh instance and no state is carried across
        /// separate distribution runs.
        /// </summary>
        private void RegisterDistributionServices(ContainerBuilder builder)
        {
            builder.RegisterPerDependency<DistributionTemplate, IDistributionTemplate>();
            builder.RegisterSingleton<SetBlueprintInstanceWorksheetNameService, ISetBlueprintInstanceWorksheetName>();
            builder.RegisterSingleton<InstantiateBlueprintService, IInstantiateBlueprint>();
            builder.RegisterSingleton<GetBlueprintSubstitutionValuesService, IGetBlueprintSubstitutionValues>();
            builder.RegisterSingleton<BlueprintWorksheetSyntaxParser, ITryParseAsBlueprint>();
            builder.RegisterSingleton<ParseWorksheetSelectionService, IParseWorksheetSelection>();
            builder.RegisterSingleton<DistributionReportParameterizer, IDistributionReportParameterizer>();
            builder.RegisterSingleton<DistributionTemplateManager, IDistributionTemplateManager>();
            builder.RegisterSingleton<DistributionTemplateLineProcessor, IDistributionTemplateLineProcessor>();

            builder.RegisterPerDependency<DistributionEmailProcessingScope, IDistributionEmailProcessingScope>();
            builder.RegisterPerDependency<TemporaryHtmlPublishScope, ITemporaryHtmlPublishScope>();
        }

        private void RegisterOutlookServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<GetOutlookApplicationService, IGetOutlookApplication>();
        }

        /// <summary>
        /// Coercion and validation of parameter values that Excel passes to worksheet functions.
        /// None of these registrations is tied to a connection, so each is held once for the whole
        /// container.
        /// </summary>
        private void RegisterCommonTalbeviaFunctionServices(ContainerBuilder builder)
        {
            // Autofac fills constructor parameters from the container, so these singletons may
            // only depend on services that also live at least as long as the container.
            builder.RegisterType<CoerceExcelParameterValueToBooleanService>().As<ICoerceExcelParameterValueToBoolean>().SingleInstance();
            builder.RegisterType<CoerceToDateTimeOrPeriodService>().As<ICoerceExcelParameterValueToDateTimeOrString>().SingleInstance();
            builder.RegisterType<CoerceExcelParameterValueToNullableStructService>().As<ICoerceExcelParameterValueToNullableStruct>().SingleInstance();

            builder.RegisterSingleton<CoerceExcelParameterValueToEnumService, ICoerceExcelParameterValueToEnum>();

            builder.RegisterType<IsArgumentMissingService>().As<IIsArgumentMissing>().SingleInstance();
            builder.RegisterType<EnsureArgumentSpecifiedService>().As<IEnsureArgumentSpecified>().SingleInstance();
            builder.RegisterType<EnsureArgumentIntegerService>().As<IEnsureArgumentInteger>().SingleInstance();
            builder.RegisterType<NormalizeDnaParamsService>().As<INormalizeDnaParams>().SingleInstance();
        }

        /// <summary>
        /// Threading services. Awaiters and switchers are single instances shared by every caller.
        /// Scopes, lockers and flags are per dependency, so every consumer owns its own lock or
        /// flag.
        /// </summary>
        private void RegisterConcurrencyServices(ContainerBuilder builder)
        {
            // Registered per connection scope, so this request scope is shared only by services
            // resolved inside the same connection.
            builder.RegisterPerConnectionScope<ConcurrentAcumaticaRequestScope, IConcurrentAcumaticaRequestScope>();

            builder.RegisterPerDependency<DisableBackgroundOperationsScope, IDisableBackgroundOperationsScope>();
            // One registration serves both the side that asks for background processing to be
            // disabled and the side that checks whether it is enabled.
            builder.RegisterSingleton<IsBackgroundProcessingEnabledContext, INotifyBackgroundProcessingDisablingWanted, IIsBackgroundProcessingEnabled>();

            builder.RegisterSingleton<DoEventsService, IDoEvents>();

            builder.RegisterSingleton<ImmediateAwaiter, IImmediateAwaiter>();
            builder.RegisterSingleton<DummySafeMainThreadContextScope, IDummySafeMainThreadContextScope>();

            builder.RegisterSingleton<IsVbaExecutionContext, IIsVbaExecutionContext>();
            // Setter and reader of the safe main thread flag come from one registration, so a
            // value set through one interface is read through the other.
            builder.RegisterSingleton<SafeMainThreadContextHolder, ISetIsSafeMainThreadContext, IIsSafeMainThreadContext>();

            builder.RegisterPerDependency<SafeMainThreadContextScope, ISafeMainThreadContextScope>();
            builder.RegisterPerDependency<VbaExecutionScope, IVbaExecutionScope>();

            builder.RegisterSingleton<QueueToMainThreadAwaiter, IQueueToMainThreadAwaiter>();
            builder.RegisterSingleton<SwitchToMainThreadService, ISwitchToMainThread>();

            builder.RegisterSingleton<QueueToMacroContextAwaiter, IQueueToMacroContextAwaiter>();
            builder.RegisterSingleton<SwitchToMacroContextService, ISwitchToMacroContext>();

            builder.RegisterSingleton<BackgroundThreadAwaiter, IBackgroundThreadAwaiter>();
            builder.RegisterSingleton<SwitchToBackgroundThreadService, ISwitchToBackgroundThread>();

            builder.RegisterType<GetIsCurrentThreadMain>().As<IGetIsCurrentThreadMain>().SingleInstance();
            builder.RegisterType<GetCurrentThreadIdService>().As<IGetCurrentThreadId>().SingleInstance();
            builder.RegisterType<GetMainThreadIdService>().As<IGetMainThreadId>().SingleInstance();
            builder.RegisterType<MainThreadAssert>().As<IMainThreadAssert>().SingleInstance();
            // Per dependency: every consumer gets its own semaphore. Two services that must
            // exclude each other can't do so through this registration alone.
            builder.RegisterType<AsyncSemaphoreLocker>().As<IAsyncSemaphoreLocker>().InstancePerDependency();
            builder.RegisterType<AsyncConditionalLocker>().As<IAsyncConditionalLocker>().InstancePerDependency();
            builder.RegisterType<ConditionalLocker>().As<IConditionalLocker>().InstancePerDependency();

            builder.RegisterType<AsyncExecutor>().As<IAsyncExecutor>().SingleInstance();

            builder.RegisterType<DefaultSchedulerWrapper>().As<IDefaultScheduler>().SingleInstance();
            builder.RegisterSingleton<UnsafeMainThreadDispatcherScheduler, IUnsafeMainThreadDispatcherScheduler>();
            builder.RegisterSingleton<MainThreadDispatcherScheduler, IMainThreadDispatcherScheduler>();
            builder.RegisterType<ImmediateSchedulerWrapper>().As<IImmediateScheduler>().SingleInstance();

            // Per dependency, so every consumer holds an independent flag.
            builder.RegisterType<AtomicBool>().As<IAtomicBool>().InstancePerDependency();

            builder.RegisterSingleton<DangerousRunOnMainThreadService, IDangerousRunOnMainThread>();
            builder.RegisterSingleton<DangerousRunInMacroContextService, IDangerousRunInMacroContext>();
            builder.RegisterSingleton<RunInMacroContextService, IRunInMacroContext>();
            builder.RegisterSingleton<RunOnMainThreadService, IRunOnMainThread>();

            // Per dependency, so each background operation keeps its own state.
            builder.RegisterType<BackgroundExceptionSwallowingAsyncOperation>().As<IBackgroundExceptionSwallowingAsyncOperation>().InstancePerDependency();
        }

        private void RegisterHideZeroRangesServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<AutoHideZeroRangesService, IAutoHideZeroRanges>();
            builder.RegisterSingleton<HideZeroRangesService, IHideZeroRanges>();
            builder.RegisterSingleton<HideZeroRangesForCurrentSelection, IHideZeroRangesForCurrentSelection>();
        }

        /// <summary>
        /// The services of Core, ExcelInterop and Distribution that the services registered above
        /// depend on and no other group registers: the workbook's connections and options, the
        /// licence, scopes, progress, shutdown and the filesystem.
        /// </summary>
        private void RegisterSharedPartServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<WorkbookConnectionsManager, IWorkbookConnectionsManager>();
            builder.RegisterSingleton<WorkbookOptionsManager, IWorkbookOptionsManager>();
            builder.RegisterSingleton<ShutdownIndicator, IShutdownCancellationManager, IShutdownIndicator>();
            builder.RegisterSingleton<ErrorTelemetryService, IErrorTelemetry>();
            builder.RegisterPerConnectionScope<TelemetryService, ITelemetry>();
            builder.RegisterPerDependency<AnalyticsMultipleItemProcessingScope, IAnalyticsMultipleItemProcessingScope>();
            builder.RegisterPerDependency<AnalyticsOperationTrackingScope, IAnalyticsOperationTrackingScope>();
            builder.RegisterSingleton<DebugLogger, IDebugLogger>();
            builder.RegisterSingleton<SystemInformationService, ISystemInformation>();
            builder.RegisterSingleton<ScheduledDistributionSettings, IScheduledDistributionSettings>();
            builder.RegisterSingleton<GetTalbeviaAppDataPath, IGetTalbeviaAppDataPath>();
            builder.RegisterSingleton<DeleteFileService, IDeleteFile>();
            builder.RegisterSingleton<DoesFileExistService, IDoesFileExist>();
            builder.RegisterSingleton<IsOneDrivePathService, IIsOneDrivePath>();
            builder.RegisterSingleton<ValidateFileExistsService, IValidateFileExists>();
            builder.RegisterSingleton<ReadBytesFromZippedFileService, IReadBytesFromZippedFile>();
            builder.RegisterSingleton<OpenUriService, IOpenUri>();
            builder.RegisterSingleton<DelayService, IDelay>();
            builder.RegisterSingleton<ResetConnectionScopeService, IResetConnectionScope>();
            builder.RegisterSingleton<DoesContainFunctionService, IDoesContainFunctionService>();
            builder.RegisterSingleton<FormulaHelper, IFormulaHelper>();
            builder.RegisterSingleton<ActivateService, IActivate>();
            builder.RegisterSingleton<AddWorksheetService, IAddWorksheet>();
            builder.RegisterSingleton<CloseWorkbookService, ICloseWorkbook>();
            builder.RegisterSingleton<EnsureCalculationFinishedService, IEnsureCalculationFinished>();
            builder.RegisterSingleton<FindWorkbookService, IFindWorkbook>();
            builder.RegisterSingleton<GetReferenceComponentsService, IGetReferenceComponents>();
            builder.RegisterSingleton<IsWorkbookOpenService, IIsWorkbookOpen>();
            builder.RegisterPerDependency<TemporarilyUnselectSelectedSheetsScope, ITemporarilyUnselectSelectedSheetsScope>();
            builder.RegisterGeneric(typeof(ExcelScopeFactory<>)).As(typeof(IExcelScopeFactory<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(ExcelScopeFactory<,>)).As(typeof(IExcelScopeFactory<,>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(ExcelScopeFactory<,,>)).As(typeof(IExcelScopeFactory<,,>)).InstancePerDependency();
            builder.RegisterSingleton<Talbevia.Reports.ExcelInterop.WorkbookCopying.HandleProcessCorruptedState, IHandleProcessCorruptedState>();
            builder.RegisterSingleton<CopySpillingRangeService, ICopySpillingRangeService>();
            builder.RegisterSingleton<DoesRangeOnlyContainBlankValues, IDoesRangeOnlyContainBlankValues>();
            builder.RegisterSingleton<GetSpillInfoService, IGetSpillInfo>();
            builder.RegisterSingleton<IterateRangeValuesService, IIterateRangeValues>();
            builder.RegisterSingleton<AutoHideZeroRangesProcessor, IAutoHideZeroRangesProcessor>();
            builder.RegisterSingleton<ProcessBlanksService, IProcessBlanks>();
            builder.RegisterSingleton<UnhideAllRowsOrColumnsService, IUnhideAllRowsOrColumns>();
            builder.RegisterSingleton<PrimaryProgressService, IPrimaryProgressEventSource, IPrimaryProgressObservable>();
            builder.RegisterSingleton<AwaitableRelayCommandFactory, IAwaitableRelayCommandFactory>();
            builder.RegisterPerDependency<AttachmentsCleanupScope, IAttachmentsCleanupScope>();
            builder.RegisterSingleton<ExportWorkbookAndItsAttachmentsToPdf, IExportWorkbookAndItsAttachmentsToPdf>();
            builder.RegisterSingleton<LicenseStatusProvider, ILicenseStatusProvider>();
            builder.RegisterSingleton<LicenseToStatusConverter, ILicenseToStatusConverter>();
            builder.RegisterSingleton<ReadLicenseFromFileService, IReadLicenseFromFile>();
            builder.RegisterPerConnectionScope<HasLicensingSwitchService, IHasLicensingSwitch>();
            builder.RegisterPerConnectionScope<GetAdvancedFeaturesAvailableService, IGetAdvancedFeaturesAvailable>();
            builder.RegisterSingleton<EnsureAdvancedFeaturesAvailableForWorkbookConnectionsService, IEnsureAdvancedFeaturesAvailableForWorkbookConnections>();
            builder.RegisterSingleton<PotentialLicenseUpsellingService, IPotentialLicenseUpselling>();
            builder.RegisterSingleton<TrackUpsellingOpportunityService, ITrackUpsellingOpportunity>();
            builder.RegisterSingleton<AnalyticsCustomEventTrackingServiceCore, IAnalyticsCustomEventTrackingServiceCore>();
            builder.RegisterSingleton<AnalyticsTrackErrorWrapper, IAnalyticsTrackErrorWrapper>();
            builder.RegisterSingleton<AnalyticsTrackEventWrapper, IAnalyticsTrackEventWrapper>();
            builder.RegisterSingleton<TalbeviaEnvironmentVariableManager, ITalbeviaEnvironmentVariableManager>();
            builder.RegisterSingleton<GetEnvironmentVariables, IGetEnvironmentVariables>();
            builder.RegisterSingleton<GetLastFileWriteTimeService, IGetLastFileWriteTime>();
            builder.RegisterPerDependency<ReleaseComObjectScope, IReleaseComObjectScope>();
            builder.RegisterSingleton<DistributionAttachmentsManager, IDistributionAttachmentsManager>();
            builder.RegisterSingleton<GetUniqueWorksheetNameService, IGetUniqueWorksheetName>();
            builder.RegisterSingleton<SanitizeWorksheetNameService, ISanitizeWorksheetName>();
            builder.RegisterSingleton<RefreshRtdAndGiveFunctionsChanceToReturnValueService, IRefreshRtdAndGiveFunctionsChanceToReturnValueService>();
            builder.RegisterPerDependency<DoesRangeOnlyContainValuesSatisfyingPredicate, IDoesRangeOnlyContainValuesSatisfyingPredicate>();
            builder.RegisterSingleton<GetFormulasConstantsAndBlanks, IGetFormulasConstantsAndBlanks>();
            builder.RegisterSingleton<MessageDialogService, IMessageDialogService>();
            builder.RegisterSingleton<PreventProductionExceptionService, IPreventProductionException>();
        }

        private void RegisterStartupServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<IsRefreshRequiredAfterPresettingConnectionsService, IIsRefreshRequiredAfterPresettingConnections>();
            builder.RegisterSingleton<AreConnectionsPresetService, IAreConnectionsPreset>();
        }

        /// <summary>
        /// Excel interop services. Objects that hold workbook state for one operation, such as the
        /// unprotect, alert, calculation and selection scopes, are per dependency and restored by
        /// the consumer that created them.
        /// </summary>
        private void RegisterExcelInteropServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<GetFormulasAndConstants, IGetFormulasAndConstants>();
            builder.RegisterSingleton<SliceByRowOrColumn, ISliceByRowOrColumn>();
            builder.RegisterSingleton<GetSpecialCellsService, IGetSpecialCells>();

            builder.RegisterSingleton<ChangePivotTableSourceRangeService, IChangePivotTableSourceRange>();
            builder.RegisterSingleton<RefreshAllPivotTablesService, IRefreshAllPivotTables>();
            builder.RegisterSingleton<CopyWorkbookService, ICopyWorkbook>();
            builder.RegisterSingleton<ReapplyAllFiltersService, IReapplyAllFilters>();
            builder.RegisterPerDependency<UnprotectWorksheetScope, IUnprotectWorksheetScope>();
            builder.RegisterPerDependency<DisableAndRestoreAutoFilterScope, IDisableAndRestoreAutoFilterScope>();
            builder.RegisterSingleton<OpenWorkbookService, IOpenWorkbook>();
            builder.RegisterSingleton<GetApplicationRangeRawService, IGetApplicationRangeRaw>();
            builder.RegisterSingleton<GetApplicationRangeService, IGetApplicationRange>();
            builder.RegisterSingleton<ActiveWindowWrapperFactory, IActiveWindowWrapperFactory>();
            builder.RegisterSingleton<SafeSetWorksheetNameService, ISafeSetWorksheetName>();
            builder.RegisterPerDependency<NoExcelAlertsScope, INoExcelAlertsScope>();
            builder.RegisterPerDependency<RestoreActiveWorksheetScope, IRestoreActiveWorksheetScope>();
            builder.RegisterPerDependency<DeleteCreatedWorksheetsScope, IDeleteCreatedWorksheetsScope>();
            builder.RegisterSingleton<DuplicateWorksheetService, IDuplicateWorksheet>();
            builder.RegisterSingleton<FindWorksheetService, IFindWorksheet>();
            builder.RegisterSingleton<FindNamedRangeService, IFindNamedRange>();
            builder.RegisterSingleton<SafeExcelCalculatedObservable, ISafeExcelCalculatedObservable>();
            builder.RegisterSingleton<GetSelectedRowIndicesService, IGetSelectedRowIndices>();
            builder.RegisterSingleton<GetActiveSheetService, IGetActiveSheet>();
            builder.RegisterSingleton<GetXllPathService, IGetXllPathService>();
            builder.RegisterSingleton<GetActiveWindowHandleService, IGetActiveWindowHandle, ISetActiveWindowHandle>();
            // No lifetime is given here, so Autofac uses its default of one new instance per
            // dependency. The same applies to the next line.
            builder.RegisterType<InvalidateRibbonService>().As<IInvalidateRibbon>();
            builder.RegisterType<GetExcelApplication>().As<IGetExcelApplication>().SingleInstance();

            // One registration backs the started and finished event sources and the active count
            // observable.
            builder.RegisterSingleton<ActiveFunctionsCountObservable, IFunctionStartedEventSource, IFunctionFinishedEventSource, IActiveFunctionsCountObservable>();
            builder.RegisterSingleton<IsSaveInProgressObservable, IIsSaveInProgressObservable>();
            builder.RegisterType<IndicateLongExcelOperationScope>().As<IIndicateLongExcelOperationScope>().InstancePerDependency();

            builder.RegisterType<ManualExcelCalculationScope>().As<IManualExcelCalculationScope>().InstancePerDependency();
            builder.RegisterType<SynchronousFunctionCalculationScope>().As<ISynchronousFunctionCalculationScope>().InstancePerDependency();
            builder.RegisterType<RestoreExcelSelectionScope>().As<IRestoreExcelSelectionScope>().InstancePerDependency();

            builder.RegisterSingleton<AddNamedReferenceToRangeService, IAddNamedReferenceToRange>();
            builder.RegisterSingleton<AddWorksheetToActiveWorkbookService, IAddWorksheetToActiveWorkbook>();
            builder.RegisterSingleton<AreDynamicArraysSupportedService, IAreDynamicArraysSupported>();
            builder.RegisterSingleton<CancelRefreshService, ICancelRefresh>();
            builder.RegisterSingleton<DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank, IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank>();
            builder.RegisterSingleton<ExcelCalculatedObservable, IExcelCalculatedObservable>();
            builder.RegisterSingleton<ExcelRecalculateAllService, IExcelRecalculateAll>();
            builder.RegisterSingleton<FindNameService, IFindName>();
            builder.RegisterSingleton<GetAllWorkbookNamesService, IGetAllWorkbookNames>();
            builder.RegisterSingleton<GetFileAndWorksheetPartService, IGetFileAndWorksheetPart>();
            builder.RegisterSingleton<FixPivotTableSourceRangeReferencesInCopiedWorksheetService, IFixPivotTableSourceRangeReferencesInCopiedWorksheet>();
            builder.RegisterSingleton<GetActiveWorkbookNameService, IGetActiveWorkbookName, ISetActiveWorkbookName>();
            builder.RegisterSingleton<GetActiveWorkbookService, IGetActiveWorkbook>();
            builder.RegisterSingleton<GetExcelActiveCellService, IGetExcelActiveCell>();
            builder.RegisterSingleton<GetExcelCalculationState, IGetExcelCalculationState>();
            builder.RegisterSingleton<ExcelCalculationStateObservable, IExcelCalculationStateObservable>();
            builder.RegisterSingleton<GetExcelSelectionService, IGetExcelSelection>();
            builder.RegisterSingleton<GetIntersectionWithWorksheetUsedRangeService, IGetIntersectionWithWorksheetUsedRange>();
            builder.RegisterSingleton<IsCalculationInProgressObservable, IIsCalculationInProgressObservable>();
            builder.RegisterSingleton<GetRangeAddressService, IGetRangeAddress>();
            builder.RegisterSingleton<GetRangeDigestService, IGetRangeDigest>();

            builder.RegisterSingleton<GetRangeIntersection, IGetRangeIntersection>();
            builder.RegisterSingleton<GetRangeUnion, IGetRangeUnion>();

            builder.RegisterSingleton<GetUnqualifiedExcelNameService, IGetUnqualifiedExcelName>();
            builder.RegisterSingleton<InsertFolderPathIntoActiveCellService, IInsertFolderPathIntoActiveCellService>();
            builder.RegisterSingleton<InvalidateRibbonWhenCalculationStartsOrFinishes, IInvalidateRibbonWhenCalculationStartsOrFinishes>();
            builder.RegisterSingleton<IsActiveCellInsideTableService, IIsActiveCellInsideTable>();
            builder.RegisterSingleton<NotifyAboutNewHideZeroRangesBehaviour, INotifyAboutNewHideZeroRangesBehaviour>();

            builder.RegisterSingleton<RefreshActiveWorkbookService, IRefreshActiveWorkbookService>();
            builder.RegisterSingleton<RefreshPivotTablesAndExternalRangesService, IRefreshPivotTablesAndExternalRanges>();
            builder.RegisterSingleton<ResetWorkbookScopeService, IResetWorkbookScope>();
            builder.RegisterSingleton<RtdThrottleInterval, IRtdThrottleInterval>();
            builder.RegisterSingleton<SpecializeComException, ISpecializeComException>();
            builder.RegisterSingleton<UnhideAllRowsAndColumnsOnWorksheetService, IUnhideAllRowsAndColumnsOnWorksheet>();
            builder.RegisterSingleton<UserTriggeredRefreshController, IUserTriggeredRefreshController>();

            builder.RegisterSingleton<ArrayResizer, IArrayResizer>();
        }

        /// <summary>
        /// File system helpers. The temporary directory scope is per dependency, so each caller
        /// owns its own directory.
        /// </summary>
        private void RegisterFilesystemServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<SanitizeFilenameService, ISanitizeFilename>();
            builder.RegisterSingleton<SelectFolderPathService, ISelectFolderPath>();
            builder.RegisterSingleton<IsWebDavOrSharePointPathService, IIsWebDavOrSharePointPath>();
            builder.RegisterPerDependency<TemporaryDirectoryScope, ITemporaryDirectoryScope>();
        }

        /// <summary>
        /// Generic caches. The open generic registration closes over any T on request and yields a
        /// new cache per dependency.
        /// </summary>
        private void RegisterGenericCachingServices(ContainerBuilder builder)
        {
            // Each consumer of IOnlineConnectionExpirableValueCache<T> gets its own cache
            // instance. A cache is only shared among consumers when the instance is passed on
            // explicitly.
            builder.RegisterGeneric(typeof(OnlineConnectionExpirableValueCache<>)).As(typeof(IOnlineConnectionExpirableValueCache<>)).InstancePerDependency();
            builder.RegisterPerConnectionScope<CacheDatabaseUpdater, ICacheDatabaseUpdater>();
        }

        /// <summary>
        /// Version checks against the ERP server. They are per connection scope because connections
        /// can point at servers running different versions.
        /// </summary>
        private void RegisterVersionInformationServices(ContainerBuilder builder)
        {
            builder.RegisterPerConnectionScope<GetLatestAvailableCustomizationVersionService, IGetLatestAvailableCustomizationVersion>();
            builder.RegisterPerConnectionScope<IsCustomizationUpdateRequiredService, IIsCustomizationUpdateRequired>();
            builder.RegisterPerConnectionScope<Is2018R2OrNewer, IIs2018R2OrNewer>();
            builder.RegisterPerConnectionScope<Is2019R1OrNewer, IIs2019R1OrNewer>();
            builder.RegisterPerConnectionScope<Is2019R2OrNewer, IIs2019R2OrNewer>();
            builder.RegisterPerConnectionScope<Is2020R2OrNewer, IIs2020R2OrNewer>();
            builder.RegisterPerConnectionScope<Is2021R1OrNewer, IIs2021R1OrNewer>();
            builder.RegisterPerConnectionScope<GetAcumaticaVersion, IGetAcumaticaVersion>();
            builder.RegisterPerConnectionScope<IsODataV4SupportedService, IIsODataV4Supported>();
            builder.RegisterPerConnectionScope<EnsureODataV4SupportedService, IEnsureODataV4Supported>();
            builder.RegisterPerConnectionScope<GetCustomizationProjectVersionService, IGetCustomizationProjectVersion>();
            builder.RegisterPerConnectionScope<IsCustomizationInstalledService, IIsCustomizationInstalled>();
        }

        /// <summary>
        /// Generic inquiry services. Types marked InstancePerLifetimeScope get one instance per
        /// lifetime scope. Resolved from the root container, they act as single instances for the
        /// life of the container.
        /// </summary>
        private void RegisterInquiryServices(ContainerBuilder builder)
        {
            // Single instance. Any per-flow state in it is held in its own async-local storage,
            // not in the registration.
            builder.RegisterSingleton<HasUserDefinedFilterAsyncLocalContext, IHasUserDefinedInquiryFilterAsyncLocalContext>();

            builder.RegisterPerConnectionScope<GetInquiryCacheService, IGetInquiryCache>();
            // Per dependency: every resolve gives a fresh InquiryCache. GetInquiryCacheService is
            // registered per connection scope above.
            builder.RegisterPerDependency<InquiryCache, IInquiryCache>();
            builder.RegisterSingleton<CoerceInquiryCacheKeys, ICoerceInquiryCacheKeys>();

            // Registered as itself only, so consumers must depend on GIHelper directly and not on
            // an interface.
            builder.RegisterType<GIHelper>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<CustomInquiryTypeGenerator>().As<IGenerateCustomInquiryType>().InstancePerLifetimeScope();
            builder.RegisterType<GetODataV3Metadata>().As<IGetODataV3Metadata>().InstancePerLifetimeScope();
            builder.RegisterType<GetODataV4Metadata>().As<IGetODataV4Metadata>().InstancePerLifetimeScope();
            builder.RegisterType<ODataMetadataParser>().As<IGetEdmModel>().InstancePerLifetimeScope();
            builder.RegisterType<EdmEntityGetter>().As<IGetEdmModelEntity>().InstancePerLifetimeScope();
            builder.RegisterType<GIPropsOperator>().As<IEntityPropsOperations>().InstancePerLifetimeScope();
            builder.RegisterType<GetGISmartRefreshCandidatesService>().As<IGetGISmartRefreshCandidates>().InstancePerLifetimeScope();
            builder.RegisterType<GetInquiryOptionService>().As<IGetInquiryOption>().InstancePerLifetimeScope();
            builder.RegisterType<OData2CompliantDateLiteralService>().As<IEnsureOData2CompliantDateLiterals>().InstancePerLifetimeScope();
            builder.RegisterType<GIFilterFunctionComputer>().As<IGIFilterFunctionComputer>().InstancePerLifetimeScope();
            builder.RegisterType<GIFilterFunctionSideEffects>().As<IGIFilterFunctionSideEffects>().InstancePerLifetimeScope();
            builder.RegisterType<GIFilterFunctionArgumentsPreprocessor>().As<IGIFilterFunctionArgumentsPreprocessor>().InstancePerLifetimeScope();
            builder.RegisterPerConnectionScope<DoesInquiryExistService, IDoesInquiryExist>();
            builder.RegisterType<ODataGlobToStringPredicateParser>().As<IODataGlobToStringPredicateParser>().InstancePerLifetimeScope();
            builder.RegisterPerConnectionScope<GetInquiryTableNameService, IGetInquiryTableName>();
        }

        /// <summary>
        /// Formula IntelliSense services. Argument value providers that depend on connection data
        /// are per lifetime scope, while the pure context and matching services are single
        /// instances.
        /// </summary>
        private void RegisterIntelliSenseServices(ContainerBuilder builder)
        {
            // These two are existing static instances handed to Autofac as they are. Every resolve
            // returns that same object instead of constructing a new one.
            builder.RegisterInstance(IntelliSenseEvents.Instance).As<IIntelliSenseEvents>().SingleInstance();
            builder.RegisterInstance(GetExcelListSeparatorService.Instance).As<IGetExcelListSeparator>().SingleInstance();
            builder.RegisterSingleton<GetArgumentValueFromFormulaService, IGetArgumentValueFromFormula>();
            builder.RegisterType<FormulaContext>().As<IFormulaContext>().SingleInstance();
            builder.RegisterType<CosineSimilarity>().As<IGetStringSimilarity>().SingleInstance();
            builder.RegisterType<ArgumentIntelliSenseProvider>().As<IArgumentIntelliSenseProvider>().SingleInstance();
            builder.RegisterType<GetPotentialArgumentValuesFactory>().As<IGetPotentialArgumentValuesFactory>().SingleInstance();
            builder.RegisterType<ArgumentAdditionalDescriptionProvider>().As<IArgumentAdditionalDescriptionProvider>().SingleInstance();
            // The listener is exposed only as IConnectionContext. It can't be resolved by its own
            // type.
            builder.RegisterType<SetConnectionContextListener>().As<IConnectionContext>().SingleInstance();
            builder.RegisterType<FunctionContext>().As<IFunctionContext>().SingleInstance();
            builder.RegisterType<ArgumentContext>().As<IArgumentContext>().SingleInstance();
            builder.RegisterType<GetPotentialArgumentValuesAsynchronously>().As<IGetPotentialArgumentValuesAsynchronously>().InstancePerDependency();
            builder.RegisterGeneric(typeof(GetPotentialArgumentValuesFromGenericCache<>)).As(typeof(IGetPotentialArgumentValuesFromGenericCache<>)).InstancePerDependency();
            builder.RegisterType<InquiryContext>().As<IInquiryContext>().SingleInstance();
            builder.RegisterType<GetZeroPotentialArgumentValues>().As<IGetZeroPotentialArgumentValues>().SingleInstance();
            builder.RegisterType<GetPotentialConnections>().As<IGetPotentialConnections>().SingleInstance();
            builder.RegisterType<GetPotentialGenericInquiries>().As<IGetPotentialGenericInquiries>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialBranches>().As<IGetPotentialBranches>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialLedgers>().As<IGetPotentialLedgers>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialAccounts>().As<IGetPotentialAccounts>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialSubaccounts>().As<IGetPotentialSubaccounts>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialAccountClasses>().As<IGetPotentialAccountClasses>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialFinancialPeriods>().As<IGetPotentialFinancialPeriods>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialInquiryFilterColumns>().As<IGetPotentialInquiryFilterColumns>().InstancePerLifetimeScope();
            builder.RegisterType<GetPotentialPostStatuses>().As<IGetPotentialPostStatuses>().SingleInstance();
            builder.RegisterSingleton<GetPotentialSortOrders, IGetPotentialSortOrders>();
            // No lifetime is given, so Autofac's default of per dependency applies.
            builder.RegisterType<BestMatchReplacer>().As<IBestMatchReplacer>();
        }

        /// <summary>
        /// Clears cached data and inquiry metadata across the workbook's connections, skipping
        /// offline connections, as the service names state.
        /// </summary>
        private void RegisterWorkbookMultiConnectionServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<ClearCachesForNonOfflineConnectionsService, IClearCachesForNonOfflineConnections>();
            builder.RegisterSingleton<DropInquiryMetadataForNonOfflineConnectionsService, IDropInquiryMetadataForNonOfflineConnections>();
        }

        /// <summary>
        /// General registrations that don't belong to a single area: licensing, connection scopes,
        /// database access, REST clients, ledger and project caches, drilldown and write-back.
        /// </summary>
        private void RegisterKitchenSink(ContainerBuilder builder)
        {
            builder.RegisterSingleton<DummyDisposable, IDummyDisposable>();
            builder.RegisterSingleton<GetAllCrossProductTuplesService, IGetAllCrossProductTuples>();
            builder.RegisterType<LicenseProvider>().As<ILicenseProvider>().SingleInstance();
            // No lifetime is given, so Autofac uses per dependency here and on the next two lines.
            // The same default applies to the editors further down.
            builder.RegisterType<AcumaticaODataProvider>().As<IDataProvider>();
            builder.RegisterType<LicenseValidator>().As<IValidateLicense>();
            builder.RegisterType<ConnectionScope>().As<IConnectionScope>();
            builder.RegisterType<WritebackDataCollector>().As<IWritebackDataCollector>().SingleInstance();
            builder.RegisterType<GlobalScopeResolver>().As<IGlobalScopeResolver>().SingleInstance();
            builder.RegisterType<SaveOptionsToWorkbookService>().As<ISaveOptionsToWorkbook>().SingleInstance();
            builder.RegisterType<GetWorkbookOptionsService>().As<IGetWorkbookOptions>().SingleInstance();
            // Open generic registrations. Each closed type T gets a new instance per dependency,
            // so values and caches aren't shared between consumers.
            builder.RegisterGeneric(typeof(ConnectionDependentAsyncValue<>)).As(typeof(IConnectionDependentAsyncValue<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(AutoRefreshingConnectionDependentAsyncValue<>)).As(typeof(IAutoRefreshingConnectionDependentAsyncValue<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(MemoryValueCache<>)).As(typeof(IMemoryValueCache<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(DatabaseBackedMemoryValueCache<>)).As(typeof(IDatabaseBackedMemoryValueCache<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(SingleRecordValueCache<>)).As(typeof(ISingleRecordValueCache<>)).InstancePerDependency();
            builder.RegisterType<CurrentMomentService>().As<ICurrentMomentService>().SingleInstance();
            builder.RegisterType<TryCoerceToDateTimeService>().As<ITryCoerceToDateTime>().SingleInstance();
            builder.RegisterType<TryCoerceToBooleanService>().As<ITryCoerceToBoolean>().SingleInstance();
            builder.RegisterPerConnectionScope<ClearInquiryCacheService, IClearInquiryCache>();
            builder.RegisterType<SoapLoginService>().As<ILoginSoap>().SingleInstance();
            builder.RegisterType<GetScreenProcessResult>().As<IGetScreenProcessResult>().SingleInstance();
            builder.RegisterType<ConnectionScopeResolver>().As<IConnectionScopeResolver>().SingleInstance();
            builder.RegisterType<GetConnectionScopeService>().As<IGetConnectionScope>().SingleInstance();
            builder.RegisterType<GetLoadedConnectionsService>().As<IGetLoadedConnections>().SingleInstance();
            builder.RegisterType<ClearConnectionCacheService>().As<IClearConnectionCache>().SingleInstance();
            // Single writer-lock context shared by every connection, while the database reader,
            // writer and provider below are per connection.
            builder.RegisterSingleton<DatabaseWriterLockContext, IDatabaseWriterLockContext>();
            builder.RegisterPerConnectionScope<GetCacheDatabasePathService, IGetCacheDatabasePath>();
            builder.RegisterPerConnectionScope<ConnectionDatabaseReader, IConnectionDatabaseReader>();
            builder.RegisterPerConnectionScope<ConnectionDatabaseWriter, IConnectionDatabaseWriter>();
            builder.RegisterPerConnectionScope<ConnectionDatabaseProvider, IConnectionDatabaseProvider>();
            builder.RegisterType<GetSystemUserNameService>().As<IGetSystemUserName>().SingleInstance();
            builder.RegisterType<UtcToLocalService>().As<IUtcToLocal>().SingleInstance();
            builder.RegisterType<FunctionsHelper>().As<IFunctionRunner>().SingleInstance();
            builder.RegisterSingleton<GetLowCollisionHashService, IGetLowCollisionHash>();
            builder.RegisterType<FindConnectionService>().As<IFindConnection>().SingleInstance();
            builder.RegisterType<ApiClientConfigurationFactory>().As<IApiClientConfigurationFactory>().InstancePerLifetimeScope();
            builder.RegisterType<RestClientFactory>().As<IRestClientFactory>().SingleInstance();
            builder.RegisterType<RestRequestFactory>().As<IRestRequestFactory>().SingleInstance();
            builder.RegisterType<RefreshCancellationManager>().As<IRefreshCancellationManager>().InstancePerLifetimeScope();
            builder.RegisterPerConnectionScope<AuthorizationHeaderGetter, IGetAuthorizationHeader>();
            builder.RegisterType<AuthenticatedRestSessionScope>().As<IAuthenticatedRestSessionScope>().InstancePerDependency();
            builder.RegisterGeneric(typeof(Range<>)).As(typeof(IGetItemsInRange<>)).InstancePerLifetimeScope();
            builder.RegisterPerConnectionScope<LastRefreshDateFunctionComputer, ILastRefreshDateFunctionComputer>();
            builder.RegisterPerConnectionScope<LastRefreshByFunctionComputer, ILastRefreshByFunctionComputer>();
            builder.RegisterGeneric(typeof(ContractBaseAPIClient<>)).As(typeof(IContractBaseAPIClient<>)).InstancePerDependency();
            builder.RegisterGeneric(typeof(ProcessLongRunningActions<>)).As(typeof(IProcessLongRunningActions<>)).InstancePerDependency();
            builder.RegisterSingleton<ParseLocation, IParseLocation>();
            builder.RegisterPerConnectionScope<IsUriAccessibleByHeadRequestService, IIsUriAccessibleByHeadRequest>();
            builder.RegisterType<GetAcumaticaBuildVersionFromEntityEndpointService>().As<IGetAcumaticaBuildVersionFromEntityEndpoint>().InstancePerLifetimeScope();
            // The Talbevia.Reports.Api assembly is loaded by name while registrations run. If it
            // can't be found, Assembly.Load throws and the container is never built. Only types
            // whose name ends in "Api" are picked up, matched case-sensitively, for example FooApi
            // but not FooAPI or FooApiClient. They are registered under every interface they
            // implement and not as themselves.
            builder.RegisterAssemblyTypes(Assembly.Load("Talbevia.Reports.Api"))
                .Where(type => type.Name.EndsWith("Api"))
                .AsImplementedInterfaces()
                .InstancePerDependency();
            // Open generic decorator for any API interface. It is registered per dependency, like
            // the APIs it wraps.
            builder.RegisterGeneric(typeof(AuthenticatedApiDecorator<>)).As(typeof(IAuthenticatedApiDecorator<>)).InstancePerDependency();
            // One registration exposes GLHelper both as itself and as the history-combinations
            // interface. Within a lifetime scope, both resolve to the same instance.
            builder.RegisterType<GLHelper>().AsSelf().As<IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval>().InstancePerLifetimeScope();
            builder.RegisterType<FilterAndMarkAccountsForSubtractionByClass>().As<IFilterAndMarkAccountsForSubtractionByClass>().SingleInstance();
            // AsImplementedInterfaces exposes the cache under all its interfaces. Autofac leaves
            // IDisposable out of that set, so a cache can't be resolved as IDisposable. Within a
            // scope, every interface resolves to one shared instance.
            builder.RegisterType<AccountCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<AccountConsolCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<AccountClassCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<BranchCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<CompanyCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<FinPeriodCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<LedgerCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<SubaccountCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            // Exposed only as IGLHistoryCache, unlike the neighbouring caches that expose all
            // their interfaces.
            builder.RegisterType<GLHistoryCache>().As<IGLHistoryCache>().InstancePerLifetimeScope();
            builder.RegisterType<GLTransactionUpload>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<GLBudgetUpload>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<FinancialPeriodFormatValidator>().As<IFinancialPeriodFormatValidator>().SingleInstance();
            builder.RegisterType<GetFinancialPeriodYearService>().As<IGetFinancialPeriodYear>().SingleInstance();
            builder.RegisterType<GetFinancialPeriodOrdinalWithinYearService>().As<IGetFinancialPeriodOrdinalWithinYear>().SingleInstance();
            builder.RegisterType<FinancialPeriodComparer>().As<IFinancialPeriodComparer>().SingleInstance();
            builder.RegisterType<FinancialPeriodFormatter>().As<IFinancialPeriodFormatter>().SingleInstance();
            builder.RegisterType<FinancialPeriodHelper>().As<IFinancialPeriodHelper>().InstancePerLifetimeScope();
            builder.RegisterType<GetAllFinancialPeriodIdsService>().As<IGetAllFinancialPeriodIds>().InstancePerLifetimeScope();
            builder.RegisterType<EnsureFinancialPeriodExistsService>().As<IEnsureFinancialPeriodExists>().InstancePerLifetimeScope();
            builder.RegisterType<GetFinancialPeriodsWithinIntervalService>().As<IGetFinancialPeriodsWithinInterval>().InstancePerLifetimeScope();
            builder.RegisterType<IsAdjustmentFinancialPeriodService>().As<IIsAdjustmentFinancialPeriod>().InstancePerLifetimeScope();
            builder.RegisterType<IsLastPeriodOfYearService>().As<IIsLastPeriodOfYear>().InstancePerLifetimeScope();
            builder.RegisterType<FinancialPeriodListFunctionComputer>().As<IFinancialPeriodListFunctionComputer>().InstancePerLifetimeScope();
            // Drilldown types are single instances exposed under all their interfaces. Any
            // dependency they take must also live as long as the container.
            builder.RegisterType<GLHistoryDrilldown>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PMHistoryDrilldown>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PMBudgetDrilldown>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PMForecastDrilldown>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterSingleton<DrilldownFormatterFactory, IDrilldownFormatterFactory>();
            builder.RegisterSingleton<DrilldownDataCollector, IDrilldownDataCollector>();
            builder.RegisterSingleton<DrilldownHelper, IDrilldownHelper>();
            builder.RegisterSingleton<DrilldownBusiness, IDrilldownBusiness>();
            builder.RegisterSingleton<DrilldownUrlService, IDrilldownUrlService>();
            // Registered with no As clause, so Autofac exposes PMHelper only as its own type.
            builder.RegisterType<PMHelper>().InstancePerLifetimeScope();
            builder.RegisterType<AccountGroupCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<CostCodeCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<InventoryItemCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<ProjectCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<ProjectTaskCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<ProjectTaskCodeCache>().AsImplementedInterfaces().InstancePerLifetimeScope();
            // The three project history, budget and forecast caches are exposed only as their
            // concrete types.
            builder.RegisterType<PMHistoryCache>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<PMBudgetCache>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<PMForecastDetailCache>().AsSelf().InstancePerLifetimeScope();
            // The helper is a single instance, while ProjectForecastWritebackService on the next
            // line lives per lifetime scope.
            builder.RegisterType<ProjectForecastWritebackHelper>().AsSelf().SingleInstance();
            builder.RegisterType<ProjectForecastWritebackService>().As<IProjectForecastWritebackService>().InstancePerLifetimeScope();
            builder.RegisterType<ProjectForecastUploadService>().As<IProjectForecastUpload>().SingleInstance();
            builder.RegisterType<ProjectForecastUploadLinesService>().As<IProjectForecastUploadLines>().InstancePerLifetimeScope();
            builder.RegisterType<ProjectForecastUpdateBudgetService>().As<IProjectForecastUpdateBudget>().InstancePerLifetimeScope();
            builder.RegisterType<ProjectBalanceTypeResolver>().As<IResolveProjectBalanceType>().InstancePerLifetimeScope();
            builder.RegisterType<ProjectForecastModelConverter>().As<IProjectForecastModelConverter>().SingleInstance();
            builder.RegisterType<ProjectForecastUpdateBudgetModelConverter>().As<IProjectForecastUpdateBudgetModelConverter>().SingleInstance();
            builder.RegisterType<DisableWarningsContext>().As<IDisableWarningsContext>().SingleInstance();
            builder.RegisterPerDependency<DisableWarningsScope, IDisableWarningsScope>();
            // Created by reflection when first resolved: building the container doesn't read the
            // service's methods, which name WPF's Window (Mono, which has no WPF, can't load them).
            builder.Register(c => (IShowDialog)Activator.CreateInstance(typeof(ShowDialogService), c.Resolve<IIsVbaExecutionContext>(),
                    c.Resolve<ISwitchToMainThread>(), c.Resolve<IGetActiveWindowHandle>(), c.Resolve<IPreventProductionException>(),
                    c.Resolve<Talbevia.Reports.Core.Distribution.IScheduledDistributionSettings>()))
                .As<IShowDialog>().SingleInstance();
            // The editors below have no lifetime given, so Autofac creates a new instance for each
            // resolve.
            builder.RegisterType<ConnectionManager>().As<IConnectionManager>();
            builder.RegisterType<ConnectionEditor>().As<IConnectionEditor>();
            builder.RegisterType<GIOptionEditor>().As<IGIOptionEditor>();
            builder.RegisterType<GIKeyFieldsEditor>().As<IGIKeyFieldsEditor>();
            builder.RegisterType<InquiryManager>().As<IManageInquiry>();
            builder.RegisterSingleton<LongRunningProcessStarter, IStartLongRunningProcess>();
        }

        /// <summary>
        /// Progress reporting. One GentleProgressService backs both the event source and the
        /// observable. Reset scopes are per dependency.
        /// </summary>
        private void RegisterProgressReporting(ContainerBuilder builder)
        {
            builder.RegisterSingleton<ThrottledGentleProgressObservableFactory, IThrottledGentleProgressObservableFactory>();
            builder.RegisterSingleton<GentleProgressService, IGentleProgressEventSource, IGentleProgressObservable>();
            builder.RegisterPerDependency<GentleProgressResetScope, IGentleProgressResetScope>();
            builder.RegisterSingleton<GentleProgressStatusBarRenderer, IGentleProgressStatusBarRenderer>();
        }

        private void RegisterGeneralLedgerFunctions(ContainerBuilder builder)
        {
            builder.RegisterPerConnectionScope<AccountClassListFunctionComputer, IAccountClassListFunctionComputer>();
        }

        private void RegisterRangeExpansionFunctions(ContainerBuilder builder)
        {
            builder.RegisterSingleton<TextSplitFunctionComputer, ITextSplitFunctionComputer>();
            builder.RegisterGeneric(typeof(ExpandEntityRangeToDescriptionSequenceBase<>)).As(typeof(IExpandEntityRangeToDescriptionSequenceBase<>)).InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(ExpandEntityRangeWithoutActiveFlagToDescriptionSequence<>)).As(typeof(IExpandEntityRangeWithoutActiveFlagToDescriptionSequence<>)).InstancePerLifetimeScope();
            builder.RegisterGeneric(typeof(ExpandEntityRangeWithActiveFlagToDescriptionSequence<>)).As(typeof(IExpandEntityRangeWithActiveFlagToDescriptionSequence<>)).InstancePerLifetimeScope();
            builder.RegisterType<AccountsAndSubaccountsWithHistoryFunctionComputer>().As<IAccountsWithHistoryFunctionComputer>().As<IAccountsAndSubaccountsWithHistoryFunctionComputer>().InstancePerLifetimeScope();
            builder.RegisterType<UniqueByPatternFunctionComputer>().As<IUniqueByPatternFunctionComputer>().SingleInstance();
            builder.RegisterType<CollateFunctionComputer>().As<ICollateFunctionComputer>().SingleInstance();
        }

        /// <summary>
        /// HTTP services. The HttpClient is a single instance shared by every consumer, so its
        /// default headers and timeout affect all of them. Autofac builds it with the parameterless
        /// constructor because no HttpMessageHandler is registered.
        /// </summary>
        private void RegisterRestServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<GetHttpResponseStatusCodeService, IGetHttpResponseStatusCode>();
            builder.RegisterType<HttpClient>().AsSelf().SingleInstance();
            builder.RegisterPerConnectionScope<GetHttpResponseString, IGetHttpResponseString>();
        }

        /// <summary>
        /// Custom protocol and named pipe plumbing for receiving the authorization code. All of
        /// these are single instances shared by every connection.
        /// </summary>
        private void RegisterSSOServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<EnsureCustomProtocolRegistered, IEnsureCustomProtocolRegistered>();
            builder.RegisterSingleton<NamedPipe, INamedPipe>();
            builder.RegisterSingleton<GetUniqueIdByUserSession, IGetUniqueIdByUserSession>();
            builder.RegisterSingleton<GetAuthorizationCode, IGetAuthorizationCode>();
        }

        private void RegisterStorageServices(ContainerBuilder builder)
        {
            // Per dependency, so every consumer gets its own registry storage object.
            builder.RegisterType<RegistryKeyStorage>().As<IRegistryKeyStorage>().InstancePerDependency();
        }

        private void RegisterTemplateServices(ContainerBuilder builder)
        {
            builder.RegisterSingleton<IsSheetForTemplateTypeService, IIsSheetForTemplateType>();
            builder.RegisterSingleton<ApplyTemplateStyles, IApplyTemplateStyles>();
        }

        /// <summary>
        /// View models have no lifetime given unless stated, so each window or dialog resolves a
        /// fresh one.
        /// </summary>
        private void RegisterViewModels(ContainerBuilder builder)
        {
            builder.RegisterType<GIOptionEditorViewModel>().As<IGIOptionEditorViewModel>();
            builder.RegisterType<ConnectionManagerViewModel>().As<IConnectionManagerViewModel>();
            builder.RegisterType<ConnectionListViewModel>().As<IConnectionListViewModel>();
            builder.RegisterType<ConnectionEditViewModel>().As<IConnectionEditViewModel>();
            builder.RegisterType<InsertChartsOfAccountsViewModel>().As<IInsertChartOfAccountsViewModel>();
            builder.RegisterType<NewBudgetWorksheetViewModel>().As<INewBudgetWorksheetViewModel>();
            builder.RegisterType<NewProjectForecastWorksheetViewModel>().As<INewProjectForecastWorksheetViewModel>();
            builder.RegisterType<LongRunningProcessViewModel>().As<ILongRunningProcessViewModel>();
            builder.RegisterType<OptionsViewModel>().As<IOptionsViewModel>();
            builder.RegisterType<WasGIOptionItemViewModelModifiedService>().As<IWasGIOptionItemViewModelModifiedService>().SingleInstance();
            builder.RegisterSingleton<NonThreadSafeMessageBoxService, INonThreadSafeShowMessageBox>();
            builder.RegisterSingleton<MessageBoxService, IMessageBoxService>();
            builder.RegisterType<GIOptionItemViewModelFactory>().As<IGIOptionItemViewModelFactory>().SingleInstance();
            builder.RegisterType<ConnectionListViewModelFactory>().As<IConnectionListViewModelFactory>().SingleInstance();
            builder.RegisterType<GIKeyFieldsViewModel>().As<IGIKeyFieldsViewModel>();
            builder.RegisterType<MessageWithCheckboxViewModel>().As<IMessageWithCheckboxViewModel>().InstancePerDependency();
        }

        /// <summary>
        /// Retry policy for web requests. It retries only transient failures: I/O errors, request
        /// and null-content errors, HTTP 502, 503 and 408 responses, and connection-level web
        /// errors.
        /// </summary>
        private void RegisterWebRequestRetryPolicy(ContainerBuilder builder)
        {
            // Only these status codes count as transient. Any other non-success status, such as
            // 401 or 500, fails at once without a retry.
            HttpStatusCode[] retryableStatusCodes =
            {
                HttpStatusCode.BadGateway,
                HttpStatusCode.ServiceUnavailable,
                HttpStatusCode.RequestTimeout,
            };

            // Transport-level WebException statuses treated as transient.
            var retryableWebExceptionStatuses = new[]
            {
                WebExceptionStatus.ConnectFailure,
                WebExceptionStatus.Timeout,
                WebExceptionStatus.ConnectionClosed,
                WebExceptionStatus.UnknownError,
            };

            // HandleInner and OrInner match the thrown exception and also its inner exceptions, so
            // a wrapped transient error is retried too. A WebException is retried when no response
            // arrived, when the response carries a retryable status code, or when its status is in
            // the list above. There is one retry per entry in Constants.WebRequestRetryIntervals,
            // each after that entry's delay. For example, three intervals allow up to four
            // attempts in all. The onRetry callback does nothing. The policy is resolved per
            // dependency as IAsyncPolicy.
            builder.Register<AsyncRetryPolicy>(a => Policy
                .HandleInner<IOException>()
                .OrInner<HttpNonSuccessStatusCodeException>(x => retryableStatusCodes.Contains(x.HttpStatusCode))
                .OrInner<HttpRequestException>()
                .OrInner<HttpNullContentException>()
                .OrInner<WebException>(x => x.Response == null || (x.Response is HttpWebResponse response && retryableStatusCodes.Contains(response.StatusCode)) || retryableWebExceptionStatuses.Contains(x.Status))
                .WaitAndRetryAsync(Constants.WebRequestRetryIntervals, (exception, _, retryCount) => { }))
                .As<IAsyncPolicy>()
                .InstancePerDependency();
        }

        /// <summary>
        /// Keyboard hook and key sending for inserting the best IntelliSense match. The hook has no
        /// lifetime given, so each resolve creates its own hook.
        /// </summary>
        private void RegisterWinApiServices(ContainerBuilder builder)
        {
            builder.RegisterType<GlobalKeyboardHook>().As<IGlobalKeyboardHook>();
            // One instance serves both as the event source for the key combination and as a
            // keypress listener, so the object that hears the keys is the one that raises the
            // event.
            builder.RegisterType<InsertBestMatchKeyCombinationPressedEventSource>().As<IInsertBestMatchKeyCombinationPressedEventSource>().As<IKeypressListener>().SingleInstance();
            builder.RegisterType<SendKeysCharFormatter>().As<ISendKeysCharFormatter>().SingleInstance();
            builder.RegisterType<SendKeysTextFormatter>().As<ISendKeysTextFormatter>().SingleInstance();
            builder.RegisterType<KeySender>().As<IKeySender>().SingleInstance();
        }

        /// <summary>
        /// Updates the workbook's last refresh information. It is a single instance shared by every
        /// workbook.
        /// </summary>
        private void RegisterWorkbookRefreshListeners(ContainerBuilder builder)
        {
            builder.RegisterType<UpdateWorkbookLastRefreshInfoService>().As<IUpdateWorkbookLastRefreshInfo>().SingleInstance();
        }
    }
}
