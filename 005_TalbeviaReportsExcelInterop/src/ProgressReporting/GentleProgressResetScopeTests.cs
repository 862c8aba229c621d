/*
 * Checks that disposing a GentleProgressResetScope reports an empty string once to its event
 * source, with the scope built by a loose auto-mocker.
 */
using Autofac;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    [TestClass]
    public class GentleProgressResetScopeTests : AutoMockingTestsBase
    {
        private readonly Mock<IGentleProgressEventSource> _eventSource;
        private readonly GentleProgressResetScope _service;

        public GentleProgressResetScopeTests()
            : base(null, MockBehavior.Loose)
        {
            // The mock is taken from Mocker before the scope is created, so that the created scope
            // can be given this mock as its event source.
            _eventSource = Mocker.Mock<IGentleProgressEventSource>();
            _service = Mocker.Create<GentleProgressResetScope>();
        }

        [TestMethod]
        public void Resets_Progress_To_Empty_String_Upon_Dispose()
        {
            _eventSource.VerifyOnceAfterAction(x => x.ReportProgress(string.Empty), () => _service.Dispose());
        }
    }
}
