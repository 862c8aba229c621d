using System.Net.WebSockets;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.NX.Tests;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core.Versioning;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.NX.Tools
{
    [TestClass]
    public class AppEventsSinkTests
    {
        /// <summary>A request the back end answers at once: the folder dialog is cancelled.</summary>
        private const string InsertFolderPathRequest =
            "{\"requestId\":\"r1\",\"isoTimestamp\":\"2024-05-01T10:00:00Z\",\"command\":\"insertFolderPath\",\"status\":\"initial\"}";

        [TestMethod, Timeout(60000)]
        public async Task Open_SaveAs_Close__Start_Move_And_Stop_The_Workbook_Back_End__Peer_Gets_Tools_Version()
        {
            var peer = new NxPeerForTests();
            using var host = new NxHostForTests(b =>
            {
                b.RegisterInstance(peer).As<IWorkbookSocketListener>();
                b.RegisterInstance(Mock.Of<ISelectFolderPath>()).As<ISelectFolderPath>();
            });
            await host.StartAsInAutoOpen();
            var version = NxHostForTests.Resolve<IGetAppVersion>().VersionWithBitness;
            var workbook = host.OpenWorkbook("Report.xlsx");

            await host.OnMainThread(() => host.Events!.WorkbookOpen(workbook.Object));
            var socket = peer.Connect("Report.xlsx");
            (await socket.ReceiveAsync()).Should().Be($"{{\"version\":\"{version}\"}}");
            socket.Send(InsertFolderPathRequest);
            (await socket.ReceiveAsync()).Should().Contain("\"requestId\":\"r1\"").And.Contain("\"status\":\"inProgress\"");

            // Save As: the old name's back end stops and its socket closes; the new name's starts.
            host.SetWorkbookName(workbook, "Final.xlsx");
            await host.OnMainThread(() => host.Events!.WorkbookAfterSave(workbook.Object, true));
            await NxHostForTests.Eventually(() => socket.State == WebSocketState.Closed);
            var renamed = peer.Connect("Final.xlsx");
            (await renamed.ReceiveAsync()).Should().Be($"{{\"version\":\"{version}\"}}");
            renamed.Send(InsertFolderPathRequest);
            (await renamed.ReceiveAsync()).Should().Contain("\"status\":\"inProgress\"");
            (await renamed.ReceiveAsync()).Should().Contain("\"status\":\"success\"");

            await host.OnMainThread(() => { var cancel = false; host.Events!.WorkbookBeforeClose(workbook.Object, ref cancel); });
            renamed.Send(InsertFolderPathRequest);
            (await renamed.ReceivesNothingWithin(System.TimeSpan.FromSeconds(1))).Should().BeTrue();
        }
    }
}
