/*
 * Builds the program's Autofac dependency-injection container by mapping each implementation class
 * to the interface or interfaces its consumers ask for. BuildContainer creates one
 * ContainerBuilder and passes it, together with a list of private registration groups, to
 * RegisterAll, then calls Build on the result. Each group only adds registrations and keeps no
 * state of its own. Groups depend on one another only through the types they register: a
 * constructor that needs an interface from another group is satisfied once the container is built,
 * whatever the group order. Lines differ in the helper they use (RegisterSingleton,
 * RegisterPerDependency, RegisterPerConnectionScope) or call Autofac's own registration API
 * directly.
 */
using System;
using Autofac;
using Talbevia.NX.Interop;
using Talbevia.NX.Stubs;
using Talbevia.NX.Tools.Analytics;
using Talbevia.NX.Tools.Communication;
using Talbevia.NX.Tools.Distribution;
using Talbevia.NX.Tools.Filesystem;
using Talbevia.NX.Tools.Interop;
using Talbevia.NX.Tools.VbaInterop.Callbacks;
using Talbevia.NX.Tools.Stubs;
using Talbevia.NX.Tools.VbaInterop;
using Talbevia.Reports.ExcelInterop.Analytics;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.Refresh;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.VbaCallbacks;
using Talbevia.Reports.ExcelInterop.Versioning;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using Talbevia.Reports.ExcelInterop.OutlookInterop;
using Talbevia.Reports.ExcelInterop.ViewModel;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Analytics.Upselling;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.EnvironmentVariables;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ExcelUi;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Logging;
using Talbevia.Reports.Core.NamedPipe;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.RuntimeEnvironment;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Util.Hashing;
using Talbevia.Reports.Core.Versioning;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.NX.Tools;

/// <summary>
/// Static and stateless: it keeps no reference to the builder or the container it creates. The
/// caller owns the returned IContainer and its disposal, and disposing an Autofac container also
/// disposes the disposable instances that container created.
/// </summary>
public static class CompositionRoot
{
    /// <summary>
    /// Each call starts from a new ContainerBuilder and yields a separate container, so instances
    /// held by one container are never seen by another. onBeforeBuild defaults to null and is
    /// passed on here without a check, as the last entry after all built-in groups. Autofac treats
    /// the latest registration of a service as its default, so if the callback runs after the
    /// groups it can replace any implementation registered below. Build does not verify that every
    /// constructor dependency is registered; a gap shows up only as an exception when something
    /// that needs it is first resolved.
    /// </summary>
    public static IContainer BuildContainer(Action<ContainerBuilder>? onBeforeBuild = null)
    {
        var builder = new ContainerBuilder();

        // Every group below has the same shape, a void method taking the ContainerBuilder. That
        // lets each method group convert to the same delegate type as onBeforeBuild,
        // Action<ContainerBuilder>, so they can all share one argument list.
        return builder.RegisterAll(
            RegisterConnectionServices,
            RegisterAnalyticsServices,
            RegisterCommonTalbeviaFunctionServices,
            RegisterConcurrencyServices,
            RegisterDistributionServices,
            RegisterErrorHandlingServices,
            RegisterExcelInteropServices,
            RegisterFilesystemServices,
            RegisterHideZeroRangesServices,
            RegisterKitchenSink,
            RegisterLicensingServices,
            RegisterLoggingServices,
            RegisterOutlookServices,
            RegisterProgressReporting,
            RegisterIoServices,
            RegisterRefreshServices,
            RegisterSsoServices,
            RegisterShutdownServices,
            RegisterStorageServices,
            RegisterTemplateServices,
            RegisterVersionInformationServices,
            RegisterViewModelServices,
            RegisterUpdateServices,
            RegisterVbaCallbackServices,
            RegisterAddinCommunicationServices,
            RegisterCoreDistributionServices,
            onBeforeBuild
        ).Build();
    }

