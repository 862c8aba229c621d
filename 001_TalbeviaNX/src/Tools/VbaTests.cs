using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.NX.Tests;
using Talbevia.NX.Tools.Communication;

namespace Talbevia.NX.Tools
{
    [TestClass]
    public class VbaTests
    {
        private readonly NxPeerForTests _peer = new();
        private NxHostForTests _host = null!;

        [TestInitialize]
        public async Task Initialize()
        {
            _host = new NxHostForTests(b => b.RegisterInstance(_peer).As<IWorkbookSocketListener>());
            await _host.StartAsInAutoOpen();
        }

        [TestCleanup]
        public void Cleanup() => _host.Dispose();

        [TestMethod, Timeout(60000)]
        public async Task CopyWorkbookWithoutFormulas__Sends_Command_With_Target_Path__Returns_Once_The_Peer_Replies()
        {
            var socket = await _host.OpenAndConnect(_peer, _host.OpenWorkbook("Report.xlsx"));

            var call = _host.OnMainThread(() => new Vba().CopyWorkbookWithoutFormulas("/out/copy.xlsx"));

            (await socket.ReceiveAsync()).Should().Be(
                "{\"command\":\"copyWorkbookWithoutFormulas\",\"shouldSignalUponCompletion\":true,\"sheetNameOrRangeAddress\":\"/out/copy.xlsx\"}");
            await Task.Delay(300);
            call.Exception.Should().BeNull();
            call.IsCompleted.Should().BeFalse("the macro waits for the peer's reply");
            socket.Send("{\"command\":\"copyWorkbookWithoutFormulas\",\"result\":\"done\"}");
            await call;
        }

        [TestMethod, Timeout(60000)]
        public async Task RefreshComplete_Callback_Added_Before_Workbook_Open__Peer_Signal_Runs_The_Macro()
        {
            var workbook = _host.OpenWorkbook("Report.xlsx");
            await _host.OnMainThread(() => _host.Events!.WorkbookActivate(workbook.Object));
            var arguments = new object[] { "Sheet1" };
            // A Workbook_Open macro runs before Excel's open event reaches the add-in.
            await _host.OnMainThread(() => new Vba().AddRefreshCompleteCallback(workbook.Object, "OnRefreshed", ref arguments));
            var socket = await _host.OpenAndConnect(_peer, workbook);

            socket.Send("{\"type\":\"onRefreshComplete\"}");

            await NxHostForTests.Eventually(() => _host.Application.Invocations.Any(i => i.Method.Name == "Run"));
            var run = _host.Application.Invocations.Single(i => i.Method.Name == "Run");
            run.Arguments.Take(2).Should().Equal("'Report.xlsx'!OnRefreshed", "Sheet1");
        }
    }
}
