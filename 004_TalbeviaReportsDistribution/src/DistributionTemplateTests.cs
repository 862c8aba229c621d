using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Tests;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// The distribution list template as the add-in builds it (the container's template factory):
    /// written to a sheet, validated and read back.
    /// </summary>
    [TestClass]
    public class DistributionTemplateTests
    {
        [TestInitialize]
        public void Initialize() => ServiceLocator.Container = ContainerForTests.Build(new Mock<Application> { DefaultValue = DefaultValue.Mock }.Object);

        [TestCleanup]
        public void Cleanup()
        {
            ServiceLocator.Container.Dispose();
            ServiceLocator.Container = null;
        }

        [TestMethod]
        public async Task WriteTemplateAsync__Names_The_Header_Cells_And_The_Detail_Table_Columns()
        {
            var sheet = new Mock<Worksheet> { DefaultValue = DefaultValue.Mock };
            sheet.Setup(x => x.Cells[It.IsAny<object>(), It.IsAny<object>()]).Returns(() => AnyRange());
            var table = sheet.Setup(x => x.ListObjects.Add(XlListObjectSourceType.xlSrcRange, It.IsAny<object>(), It.IsAny<object>(), XlYesNoGuess.xlYes,
                It.IsAny<object>(), It.IsAny<object>())).ReturnsMock();
            table.DefaultValue = DefaultValue.Mock;
            table.Setup(x => x.ListColumns[It.IsAny<object>()]).Returns(() => Mock.Of<ListColumn>(x => x.Range == AnyRange() && x.DataBodyRange == AnyRange()));

            await Template(sheet.Object).WriteTemplateAsync();

            // The names are how validation and reading find the fields again, the detail ones in
            // the table's column order.
            Mock.Get(sheet.Object.Names).Invocations.Where(x => x.Method.Name == "Add").Select(x => x.Arguments[0]).Should().Equal(
                "TemplateName", "Overwrite", "EmailSendingOptions", "ShouldRefreshWorkbook", "ShouldRefreshPivotTables",
                "DetailFormat", "DetailFileName", "DetailTabSelection", "DetailPath", "DetailEmailTo", "DetailEmailSubject",
                "DetailEmailBody", "DetailPassword", "DetailEmailAttachments");
            Mock.Get(sheet.Object.Names).Verify(x => x.Add("TemplateName", "DistributionTemplate", false, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing));
            table.VerifySet(x => x.Name = "Detail");
        }

        [TestMethod]
        public void ReadData__Reads_The_Header_Values_And_The_Detail_Rows_That_Hold_Data()
        {
            var sheet = ListSheet(new object[,] { { "Excel", "Report", "Sheet1" }, { null, " ", null } }, "Format", "FileName", "TabSelection");
            sheet.Setup(x => x["Overwrite", Type.Missing]).Returns(Cell(Resources.TemplateBoolYes));
            sheet.Setup(x => x["EmailSendingOptions", Type.Missing]).Returns(Cell("Send"));

            var data = Template(sheet.Object).ReadData();

            data.Header.Overwrite.Should().BeTrue();
            data.Header.EmailSendingOptions.Should().Be("Send");
            data.Header.ShouldRefreshWorkbook.Should().BeNull();
            data.Detail.Should().ContainSingle().Which.Should().BeEquivalentTo(
                new { Format = "Excel", FileName = "Report", TabSelection = "Sheet1", Path = string.Empty });
        }

        [TestMethod]
        public async Task ValidateTemplateAsync__A_Required_Detail_Column_Is_Missing__Returns_A_Schema_Error_For_It()
        {
            var sheet = ListSheet(new object[,] { { "Excel", "Report" } }, "Format", "FileName");

            var errors = await Template(sheet.Object).ValidateTemplateAsync(null);

            errors.Should().ContainSingle().Which.Should().BeEquivalentTo(new
            {
                Message = "The column Tab selection was not found in the Excel Template.",
                IsTemplateSchemaRelated = true,
            });
        }

        private static IDistributionTemplate Template(Worksheet sheet) =>
            ServiceLocator.Container.Resolve<Func<Worksheet, IReadOnlyCollection<int>, IDistributionTemplate>>()(sheet, null);

        /// <summary>
        /// A distribution list sheet: its template name, and its Detail table with named columns
        /// holding the rows.
        /// </summary>
        private static Mock<Worksheet> ListSheet(object[,] rows, params string[] columnNames)
        {
            var sheet = new Mock<Worksheet>();
            var templateName = Mock.Of<Name>(x => x.Name == "List!TemplateName" && x.Value == "=\"DistributionTemplate\"");
            sheet.SetupGet(x => x.Names).Returns(new Mock<Names>().SetupEnumerable(templateName).Object);
            var columns = columnNames.Select(columnName =>
            {
                var range = new Mock<Range>();
                range.SetupGet(x => x.Name).Returns(Mock.Of<Name>(x => x.Name == "List!Detail" + columnName));
                return Mock.Of<ListColumn>(x => x.Range == range.Object);
            }).ToArray();
            var listColumns = new Mock<ListColumns>().SetupEnumerable(columns);
            listColumns.Setup(x => x[It.IsAny<object>()]).Returns((object index) => columns[(int)index - 1]);
            var table = sheet.Setup(x => x.ListObjects["Detail"]).ReturnsMock();
            table.SetupGet(x => x.ListColumns).Returns(listColumns.Object);
            // Range.Value, read with its optional data type left out.
            var body = table.GetterReturnsMock(x => x.DataBodyRange);
            body.SetupGet(x => x.Value).Returns(OneBased(rows));
            body.SetupGet(x => x.Row).Returns(8);
            return sheet;
        }

        /// <summary>A range whose members and cells are ranges again.</summary>
        private static Range AnyRange()
        {
            var range = new Mock<Range> { DefaultValue = DefaultValue.Mock };
            range.Setup(x => x.Cells[It.IsAny<object>(), It.IsAny<object>()]).Returns(() => AnyRange());
            return range.Object;
        }

        private static Range Cell(object value)
        {
            var cell = new Mock<Range>();
            cell.SetupGet(x => x.Value2).Returns(value);
            return cell.Object;
        }

        private static object[,] OneBased(object[,] rows)
        {
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { rows.GetLength(0), rows.GetLength(1) }, new[] { 1, 1 });
            for (var row = 0; row < rows.GetLength(0); row++)
                for (var column = 0; column < rows.GetLength(1); column++)
                    result[row + 1, column + 1] = rows[row, column];
            return result;
        }
    }
}
