using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.NX.Tests;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.NX.Interop
{
    [TestClass]
    public class InteropRequestHandlerTests
    {
        private readonly NxPeerForTests _peer = new();
        private readonly Mock<ISelectFolderPath> _folderDialog = new();
        private NxHostForTests _host = null!;

        [TestInitialize]
        public async Task Initialize()
        {
            _host = new NxHostForTests(b =>
            {
                b.RegisterInstance(_peer).As<IWorkbookSocketListener>();
                b.RegisterInstance(_folderDialog.Object).As<ISelectFolderPath>();
            });
            await _host.StartAsInAutoOpen();
        }

        [TestCleanup]
        public void Cleanup()
        {
            _host.Dispose();
            Environment.SetEnvironmentVariable("TALBEVIA_DISTRIBUTION_LIST", null);
        }

        private static string Request(string id, string command) =>
            $"{{\"requestId\":\"{id}\",\"isoTimestamp\":\"2024-05-01T10:00:00Z\",\"command\":\"{command}\",\"status\":\"initial\"}}";

        [TestMethod, Timeout(60000)]
        public async Task InsertFolderPath__Chosen_Folder_Goes_Into_Active_Cell__Answers_InProgress_Then_Success()
        {
            _folderDialog.Setup(x => x.SelectFolderPath()).Returns("/reports/out");
            var cell = new Mock<Range>();
            cell.SetupProperty(x => x.Value);
            _host.Application.SetupGet(x => x.ActiveCell).Returns(cell.Object);
            var socket = await _host.OpenAndConnect(_peer, _host.OpenWorkbook("Report.xlsx"));

            socket.Send(Request("r7", "insertFolderPath"));

            (await socket.ReceiveAsync()).Should().Contain("\"requestId\":\"r7\"").And.Contain("\"status\":\"inProgress\"");
            (await socket.ReceiveAsync()).Should().Contain("\"requestId\":\"r7\"").And.Contain("\"status\":\"success\"");
            ((object)cell.Object.Value).Should().Be("/reports/out");
        }

        [TestMethod, Timeout(60000)]
        public async Task Scheduled_Run__Sends_The_List_From_The_Environment__Reports_A_Missing_List_Sheet__Closes_Without_Saving_And_Quits()
        {
            Environment.SetEnvironmentVariable("TALBEVIA_DISTRIBUTION_LIST", "Monthly");
            var workbook = _host.OpenWorkbook("Report.xlsx");
            _host.Application.SetupGet(x => x.ActiveWorkbook).Returns(workbook.Object);

            var socket = await _host.OpenAndConnect(_peer, workbook);

            (await socket.ReceiveAsync()).Should().Be("{\"distributionListName\":\"Monthly\"}");
            _host.Application.VerifySet(x => x.WindowState = XlWindowState.xlMinimized);
            socket.Send(Request("s1", "distributeAll"));
            (await socket.ReceiveAsync()).Should().Contain("\"status\":\"inProgress\"");
            (await socket.ReceiveAsync()).Should().Contain("\"requestId\":\"s1\"").And.Contain("\"status\":\"failure\"").And.Contain("Monthly");
            await NxHostForTests.Eventually(() => _host.Application.Invocations.Count(i => i.Method.Name == "Quit") == 1);
            workbook.Verify(x => x.Close(false, It.IsAny<object>(), It.IsAny<object>()));
        }
    }
}