    /// <summary>
    /// IIsInsiderChannel registered here is also resolved by hand inside the factory lambda in
    /// RegisterVersionInformationServices. That lambda only runs when IGetAppVersion is first
    /// resolved, after Build, so this group's position in the list does not matter to it. Removing
    /// this line would make that resolve throw.
    /// </summary>
    private static void RegisterUpdateServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<IsInsiderChannelService, IIsInsiderChannel>();
    }

    /// <summary>
    /// Both services are registered with RegisterSingleton. Nothing else in this file refers to
    /// them directly.
    /// </summary>
    private static void RegisterSsoServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<NamedPipe, INamedPipe>();
        builder.RegisterSingleton<GetUniqueIdByUserSession, IGetUniqueIdByUserSession>();
    }
    
    /// <summary>
    /// HandleProcessCorruptedState is written with its full namespace. That binds it to the
    /// WorkbookCopying type no matter which other imported namespaces are in scope.
    /// </summary>
    private static void RegisterErrorHandlingServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<MessageBoxErrorHandler, IMessageBoxErrorHandler>();
        builder.RegisterSingleton<PreventProductionExceptionService, IPreventProductionException>();
        builder.RegisterSingleton<Talbevia.Reports.ExcelInterop.WorkbookCopying.HandleProcessCorruptedState, IHandleProcessCorruptedState>();
    }
    
    /// <summary>
    /// Mixes lifetimes. DistributionTemplate, DistributionEmailProcessingScope,
    /// TemporaryHtmlPublishScope and AttachmentsCleanupScope use RegisterPerDependency, and the
    /// rest use RegisterSingleton. In Autofac, a single-instance component receives its
    /// per-dependency constructor arguments once, when it is created, and keeps them for its whole
    /// life. So a singleton here that takes one of these scopes as a constructor parameter reuses
    /// that one object for every operation.
    /// </summary>
    private static void RegisterDistributionServices(ContainerBuilder builder)
    {
        // DistributionTemplate is per dependency, while DistributionTemplateManager further down
        // is a singleton. A manager holding a template through its constructor would keep the
        // first one it got.
        builder.RegisterPerDependency<DistributionTemplate, IDistributionTemplate>();
        builder.RegisterSingleton<SetBlueprintInstanceWorksheetNameService, ISetBlueprintInstanceWorksheetName>();
        builder.RegisterSingleton<InstantiateBlueprintService, IInstantiateBlueprint>();
        builder.RegisterSingleton<GetBlueprintSubstitutionValuesService, IGetBlueprintSubstitutionValues>();
        builder.RegisterSingleton<BlueprintWorksheetSyntaxParser, ITryParseAsBlueprint>();
        builder.RegisterSingleton<ParseWorksheetSelectionService, IParseWorksheetSelection>();
        builder.RegisterSingleton<DistributionReportParameterizer, IDistributionReportParameterizer>();
        builder.RegisterSingleton<DistributionTemplateManager, IDistributionTemplateManager>();
        builder.RegisterSingleton<GraphTokenStore, IGraphTokenStore>();
        builder.RegisterSingleton<DistributionEmailSenderWithFallbackToMicrosoftGraph, IDistributionEmailSender>();
        builder.RegisterSingleton<DistributionTemplateLineProcessor, IDistributionTemplateLineProcessor>();
        builder.RegisterSingleton<ExportWorkbookAndItsAttachmentsToPdf, IExportWorkbookAndItsAttachmentsToPdf>();
        builder.RegisterSingleton<DistributionAttachmentsManager, IDistributionAttachmentsManager>();
        builder.RegisterPerDependency<DistributionEmailProcessingScope, IDistributionEmailProcessingScope>();
        builder.RegisterPerDependency<TemporaryHtmlPublishScope, ITemporaryHtmlPublishScope>();
        // The class name and the interface name differ here. Consumers ask for
        // IRunDistributionListOnStartupIfNeeded, so a search for
        // SendScheduledDistributionRequestIfNeeded will not show where it is used.
        builder.RegisterSingleton<SendScheduledDistributionRequestIfNeeded, IRunDistributionListOnStartupIfNeeded>();
        builder.RegisterSingleton<DoesWorkbookContainAttachmentFormulas, IDoesWorkbookContainAttachmentFormulas>();
        // This is another mapping where the interface name differs from the class name. Consumers
        // depend on IDistributionReportCalculationEventInterceptor.
        builder.RegisterSingleton<InteropDistributionCalculationEventInterceptor, IDistributionReportCalculationEventInterceptor>();
        builder.RegisterPerDependency<AttachmentsCleanupScope, IAttachmentsCleanupScope>();
        builder.RegisterSingleton<DistributionProgressForwarder, IDistributionProgressForwarder>();
    }
    
    /// <summary>
    /// GetOutlookApplicationService is the only Outlook registration in the container.
    /// </summary>
    private static void RegisterOutlookServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<GetOutlookApplicationService, IGetOutlookApplication>();
    }
    
    /// <summary>
    /// Most analytics services are singletons. HttpRequestTrackingScope,
    /// AnalyticsMultipleItemProcessingScope, AnalyticsOperationTrackingScope and
    /// GetNxCompatibleWorkbookNameHash are per dependency. TelemetryService is the only type in
    /// this group registered with RegisterPerConnectionScope.
    /// </summary>
    private static void RegisterAnalyticsServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<TrackUpsellingOpportunityService, ITrackUpsellingOpportunity>();
        builder.RegisterSingleton<AnalyticsTrackErrorWrapper, IAnalyticsTrackErrorWrapper>();
        builder.RegisterSingleton<ErrorTelemetryService, IErrorTelemetry>();
        builder.RegisterSingleton<AnalyticsTrackEventWrapper, IAnalyticsTrackEventWrapper>();
        // Both the class and its interface carry the full Core.Analytics namespace. That fixes
        // which TelemetryService and ITelemetry are meant, regardless of the imported namespaces.
        builder.RegisterPerConnectionScope<Talbevia.Reports.Core.Analytics.TelemetryService, Talbevia.Reports.Core.Analytics.ITelemetry>();
        builder.RegisterSingleton<ManagePersistentUserInfo, IManagePersistentUserInfo>();
        builder.RegisterSingleton<GetPersistentUserInfoStoragePath, IGetPersistentUserInfoStoragePath>();
        // NxPersistentUserInfoSerializer is the implementation bound to
        // IPersistentUserInfoSerializer. ManagePersistentUserInfo and
        // GetPersistentUserInfoStoragePath sit beside it in the same group.
        builder.RegisterSingleton<NxPersistentUserInfoSerializer, IPersistentUserInfoSerializer>();
        builder.RegisterSingleton<AnalyticsCustomEventTrackingServiceCore, IAnalyticsCustomEventTrackingServiceCore>();
        builder.RegisterPerDependency<HttpRequestTrackingScope, IHttpRequestTrackingScope>();
        builder.RegisterSingleton<AnalyticsTrackAcumaticaVersionService, IAnalyticsTrackAcumaticaVersion>();
        builder.RegisterPerDependency<AnalyticsMultipleItemProcessingScope, IAnalyticsMultipleItemProcessingScope>();
        builder.RegisterSingleton<AnalyticsExcelVersionEventSource, IAnalyticsExcelVersionEventSource>();
        builder.RegisterSingleton<TrackImportantAction, ITrackImportantAction>();
        builder.RegisterPerDependency<AnalyticsOperationTrackingScope, IAnalyticsOperationTrackingScope>();
        builder.RegisterPerDependency<GetNxCompatibleWorkbookNameHash, IGetNxCompatibleWorkbookNameHash>();
        builder.RegisterSingleton<AnalyticsTrackScheduledDistributionParametersService, IAnalyticsTrackScheduledDistributionParametersService>();
    }
    
    /// <summary>
    /// A single service, registered with RegisterSingleton.
    /// </summary>
    private static void RegisterCommonTalbeviaFunctionServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<DoesContainFunctionService, IDoesContainFunctionService>();
    }
    
    /// <summary>
    /// Thread and context services come in matching pairs: an awaiter and a Switch service for each
    /// of the main thread, the macro context and the background thread. The locks
    /// (AsyncSemaphoreLocker, AsyncConditionalLocker, ConditionalLocker) and AtomicBool use
    /// RegisterPerDependency rather than RegisterSingleton. Because of that, two consumers that
    /// each take one in their constructors are given separate registrations' instances rather than
    /// one shared lock.
    /// </summary>
    private static void RegisterConcurrencyServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<DelayService, IDelay>();
        builder.RegisterPerDependency<DisableBackgroundOperationsScope, IDisableBackgroundOperationsScope>();
        // One implementation class is listed with two service interfaces after it.
        // INotifyBackgroundProcessingDisablingWanted and IIsBackgroundProcessingEnabled therefore
        // come from the same registration, and a consumer of either reaches the same
        // implementation.
        builder.RegisterSingleton<IsBackgroundProcessingEnabledContext, INotifyBackgroundProcessingDisablingWanted, IIsBackgroundProcessingEnabled>();
        builder.RegisterSingleton<ImmediateAwaiter, IImmediateAwaiter>();
        builder.RegisterSingleton<IsVbaExecutionContext, IIsVbaExecutionContext>();
        // VbaExecutionScope is per dependency, while the IsVbaExecutionContext registered just
        // above it is a singleton.
        builder.RegisterPerDependency<VbaExecutionScope, IVbaExecutionScope>();
        builder.RegisterSingleton<QueueToMainThreadAwaiter, IQueueToMainThreadAwaiter>();
        builder.RegisterSingleton<SwitchToMainThreadService, ISwitchToMainThread>();
        builder.RegisterSingleton<QueueToMacroContextAwaiter, IQueueToMacroContextAwaiter>();
        builder.RegisterSingleton<SwitchToMacroContextService, ISwitchToMacroContext>();
        builder.RegisterSingleton<BackgroundThreadAwaiter, IBackgroundThreadAwaiter>();
        builder.RegisterSingleton<SwitchToBackgroundThreadService, ISwitchToBackgroundThread>();
        builder.RegisterSingleton<GetIsCurrentThreadMain, IGetIsCurrentThreadMain>();
        builder.RegisterSingleton<GetCurrentThreadIdService, IGetCurrentThreadId>();
        builder.RegisterSingleton<GetMainThreadIdService, IGetMainThreadId>();
        builder.RegisterSingleton<MainThreadAssert, IMainThreadAssert>();
        // This is the first of the per-dependency lock and flag types in this group. Changing any
        // of them to RegisterSingleton would make every consumer share one lock or flag.
        builder.RegisterPerDependency<AsyncSemaphoreLocker, IAsyncSemaphoreLocker>();
        builder.RegisterPerDependency<AsyncConditionalLocker, IAsyncConditionalLocker>();
        builder.RegisterPerDependency<ConditionalLocker, IConditionalLocker>();
        builder.RegisterSingleton<AsyncExecutor, IAsyncExecutor>();
        builder.RegisterSingleton<DefaultSchedulerWrapper, IDefaultScheduler>();
        builder.RegisterSingleton<UnsafeMainThreadDispatcherScheduler, IUnsafeMainThreadDispatcherScheduler>();
        builder.RegisterSingleton<MainThreadDispatcherScheduler, IMainThreadDispatcherScheduler>();
        builder.RegisterSingleton<ImmediateSchedulerWrapper, IImmediateScheduler>();
        builder.RegisterPerDependency<AtomicBool, IAtomicBool>();
        builder.RegisterSingleton<DangerousRunOnMainThreadService, IDangerousRunOnMainThread>();
        builder.RegisterSingleton<DangerousRunInMacroContextService, IDangerousRunInMacroContext>();
        builder.RegisterSingleton<RunInMacroContextService, IRunInMacroContext>();
        builder.RegisterSingleton<RunOnMainThreadService, IRunOnMainThread>();
        // BackgroundExceptionSwallowingAsyncOperation is per dependency, unlike the singleton
        // runners above it.
        builder.RegisterPerDependency<BackgroundExceptionSwallowingAsyncOperation, IBackgroundExceptionSwallowingAsyncOperation>();
    }
    
    /// <summary>
    /// All four hide-zero services use RegisterSingleton.
    /// </summary>
    private static void RegisterHideZeroRangesServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<AutoHideZeroRangesProcessor, IAutoHideZeroRangesProcessor>();
        builder.RegisterSingleton<HideZeroRangesService, IHideZeroRanges>();
        builder.RegisterSingleton<HideZeroRangesForCurrentSelection, IHideZeroRangesForCurrentSelection>();
        builder.RegisterSingleton<ProcessBlanksService, IProcessBlanks>();
    }
    
    /// <summary>
    /// ShutdownIndicator is listed with both IShutdownCancellationManager and IShutdownIndicator.
    /// Code that works through the manager interface and code that reads the indicator interface
    /// share one implementation registration.
    /// </summary>
    private static void RegisterShutdownServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<ShutdownIndicator, IShutdownCancellationManager, IShutdownIndicator>();
    }
    
    /// <summary>
    /// The three refresh services are singletons.
    /// </summary>
    private static void RegisterRefreshServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<RefreshRtdAndGiveFunctionsChanceToReturnValueService, IRefreshRtdAndGiveFunctionsChanceToReturnValueService>();
        builder.RegisterSingleton<RefreshPivotTablesAndExternalRangesService, IRefreshPivotTablesAndExternalRanges>();
        // FullyCalculatedAfterRefreshObservable stands behind an observable interface and an
        // INotifyRefreshCompleted interface. Those that report a finished refresh and those that
        // observe it go through one registration.
        builder.RegisterSingleton<FullyCalculatedAfterRefreshObservable, IFullyCalculatedAfterRefreshObservable, INotifyRefreshCompleted>();
    }
    
    /// <summary>
    /// The largest group. Every type in it whose name ends in Scope uses RegisterPerDependency, and
    /// most other services use RegisterSingleton. The exceptions are
    /// DoesRangeOnlyContainValuesSatisfyingPredicate, which is per dependency, and the direct
    /// Autofac calls near the end.
    /// </summary>
    private static void RegisterExcelInteropServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<GetUniqueWorksheetNameService, IGetUniqueWorksheetName>();
        builder.RegisterSingleton<ActivateService, IActivate>();
        builder.RegisterSingleton<GetReferenceComponentsService, IGetReferenceComponents>();
        builder.RegisterSingleton<SetWorksheetNamedRangeValueService, ISetWorksheetNamedRangeValue>();
        builder.RegisterSingleton<EnsureCalculationFinishedService, IEnsureCalculationFinished>();
        builder.RegisterSingleton<GetFormulasAndConstants, IGetFormulasAndConstants>();
        builder.RegisterSingleton<GetFormulasConstantsAndBlanks, IGetFormulasConstantsAndBlanks>();
        builder.RegisterSingleton<SliceByRowOrColumn, ISliceByRowOrColumn>();
        builder.RegisterSingleton<GetSpecialCellsService, IGetSpecialCells>();
        builder.RegisterSingleton<RefreshAllPivotTablesService, IRefreshAllPivotTables>();
        // CreateTemporaryWorkbookCopyScope is per dependency, while the CopyWorkbookService beside
        // it is a singleton.
        builder.RegisterPerDependency<CreateTemporaryWorkbookCopyScope, ICreateTemporaryWorkbookCopyScope>();
        builder.RegisterSingleton<CopyWorkbookService, ICopyWorkbook>();
        builder.RegisterSingleton<CopySpillingRangeService, ICopySpillingRangeService>();
        builder.RegisterSingleton<ReapplyAllFiltersService, IReapplyAllFilters>();
        builder.RegisterPerDependency<UnprotectWorkbookAndWorksheetsScope, IUnprotectWorkbookAndWorksheetsScope>();
        builder.RegisterPerDependency<UnprotectWorksheetScope, IUnprotectWorksheetScope>();
        builder.RegisterPerDependency<DisableAndRestoreAutoFilterScope, IDisableAndRestoreAutoFilterScope>();
        builder.RegisterSingleton<OpenWorkbookService, IOpenWorkbook>();
        builder.RegisterSingleton<CloseWorkbookService, ICloseWorkbook>();
        builder.RegisterSingleton<GetApplicationRangeRawService, IGetApplicationRangeRaw>();
        builder.RegisterSingleton<GetApplicationRangeService, IGetApplicationRange>();
        builder.RegisterSingleton<ActiveWindowWrapperFactory, IActiveWindowWrapperFactory>();
        builder.RegisterSingleton<SafeSetWorksheetNameService, ISafeSetWorksheetName>();
        builder.RegisterPerDependency<NoExcelAlertsScope, INoExcelAlertsScope>();
        builder.RegisterPerDependency<NoExcelAlertsWhenScheduledDistributionScope, INoExcelAlertsWhenScheduledDistributionScope>();
        builder.RegisterPerDependency<RestoreActiveWorksheetScope, IRestoreActiveWorksheetScope>();
        builder.RegisterPerDependency<DisabledExcelAutoSaveScope, IDisabledExcelAutoSaveScope>();
        builder.RegisterPerDependency<DeleteCreatedWorksheetsScope, IDeleteCreatedWorksheetsScope>();
        builder.RegisterSingleton<DeleteWorksheetByNameService, IDeleteWorksheet>();
        builder.RegisterSingleton<DuplicateWorksheetService, IDuplicateWorksheet>();
        builder.RegisterSingleton<FindWorksheetService, IFindWorksheet>();
        builder.RegisterSingleton<FindNamedRangeService, IFindNamedRange>();
        builder.RegisterSingleton<SafeExcelCalculatedObservable, ISafeExcelCalculatedObservable>();
        builder.RegisterSingleton<GetSelectedRowIndicesService, IGetSelectedRowIndices>();
        builder.RegisterSingleton<GetActiveSheetService, IGetActiveSheet>();
        builder.RegisterSingleton<GetXllPathService, IGetXllPathService>();
        // GetActiveWindowHandleService is listed with both IGetActiveWindowHandle and
        // ISetActiveWindowHandle. The side that sets the handle and the side that reads it go
        // through the same registration.
        builder.RegisterSingleton<GetActiveWindowHandleService, IGetActiveWindowHandle, ISetActiveWindowHandle>();
        // Calls Autofac directly, with no lifetime method. Autofac's default is instance per
        // dependency, so each resolve of IInvalidateRibbon constructs a new
        // InvalidateRibbonService.
        builder.RegisterType<InvalidateRibbonService>().As<IInvalidateRibbon>();
        builder.RegisterSingleton<GetExcelApplication, IGetExcelApplication>();
        builder.RegisterSingleton<IsWorkbookOpenService, IIsWorkbookOpen>();
        builder.RegisterSingleton<StubActiveFunctionsCountObservable, IActiveFunctionsCountObservable>();
        builder.RegisterSingleton<IsSaveInProgressObservable, IIsSaveInProgressObservable>();
        builder.RegisterPerDependency<IndicateLongExcelOperationScope, IIndicateLongExcelOperationScope>();
        builder.RegisterPerDependency<TemporarilyUnselectSelectedSheetsScope, ITemporarilyUnselectSelectedSheetsScope>();
        builder.RegisterPerDependency<ManualExcelCalculationScope, IManualExcelCalculationScope>();
        builder.RegisterPerDependency<StubSynchronousFunctionCalculationScope, ISynchronousFunctionCalculationScope>();
        builder.RegisterPerDependency<RestoreExcelSelectionScope, IRestoreExcelSelectionScope>();
        builder.RegisterSingleton<AddNamedReferenceToRangeService, IAddNamedReferenceToRange>();
        builder.RegisterSingleton<AddWorksheetService, IAddWorksheet>();
        builder.RegisterSingleton<CreateWorkbookService, ICreateWorkbook>();
        builder.RegisterSingleton<SanitizeWorksheetNameService, ISanitizeWorksheetName>();
        builder.RegisterSingleton<AreDynamicArraysSupportedService, IAreDynamicArraysSupported>();
        builder.RegisterSingleton<GetSpillInfoService, IGetSpillInfo>();
        builder.RegisterSingleton<IterateRangeValuesService, IIterateRangeValues>();
        // This check and the blank-only check below are singletons, while the predicate-based
        // check they sit beside is registered per dependency.
        builder.RegisterSingleton<DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank, IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank>();
        builder.RegisterSingleton<ExcelCalculatedObservable, IExcelCalculatedObservable>();
        builder.RegisterSingleton<ExcelRecalculateAllService, IExcelRecalculateAll>();
        builder.RegisterSingleton<FindNameService, IFindName>();
        builder.RegisterSingleton<GetAllWorkbookNamesService, IGetAllWorkbookNames>();
        builder.RegisterSingleton<GetFileAndWorksheetPartService, IGetFileAndWorksheetPart>();
        builder.RegisterSingleton<FixPivotTableSourceRangeReferencesInCopiedWorksheetService, IFixPivotTableSourceRangeReferencesInCopiedWorksheet>();
        // GetActiveWorkbookNameService is listed with both a getter and a setter interface. A
        // value written through ISetActiveWorkbookName is handled by the same registration that
        // IGetActiveWorkbookName reads from.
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
        builder.RegisterSingleton<IsActiveCellInsideTableService, IIsActiveCellInsideTable>();
        builder.RegisterSingleton<NotifyAboutNewHideZeroRangesBehaviour, INotifyAboutNewHideZeroRangesBehaviour>();
        builder.RegisterSingleton<RtdThrottleInterval, IRtdThrottleInterval>();
        builder.RegisterSingleton<SpecializeComException, ISpecializeComException>();
        builder.RegisterSingleton<UnhideAllRowsAndColumnsOnWorksheetService, IUnhideAllRowsAndColumnsOnWorksheet>();
        builder.RegisterSingleton<UnhideAllRowsOrColumnsService, IUnhideAllRowsOrColumns>();
        
        // Per dependency, unlike the DoesRangeOnlyContainBlankValues singleton on the next line.
        builder.RegisterPerDependency<DoesRangeOnlyContainValuesSatisfyingPredicate, IDoesRangeOnlyContainValuesSatisfyingPredicate>();
        builder.RegisterSingleton<DoesRangeOnlyContainBlankValues, IDoesRangeOnlyContainBlankValues>();
        // Open-generic registrations. Autofac closes ExcelScopeFactory over whatever type
        // arguments a consumer requests; for example, IExcelScopeFactory<X> is served by
        // ExcelScopeFactory<X>. Arity has to match, so the one-, two- and three-parameter forms
        // each need their own line. InstancePerDependency gives each resolve a new factory.
        builder.RegisterGeneric(typeof(ExcelScopeFactory<>)).As(typeof(IExcelScopeFactory<>)).InstancePerDependency();
        builder.RegisterGeneric(typeof(ExcelScopeFactory<,>)).As(typeof(IExcelScopeFactory<,>)).InstancePerDependency();
        builder.RegisterGeneric(typeof(ExcelScopeFactory<,,>)).As(typeof(IExcelScopeFactory<,,>)).InstancePerDependency();
        builder.RegisterSingleton<FindWorkbookService, IFindWorkbook>();
        builder.RegisterSingleton<NxFormulaHelper, IFormulaHelper>();
        builder.RegisterSingleton<UnquoteWorksheetNameService, IUnquoteWorksheetName>();
    }
    
    /// <summary>
    /// TemporaryDirectoryScope is the only per-dependency registration here; the path and filename
    /// services are singletons.
    /// </summary>
    private static void RegisterFilesystemServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<GetTalbeviaAppDataPath, IGetTalbeviaAppDataPath>();
        builder.RegisterSingleton<SanitizeFilenameService, ISanitizeFilename>();
        builder.RegisterSingleton<SelectFolderPathService, ISelectFolderPath>();
        builder.RegisterSingleton<IsWebDavOrSharePointPathService, IIsWebDavOrSharePointPath>();
        builder.RegisterSingleton<IsOneDrivePathService, IIsOneDrivePath>();
        builder.RegisterPerDependency<TemporaryDirectoryScope, ITemporaryDirectoryScope>();
    }
    
    /// <summary>
    /// GetAppVersionService is created by a lambda because its constructor takes a literal true
    /// alongside its IIsInsiderChannel dependency, and Autofac cannot supply a bare bool from the
    /// container. The lambda resolves IIsInsiderChannel from the context it receives.
    /// SingleInstance means the lambda runs once, on the first resolve of IGetAppVersion, and every
    /// later resolve gets that object.
    /// </summary>
    private static void RegisterVersionInformationServices(ContainerBuilder builder)
    {
        builder
            .Register(context => new GetAppVersionService(context.Resolve<IIsInsiderChannel>(), true))
            .As<IGetAppVersion>()
            .SingleInstance();

        // GetExcelVersionService is registered normally, with Autofac picking its constructor.
        builder.RegisterSingleton<GetExcelVersionService, IGetExcelVersion>();
    }
    
    /// <summary>
    /// All file input and output services in this group are singletons.
    /// </summary>
    private static void RegisterIoServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<DoesFileExistService, IDoesFileExist>();
        builder.RegisterSingleton<ValidateFileExistsService, IValidateFileExists>();
        builder.RegisterSingleton<ReadBytesFromZippedFileService, IReadBytesFromZippedFile>();
        builder.RegisterSingleton<DeleteFileService, IDeleteFile>();
        builder.RegisterSingleton<GetLastFileWriteTimeService, IGetLastFileWriteTime>();
    }
    
    /// <summary>
    /// HasLicensingSwitchService and GetAdvancedFeaturesAvailableService use
    /// RegisterPerConnectionScope, while
    /// EnsureAdvancedFeaturesAvailableForWorkbookConnectionsService and the license readers use
    /// RegisterSingleton.
    /// </summary>
    private static void RegisterLicensingServices(ContainerBuilder builder)
    {
        builder.RegisterPerConnectionScope<HasLicensingSwitchService, IHasLicensingSwitch>();
        builder.RegisterPerConnectionScope<GetAdvancedFeaturesAvailableService, IGetAdvancedFeaturesAvailable>();
        builder.RegisterSingleton<EnsureAdvancedFeaturesAvailableForWorkbookConnectionsService, IEnsureAdvancedFeaturesAvailableForWorkbookConnections>();
        builder.RegisterSingleton<LicenseToStatusConverter, ILicenseToStatusConverter>();
        builder.RegisterSingleton<ReadLicenseFromFileService, IReadLicenseFromFile>();
        builder.RegisterSingleton<LicenseProvider, ILicenseProvider>();
        builder.RegisterSingleton<LicenseStatusProvider, ILicenseStatusProvider>();
    }
    
    /// <summary>
    /// DebugLogger is the only registration in the logging group.
    /// </summary>
    private static void RegisterLoggingServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<DebugLogger, IDebugLogger>();
    }
    
    /// <summary>
    /// ConnectionScope is registered per dependency. ConnectionScopeResolver,
    /// GetConnectionScopeService and ResetConnectionScopeService beside it are singletons. The two
    /// managers at the top are the bindings for IWorkbookConnectionsManager and
    /// IWorkbookOptionsManager in this container.
    /// </summary>
    private static void RegisterConnectionServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<StubWorkbookConnectionsManager, IWorkbookConnectionsManager>();
        builder.RegisterSingleton<StubWorkbookOptionsManager, IWorkbookOptionsManager>();
        builder.RegisterSingleton<ResetConnectionScopeService, IResetConnectionScope>();
        builder.RegisterSingleton<ConfigureUriSettingsService, IConfigureUriSettings>();
        builder.RegisterPerDependency<ConnectionScope, IConnectionScope>();
        builder.RegisterSingleton<ConnectionScopeResolver, IConnectionScopeResolver>();
        builder.RegisterSingleton<GetLoadedConnectionsService, IGetLoadedConnections>();
        builder.RegisterSingleton<GetConnectionScopeService, IGetConnectionScope>();
        builder.RegisterSingleton<ClearConnectionCacheService, IClearConnectionCache>();
        builder.RegisterSingleton<WorkbookScopedStorageManager, IWorkbookScopedStorageManager>();
    }
    
    /// <summary>
    /// A mixed group. It includes the open-generic ITemplate registration, the per-dependency
    /// ReleaseComObjectScope, and RefreshCancellationManager, which uses
    /// RegisterPerConnectionScope.
    /// </summary>
    private static void RegisterKitchenSink(ContainerBuilder builder)
    {
        builder.RegisterSingleton<RibbonIconProvider, IRibbonIconProvider>();
        // As with ExcelScopeFactory, Autofac closes TemplateCore over the two type arguments a
        // consumer asks for: ITemplate<A, B> is served by TemplateCore<A, B>.
        // InstancePerDependency gives each resolve a new object.
        builder.RegisterGeneric(typeof(TemplateCore<,>)).As(typeof(ITemplate<,>)).InstancePerDependency();
        builder.RegisterSingleton<OpenUriService, IOpenUri>();
        builder.RegisterSingleton<WatchdogTimer, IWatchdogTimer>();
        builder.RegisterSingleton<DummyDisposable, IDummyDisposable>();
        builder.RegisterPerDependency<ReleaseComObjectScope, IReleaseComObjectScope>();
        builder.RegisterSingleton<GetAllCrossProductTuplesService, IGetAllCrossProductTuples>();
        builder.RegisterSingleton<GetWorkbookOptionsService, IGetWorkbookOptions>();
        builder.RegisterSingleton<CurrentMomentService, ICurrentMomentService>();
        builder.RegisterSingleton<SystemInformationService, ISystemInformation>();
        builder.RegisterSingleton<GetEnvironmentVariables, IGetEnvironmentVariables>();
        builder.RegisterSingleton<TalbeviaEnvironmentVariableManager, ITalbeviaEnvironmentVariableManager>();
        builder.RegisterSingleton<GetLowCollisionHashService, IGetLowCollisionHash>();
        builder.RegisterSingleton<FindConnectionService, IFindConnection>();
        // RefreshCancellationManager is the only type in this group registered with
        // RegisterPerConnectionScope.
        builder.RegisterPerConnectionScope<RefreshCancellationManager, IRefreshCancellationManager>();
        builder.RegisterSingleton<DisableWarningsContext, IDisableWarningsContext>();
        builder.RegisterSingleton<ShowDialogService, IShowDialog>();
        builder.RegisterSingleton<MessageDialogService, IMessageDialogService>();
        builder.RegisterSingleton<LongRunningProcessStarter, IStartLongRunningProcess>();
    }
    
    /// <summary>
    /// GentleProgressService and PrimaryProgressService are each listed with an event-source
    /// interface and an observable interface. Code raising progress and code watching it reach the
    /// same implementation registration. GentleProgressResetScope is per dependency.
    /// </summary>
    private static void RegisterProgressReporting(ContainerBuilder builder)
    {
        builder.RegisterSingleton<ThrottledGentleProgressObservableFactory, IThrottledGentleProgressObservableFactory>();
        builder.RegisterSingleton<GentleProgressService, IGentleProgressEventSource, IGentleProgressObservable>();
        builder.RegisterPerDependency<GentleProgressResetScope, IGentleProgressResetScope>();
        builder.RegisterSingleton<GentleProgressStatusBarRenderer, IGentleProgressStatusBarRenderer>();
        builder.RegisterSingleton<PrimaryProgressService, IPrimaryProgressEventSource, IPrimaryProgressObservable>();
    }
    
    /// <summary>
    /// RegistryKeyStorage is per dependency, so it is not shared as a singleton.
    /// </summary>
    private static void RegisterStorageServices(ContainerBuilder builder)
    {
        builder.RegisterPerDependency<RegistryKeyStorage, IRegistryKeyStorage>();
    }
    
    /// <summary>
    /// ApplyNxTemplateStyles is the implementation bound to IApplyTemplateStyles.
    /// </summary>
    private static void RegisterTemplateServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<IsSheetForTemplateTypeService, IIsSheetForTemplateType>();
        builder.RegisterSingleton<ApplyNxTemplateStyles, IApplyTemplateStyles>();
    }
    
    /// <summary>
    /// LongRunningProcessViewModel calls Autofac directly with no lifetime method, so under
    /// Autofac's default each resolve creates a new view model. MessageWithCheckboxViewModel gets
    /// the same per-resolve behaviour through RegisterPerDependency.
    /// </summary>
    private static void RegisterViewModelServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<AwaitableRelayCommandFactory, IAwaitableRelayCommandFactory>();
        builder.RegisterType<LongRunningProcessViewModel>().As<ILongRunningProcessViewModel>();
        builder.RegisterSingleton<PotentialLicenseUpsellingService, IPotentialLicenseUpselling>();
        builder.RegisterSingleton<NonThreadSafeMessageBoxService, INonThreadSafeShowMessageBox>();
        builder.RegisterSingleton<MessageBoxService, IMessageBoxService>();
        builder.RegisterPerDependency<MessageWithCheckboxViewModel, IMessageWithCheckboxViewModel>();
    }
    
    /// <summary>
    /// Each callback service is listed with two interfaces: one used to register VBA callbacks and
    /// one used to signal completion. Registration and notification go through the same
    /// implementation. VbaCallbackRequestListener uses RegisterPerConnectionScope.
    /// </summary>
    private static void RegisterVbaCallbackServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<InvokeVbaCallbacksService, IInvokeVbaCallbacks>();
        builder.RegisterSingleton<VbaRefreshCompleteCallbackService, IRegisterVbaRefreshCompleteCallback, INotifyVbaRefreshComplete>();
        builder.RegisterSingleton<VbaOperationCompleteCallbackService, IVbaOperationCompleteCallbackRegistry, INotifyOperationCompleted>();
        builder.RegisterPerConnectionScope<VbaCallbackRequestListener, IVbaCallbackRequestListener>();
    }
    
    /// <summary>
    /// VbaInteropHandler, InteropRequestHandler and PerWorkbookDistributionScope use
    /// RegisterPerConnectionScope, and the socket, server and backend services are singletons.
    /// </summary>
    private static void RegisterAddinCommunicationServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<WebSocketSettings, IWebSocketSettings>();
        builder.RegisterSingleton<WorkbookSocketListener, IWorkbookSocketListener>();
        builder.RegisterSingleton<TaskRunner, ITaskRunner>();
        builder.RegisterSingleton<EmbeddedWebSocketServer, IEmbeddedWebSocketServer>();
        builder.RegisterPerConnectionScope<VbaInteropHandler, IVbaInteropHandler>();
        builder.RegisterSingleton<PerWorkbookInteropBackend, IPerWorkbookInteropBackend>();
        builder.RegisterPerConnectionScope<InteropRequestHandler, IInteropRequestHandler>();
        // PerWorkbookDistributionScope is registered as its own concrete type rather than behind
        // an interface. Consumers must take the class itself as their constructor parameter.
        builder.RegisterPerConnectionScope<PerWorkbookDistributionScope, PerWorkbookDistributionScope>();
    }
    
    /// <summary>
    /// Both scheduled-distribution services are singletons.
    /// </summary>
    private static void RegisterCoreDistributionServices(ContainerBuilder builder)
    {
        builder.RegisterSingleton<ScheduledDistributionSettings, IScheduledDistributionSettings>();
        builder.RegisterSingleton<ScheduledDistributionRunStatusNotifier, IScheduledDistributionRunStatusNotifier>();
    }
}
