using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using ExcelDna.Integration;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.NX.Tools;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// A distribution list run through the add-in's container on mocked Excel objects. Replaced
    /// host seams: the Excel application; Excel-DNA's main thread, dynamic arrays and the WPF
    /// dispatcher (the stand-in runs macro work inline, so every thread counts as main); the WPF
    /// progress dialog (runs the worker directly) and message box; the web peer's recalculation
    /// interceptor; the connections store (none, as in NX; its legacy-sheet lookup releases COM
    /// objects, which mocks are not). The licence gate runs for real and finds no connection.
    /// </summary>
    [TestClass]
    public class DistributionPipelineTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Mock<Application> _application = new Mock<Application> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Workbook> _workbook = new Mock<Workbook> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Workbook> _copy = new Mock<Workbook> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Worksheet> _list = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Worksheet> _data = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Sheets> _chosenTabs = new Mock<Sheets>();
        private readonly Mock<Range> _formulas = new Mock<Range> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<Range> _region = new Mock<Range>();
        private readonly Mock<IMessageBoxService> _messageBox = new Mock<IMessageBoxService>();
        private readonly Mock<IDistributionReportCalculationEventInterceptor> _interceptor = new Mock<IDistributionReportCalculationEventInterceptor>();
        private object[,] _rows;
        private string _overwrite = Resources.TemplateBoolYes;
        private IContainer _container;
        private IContainer _previousContainer;

        [TestInitialize]
        public void Initialize()
        {
            Directory.CreateDirectory(_folder);
            ExcelDnaHost.SetSupportsDynamicArrays(false);
            _previousContainer = ServiceLocator.Container;
            _container = ContainerForTests.Build(_application.Object, b =>
            {
                b.RegisterInstance(Mock.Of<IGetIsCurrentThreadMain>(x => x.IsCurrentThreadMain));
                var mainThread = new Mock<IDangerousRunOnMainThread>();
                mainThread.Setup(x => x.BeginInvoke(It.IsAny<Action>())).Callback((Action action) => Task.Run(action));
                b.RegisterInstance(mainThread.Object);
                b.RegisterInstance(Mock.Of<IWorkbookConnectionsManager>(x => x.GetLoadedConnections(It.IsAny<string>()) == Array.Empty<AcumaticaConnection>()));
                b.RegisterInstance(_messageBox.Object);
                b.RegisterInstance(_interceptor.Object);
            });
            ServiceLocator.Container = _container;

            _application.SetupGet(x => x.ActiveWorkbook).Returns(_workbook.Object);
            _application.Setup(x => x.Workbooks[It.IsAny<object>()]).Returns((Workbook)null);
            _workbook.SetupGet(x => x.Name).Returns("Report.xlsx");
            _workbook.SetupGet(x => x.FullName).Returns(Path.Combine(_folder, "Report.xlsx"));
            _workbook.SetupGet(x => x.ActiveSheet).Returns(_data.Object);
            foreach (var (sheet, name) in new[] { (_list, "Distribution"), (_data, "Data") })
            {
                sheet.SetupGet(x => x.Name).Returns(name);
                sheet.SetupGet(x => x.Parent).Returns(_workbook.Object);
                sheet.SetupGet(x => x.Visible).Returns(XlSheetVisibility.xlSheetVisible);
            }

            var sheets = new Mock<Sheets>().SetupEnumerable(_list.Object, _data.Object);
            _workbook.SetupGet(x => x.Sheets).Returns(sheets.Object);
            var worksheets = new Mock<Sheets>().SetupEnumerable(_list.Object, _data.Object);
            worksheets.Setup(x => x["Data"]).Returns(_data.Object);
            worksheets.Setup(x => x[It.Is<object>(o => o is object[])]).Returns(new Mock<Sheets>().Object);
            _workbook.SetupGet(x => x.Worksheets).Returns(worksheets.Object);
            _workbook.SetupGet(x => x.Names).Returns(new Mock<Names>().SetupEnumerable(Name("Region", _workbook.Object, _region.Object)).Object);

            // Sheets.Copy of the chosen tabs makes a new active workbook holding them.
            _chosenTabs.Setup(x => x.Copy(It.IsAny<object>(), It.IsAny<object>()))
                .Callback(() => _application.SetupGet(x => x.ActiveWorkbook).Returns(_copy.Object));
            sheets.Setup(x => x[It.Is<object>(o => o is string[])]).Returns(_chosenTabs.Object);
            var copiedData = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
            copiedData.SetupGet(x => x.Name).Returns("Data");
            copiedData.SetupGet(x => x.UsedRange).Returns(Mock.Of<Range>(r => r.SpecialCells(XlCellType.xlCellTypeFormulas, It.IsAny<object>()) == _formulas.Object));
            foreach (var sheet in new[] { _list, _data, copiedData })
            {
                sheet.Setup(x => x.PivotTables(It.IsAny<object>())).Returns(Array.Empty<object>());
            }

            var copiedWorksheets = new Mock<Sheets>().SetupEnumerable(copiedData.Object);
            copiedWorksheets.Setup(x => x[1]).Returns(copiedData.Object);
            _copy.SetupGet(x => x.Worksheets).Returns(copiedWorksheets.Object);
            _copy.SetupGet(x => x.Names).Returns(new Mock<Names>().SetupEnumerable().Object);
            _formulas.SetupGet(x => x.Areas).Returns(new Mock<Areas>().SetupEnumerable(new object[] { _formulas.Object }).Object);
            _formulas.Setup(x => x.Cells[It.IsAny<object>(), It.IsAny<object>()]).Returns(new Mock<Range>().Object);
            _formulas.SetupGet(x => x.Formula2).Returns(Matrix("=SI.BALANCE(\"1000\")", "=A1*2"));
            _formulas.SetupGet(x => x.Value2).Returns(Matrix(42.0, 84.0));

            SetupListSheet();
        }

        [TestCleanup]
        public void Cleanup()
        {
            ServiceLocator.Container = _previousContainer;
            _container.Dispose();
            ExcelDnaHost.SetSupportsDynamicArrays(true);
            Directory.Delete(_folder, true);
        }

        [TestMethod]
        public async Task ProcessAllOnWorksheetAsync__Saves_Copy_Without_Talbevia_Formulas__Exports_Pdf__Skips_Blank_Format_Row()
        {
            _rows = Rows(
                Row(Resources.DistributionFormatExcelRemoveTalbevia, "North.xlsx", "Data", _folder, "North"),
                Row(Resources.DistributionFormatPDF, "North", "Data", _folder, "North"),
                Row(null, "Page break", null, null, null));

            await _container.Resolve<IDistributionTemplateManager>().ProcessAllOnWorksheetAsync(_list.Object);

            // The Talbevia formula is replaced by its value; the plain formula stays.
            _formulas.VerifySet(x => x.Formula2 = It.Is<object[,]>(f => Equals(f[1, 1], "={42}") && Equals(f[1, 2], "=A1*2")), Times.Once());
            _copy.Verify(x => x.SaveAs(Path.Combine(_folder, "North.xlsx"), XlFileFormat.xlOpenXMLWorkbook, It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), XlSaveAsAccessMode.xlNoChange, It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>()), Times.Once());
            _interceptor.VerifyOnce(x => x.HandleWorkbookCopy(_workbook.Object, Path.Combine(_folder, "North.xlsx"), ExcelInterop.WorkbookCopying.CopyWorkbookFormulasMode.RemoveTalbeviaFormulas, It.IsAny<string>()));
            _data.Verify(x => x.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, Path.Combine(_folder, "North.pdf"), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>()), Times.Once());
            // Each exporting row sets the parameter; the blank-Format row does nothing.
            _region.VerifySet(x => x.Value2 = "'North", Times.Exactly(2));
            _interceptor.VerifyOnce(x => x.RefreshWorkbook("Report.xlsx", It.IsAny<System.Threading.CancellationToken>()));
            _workbook.VerifyOnce(x => x.Save());
            _messageBox.VerifyOnce(x => x.ShowOrScheduleInfo(Resources.DistributionCompleted, Resources.DistributionSuccesful));
        }

        [TestMethod]
        public async Task ProcessAllOnWorksheetAsync__Invalid_Row__Stops_Before_Anything_Is_Written()
        {
            var cases = new (object[,] Rows, string Overwrite, Func<Exception, bool> IsExpected)[]
            {
                (Rows(Row(Resources.DistributionFormatPDF, "North.xlsx", "Data", _folder, "North")), Resources.TemplateBoolYes,
                    e => e is DistributionInvalidExtensionException),
                (Rows(Row(Resources.DistributionFormatExcel, "North.xlsx", "Data", _folder, "North")), Resources.TemplateBoolNo,
                    e => e is DistributionOverwriteNotEnabledException),
                (Rows(Row(Resources.DistributionFormatExcel, "North.xlsx", "Nope", _folder, "North")), Resources.TemplateBoolYes,
                    e => e is DistributionListValidationException && e.Message.Contains(Resources.DistributionInvalidTab.Format("Nope"))),
            };
            File.WriteAllText(Path.Combine(_folder, "North.xlsx"), "existing");

            foreach (var (rows, overwrite, isExpected) in cases)
            {
                (_rows, _overwrite) = (rows, overwrite);

                Func<Task> run = () => _container.Resolve<IDistributionTemplateManager>().ProcessAllOnWorksheetAsync(_list.Object);

                (await run.Should().ThrowAsync<Exception>()).Which.Should().Match<Exception>(e => isExpected(e));
            }

            _region.VerifySet(x => x.Value2 = It.IsAny<object>(), Times.Never());
            _chosenTabs.Verify(x => x.Copy(It.IsAny<object>(), It.IsAny<object>()), Times.Never());
            _data.Verify(x => x.ExportAsFixedFormat(It.IsAny<XlFixedFormatType>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>()), Times.Never());
            _messageBox.VerifyNoOtherCalls();
            File.ReadAllText(Path.Combine(_folder, "North.xlsx")).Should().Be("existing");
        }

        private void SetupListSheet()
        {
            foreach (var (name, value) in new (string, Func<object>)[] { ("Overwrite", () => _overwrite), ("EmailSendingOptions", () => Resources.DistributionDeliverySaveDraft), ("ShouldRefreshWorkbook", () => Resources.TemplateBoolYes), ("ShouldRefreshPivotTables", () => Resources.TemplateBoolNo) })
            {
                var cell = new Mock<Range>();
                cell.SetupGet(x => x.Value2).Returns(value);
                _list.Setup(x => x[name, It.IsAny<object>()]).Returns(cell.Object);
            }

            _list.SetupGet(x => x.Names).Returns(new Mock<Names>().SetupEnumerable(Name("TemplateName", _list.Object, null, "=\"DistributionTemplate\"")).Object);
            var columnList = new[] { "DetailFormat", "DetailFileName", "DetailTabSelection", "DetailPath", "Region" }.Select(name =>
            {
                var column = new Mock<ListColumn>();
                column.SetupGet(x => x.Range.Name).Returns(Name(name, null, null));
                return column.Object;
            }).ToArray();
            var columns = new Mock<ListColumns>().SetupEnumerable(columnList);
            for (var i = 1; i <= columnList.Length; i++)
            {
                columns.Setup(x => x[i]).Returns(columnList[i - 1]);
            }

            var table = new Mock<ListObject>();
            table.SetupGet(x => x.ListColumns).Returns(columns.Object);
            table.SetupGet(x => x.DataBodyRange.Row).Returns(10);
            // Range.Value, read with its optional data type left out.
            table.SetupGet(x => x.DataBodyRange.Value).Returns(() => _rows);
            _list.Setup(x => x.ListObjects["Detail"]).Returns(table.Object);
        }

        private static Name Name(string name, object parent, Range refersTo, string value = null)
        {
            var result = new Mock<Name>();
            result.SetupGet(x => x.Name).Returns(name);
            result.SetupGet(x => x.Parent).Returns(parent);
            result.SetupGet(x => x.RefersToRange).Returns(refersTo);
            result.SetupGet(x => x.Value).Returns(value);
            return result.Object;
        }

        private static object[] Row(params object[] cells) => cells;

        private static object[,] Rows(params object[][] rows)
        {
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { rows.Length, rows[0].Length }, new[] { 1, 1 });
            for (var i = 0; i < rows.Length; i++)
                for (var j = 0; j < rows[i].Length; j++)
                    result[i + 1, j + 1] = rows[i][j];
            return result;
        }

        private static object[,] Matrix(params object[] cells) => Rows(cells);
    }
}
