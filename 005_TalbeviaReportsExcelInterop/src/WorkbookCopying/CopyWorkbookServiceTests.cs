using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    [TestClass]
    public class CopyWorkbookServiceTests
    {
        [DataTestMethod]
        [DataRow(CopyWorkbookFormulasMode.RemoveTalbeviaFormulas, "=1+1")]
        [DataRow(CopyWorkbookFormulasMode.RemoveAllFormulas, "={2}")]
        public async Task CopyWorkbookAsync__Removing_Formulas__Saves_The_Copy_With_Values_In_Place_Of_Formulas_And_Closes_It(
            CopyWorkbookFormulasMode formulasMode, string expectedNonTalbeviaCell)
        {
            var targetPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            var application = new Mock<Application> { DefaultValue = DefaultValue.Mock };

            // The source is saved to a temporary file, which is opened as the copy.
            var source = new Mock<Workbook> { DefaultValue = DefaultValue.Mock };
            source.SetupGet(x => x.FullName).Returns(@"C:\Reports\Source.xlsx");
            string temporaryPath = null;
            source.Setup(x => x.SaveCopyAs(It.IsAny<object>())).Callback<object>(path => temporaryPath = (string)path);
            var copy = new Mock<Workbook> { DefaultValue = DefaultValue.Mock };
            application.GetterReturnsMock(x => x.Workbooks)
                .Setup(x => x.Open(It.Is<string>(path => path == temporaryPath), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                    It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>()))
                .Returns(copy.Object);

            // The copy's sheet holds a Talbevia formula (value 42) and a plain one (value 2).
            var sheet = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
            copy.GetterReturnsMock(x => x.Worksheets).SetupEnumerable(sheet.Object).Setup(x => x[1]).Returns(sheet.Object);
            var area = new Mock<Range>();
            sheet.GetterReturnsMock(x => x.UsedRange)
                .Setup(x => x.SpecialCells(XlCellType.xlCellTypeFormulas, Missing.Value)).ReturnsMock()
                .SetupGet(x => x.Areas).ReturnsMock().SetupEnumerable(new object[] { area.Object });
            var formulas = Matrix("=SI.BAL(\"1000\")", "=1+1");
            area.SetupGet(x => x.Formula2).Returns(formulas);
            area.SetupGet(x => x.Value2).Returns(Matrix(42.0, 2.0));
            var cell = new Mock<Ranges.GetSpillInfoServiceTests.IFakeRange>();
            cell.SetupGet(x => x.HasSpill).Returns(false);
            cell.SetupGet(x => x.HasArray).Returns(false);
            area.GetterReturnsMock(x => x.Cells).Setup(x => x[It.IsAny<object>(), It.IsAny<object>()]).Returns(cell.Object);

            // NX's connections manager looks for its sheet through Marshal.ReleaseComObject, which
            // throws on a managed object: it answers here as for a copy without that sheet.
            using var container = ContainerForTests.Build(application.Object,
                builder => builder.RegisterInstance(Mock.Of<IWorkbookConnectionsManager>()));
            await container.Resolve<ICopyWorkbook>().CopyWorkbookAsync(
                source.Object, new CopyWorkbookTarget(targetPath), false, formulasMode, Array.Empty<string>(), string.Empty);

            area.VerifySet(x => x.Formula2 = formulas, Times.Once());
            new[] { formulas[1, 1], formulas[1, 2] }.Should().Equal("={42}", expectedNonTalbeviaCell);
            copy.Verify(x => x.SaveAs(targetPath, XlFileFormat.xlOpenXMLWorkbook, It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                It.IsAny<object>(), XlSaveAsAccessMode.xlNoChange, It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(), It.IsAny<object>(),
                It.IsAny<object>()), Times.Once());
            copy.Verify(x => x.Close(false, It.IsAny<object>(), It.IsAny<object>()), Times.Once());
        }

        private static object[,] Matrix(params object[] row)
        {
            var matrix = (object[,])Array.CreateInstance(typeof(object), new[] { 1, row.Length }, new[] { 1, 1 });
            for (var column = 1; column <= row.Length; column++)
                matrix[1, column] = row[column - 1];
            return matrix;
        }
    }
}
