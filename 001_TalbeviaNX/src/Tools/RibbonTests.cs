using System.Threading.Tasks;
using ExcelDna.Integration.CustomUI;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.NX.Tests;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.NX.Tools
{
    [TestClass]
    public class RibbonTests
    {
        private static IRibbonControl Control(string id, string? tag = null) =>
            Mock.Of<IRibbonControl>(x => x.Id == id && x.Tag == tag);

        [TestMethod, Timeout(30000)]
        public async Task Getters__Name_Labels_Image_And_Enabled_From_Active_Workbook_And_Template_Sheet()
        {
            using var host = new NxHostForTests();
            await host.StartAsInAutoOpen();
            var ribbon = new Ribbon();

            ribbon.GetRibbonName(Control("Tab")).Should().Be("Talbevia NX Distribution");
            ribbon.GetLocalizedLabel(Control("UnhideAllButton")).Should().Be("Unhide All");
            ribbon.GetLocalizedLabelWithoutOrdinal(Control("UnhideAllButton2")).Should().Be("Unhide All");
            // The resources hold no RibbonIcon images: Excel gets none.
            ribbon.GetImage(Control("UnhideAllButton")).Should().BeNull();

            host.Application.SetupGet(x => x.ActiveWorkbook).Returns((Workbook)null!);
            (await host.OnMainThread(() => ribbon.GetEnabledWorkbookOpen(Control("Distribute")))).Should().BeFalse();

            var sheet = new Mock<Worksheet>();
            var templateName = Mock.Of<Name>(x => x.Name == "TemplateName" && x.Value == "=\"Distribution\"");
            sheet.Setup(x => x.Names.GetEnumerator()).Returns(() => new[] { templateName }.GetEnumerator());
            host.Application.SetupGet(x => x.ActiveWorkbook).Returns(host.OpenWorkbook("Book1.xlsx").Object);
            host.Application.SetupGet(x => x.ActiveSheet).Returns(sheet.Object);
            (await host.OnMainThread(() => (
                ribbon.GetEnabledWorkbookOpen(Control("Distribute")),
                ribbon.GetEnabledWorkbookOpenAndTemplateSheetSelected(Control("Distribute", "Distribution")),
                ribbon.GetEnabledWorkbookOpenAndTemplateSheetSelected(Control("Distribute", "Other")))))
                .Should().Be((true, true, false));
            var untagged = host.OnMainThread(() => ribbon.GetEnabledWorkbookOpenAndTemplateSheetSelected(Control("Distribute")));
            (await untagged.ContinueWith(t => t.Exception!.InnerException)).Should().BeOfType<RibbonControlTagIsNotSetException>();
        }
    }
}
