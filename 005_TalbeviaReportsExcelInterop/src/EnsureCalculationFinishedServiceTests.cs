/*
 * Tests EnsureCalculationFinishedService through the auto-mocker. By default code is not running
 * from VBA, the calculation stream emits false once, and both context switches return an
 * ImmediateAwaiter, so EnsureAsync gets past its wait at once. Each test overrides one default,
 * then checks whether the stream was read and whether RTD was refreshed.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Moq.Sequences;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop;

[TestClass]
public class EnsureCalculationFinishedServiceTests : AutoMockingTestsBase
{
    private readonly Mock<IIsVbaExecutionContext> _isVbaExecutionContext;
    private readonly Mock<IIsCalculationInProgressObservable> _isCalculationInProgressObservable;
    private readonly Mock<IRefreshRtdAndGiveFunctionsChanceToReturnValueService> _refreshRtdService;
    private readonly EnsureCalculationFinishedService _service;

    public EnsureCalculationFinishedServiceTests()
    {
        _isVbaExecutionContext = Mocker.Mock<IIsVbaExecutionContext>();
        // Default false, so the early return for VBA context is skipped unless a test opts in.
        _isVbaExecutionContext.SetupGet(x => x.IsVbaOriginatedTalbeviaCodeRunningSomewhere).Returns(false);
            
        _isCalculationInProgressObservable = Mocker.Mock<IIsCalculationInProgressObservable>();
        // Observable.Return(false) lets the wait for a not-in-progress value finish on its first
        // item.
        _isCalculationInProgressObservable.SetupGet(x => x.IsCalculationInProgress).Returns(Observable.Return(false));
            
        _refreshRtdService = Mocker.Mock<IRefreshRtdAndGiveFunctionsChanceToReturnValueService>();

        // Awaiting either switch does not need Excel's macro context or a real background thread.
        Mocker
            .Mock<ISwitchToMacroContext>()
            .Setup(x => x.YieldAsync())
            .Returns(new ImmediateAwaiter());

        Mocker
            .Mock<ISwitchToBackgroundThread>()
            .Setup(x => x.SwitchAsync())
            .Returns(new ImmediateAwaiter());

        _service = Mocker.Create<EnsureCalculationFinishedService>();
    }
        
    [TestMethod]
    public async Task Does_Not_Do_Anything_In_Vba_Execution_Context()
    {
        _isVbaExecutionContext.SetupGet(x => x.IsVbaOriginatedTalbeviaCodeRunningSomewhere).Returns(true);
        await _service.EnsureAsync(RtdRefreshBehavior.Refresh, CancellationToken.None);

        // Never, because the VBA check returns before any wait on calculation.
        _isCalculationInProgressObservable.VerifyGet(x => x.IsCalculationInProgress, Times.Never);
    }
        
    [TestMethod]
    public async Task Awaits_Calculation_In_Progress()
    {
        await _service.EnsureAsync(RtdRefreshBehavior.Refresh, CancellationToken.None);

        // Once, since a single pass through the loop reads the stream one time.
        _isCalculationInProgressObservable.VerifyGet(x => x.IsCalculationInProgress, Times.Once);
    }

    [TestMethod]
    public async Task When_Rtd_Behaviour_Is_Refresh__Refreshes_Rtd()
    {
        using var _ = Sequence.Create();

        await _service.EnsureAsync(RtdRefreshBehavior.Refresh, CancellationToken.None);
        // The token given to EnsureAsync is the one passed to RefreshAsync.
        _refreshRtdService.VerifyOnce(x => x.RefreshAsync(CancellationToken.None));
    }
        
    [TestMethod]
    public async Task When_Rtd_Behaviour_Is_Do_Not_Refresh__Does_Not_Refresh_Rtd()
    {
        await _service.EnsureAsync(RtdRefreshBehavior.DoNotRefresh, CancellationToken.None);
            
        // DoNotRefresh returns right after the calculation wait, before the refresh can be
        // reached.
        _refreshRtdService.Verify(x => x.RefreshAsync(It.IsAny<CancellationToken>()), Times.Never);
    }
}
