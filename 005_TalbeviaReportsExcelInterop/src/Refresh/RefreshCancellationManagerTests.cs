/*
 * Tests that the combined refresh token fires for each of its three triggers: Cancel, global
 * shutdown and Dispose. The mocked shutdown manager returns a token from a source the test owns,
 * so a test can fire shutdown directly. Each test starts a ten-second delay on the token, pulls
 * one trigger, and expects awaiting the delay to throw TaskCanceledException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.Moq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.Refresh
{
    [TestClass]
    public class RefreshCancellationManagerTests : AutoMockingTestsBase
    {
        private readonly RefreshCancellationManager _service;
        private readonly CancellationTokenSource _globalShutdownCancellationTokenSource = new CancellationTokenSource();
            
        public RefreshCancellationManagerTests()
        {
            // This must be set up before Create, so that the constructor links against this
            // test-owned token.
            Mocker.Mock<IShutdownCancellationManager>().Setup(x => x.Token).Returns(_globalShutdownCancellationTokenSource.Token);
            _service = Mocker.Create<RefreshCancellationManager>();
        }

        [TestMethod]
        public async Task Cancels_Upon_Cancel()
        {
            // Within a test run, the long delay can only end early if cancellation cuts it short.
            var task = Task.Delay(10_000, _service.Token);
            _service.Cancel();
            await Assert.ThrowsExceptionAsync<TaskCanceledException>(async () => await task);
        }

        [TestMethod]
        public async Task Cancels_When_Global_Shutdown_Signals()
        {
            var task = Task.Delay(10_000, _service.Token);
            _globalShutdownCancellationTokenSource.Cancel();
            await Assert.ThrowsExceptionAsync<TaskCanceledException>(async () => await task);
        }

        [TestMethod]
        public async Task Cancels_Upon_Dispose()
        {
            var task = Task.Delay(10_000, _service.Token);
            _service.Dispose();
            await Assert.ThrowsExceptionAsync<TaskCanceledException>(async () => await task);
        }
    }
}
