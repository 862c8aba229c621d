using System.Linq;
using ExcelDna.Integration;
using FluentAssertions;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    /// <summary>
    /// TEXTSPLIT, COLLATE and UNIQUEBYPATTERN typed into cells of the Excel stand-in (they
    /// need no connection); their arrays spill, or, where Excel has no dynamic arrays, the
    /// add-in's resizer enters them again as array formulas as large as the result.
    /// </summary>
    [TestClass]
    public class TextFunctionsTests
    {
        private ReportsHostForTests _host;

        private Worksheet Sheet => (Worksheet)_host.Application.ActiveWorkbook.Worksheets[1];

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            ExcelDnaHost.SetSupportsDynamicArrays(true);
        }

        [TestMethod]
        public void TEXTSPLIT_Splits_At_The_Delimiter__Text_In_Brackets_Is_A_JSON_Array__The_Row_Spills()
        {
            _host = new ReportsHostForTests();
            _host.Run("set Sheet1!A1 =TEXTSPLIT(\"10,20,,30\",\",\")", "set Sheet1!A2 =TEXTSPLIT(\"[\"\"x,y\"\",2,null]\",\";\")",
                "print Sheet1!A1:E2");

            _host.Printed().Should().EndWith(new[] { "10\t20\t\t30\t", "x,y\t2\t\t\t" });
            // Excel spills it: no array formula is entered over the cells.
            ((bool)Sheet.Range["A1"].HasArray).Should().BeFalse();
        }

        [TestMethod]
        public void COLLATE_Puts_Ranges_And_Cells_Under_One_Another__Blank_Ranges_Left_Out()
        {
            _host = new ReportsHostForTests();
            _host.Run("set Sheet1!A1 1000", "set Sheet1!B1 CASH", "set Sheet1!A2 2000", "set Sheet1!C1 3000",
                "set Sheet1!E1 =COLLATE(A1:B2,X1:X5,C1,A2,C1)", "print Sheet1!E1:F5",
                "set Sheet1!H1 =COLLATE(X1:X5)", "print Sheet1!H1");

            _host.Printed().Should().EndWith(new[] { "1000\tCASH", "2000\t", "3000\t", "2000\t", "3000\t", "#N/A" });
        }

        [TestMethod]
        public void UNIQUEBYPATTERN_Keeps_The_Marked_Characters_Of_The_Given_Column__Rows_Then_Unique()
        {
            _host = new ReportsHostForTests();
            _host.Run("set Sheet1!A1 x", "set Sheet1!B1 10-100", "set Sheet1!A2 x", "set Sheet1!B2 10-200", "set Sheet1!A3 y", "set Sheet1!B3 10-300",
                "set Sheet1!D1 =UNIQUEBYPATTERN(A1:B3,\"##-?##\",2)", "print Sheet1!D1:E3");

            _host.Printed().Should().EndWith(new[] { "x\t1000", "y\t1000", "\t" });
        }

        [TestMethod]
        public void Wrong_Arguments__The_Cell_Shows_VALUE__The_Message_Names_The_Fault()
        {
            _host = new ReportsHostForTests();
            _host.Run("set Sheet1!A1 10-100", "set Sheet1!A2 1-1",
                "set Sheet1!C1 =UNIQUEBYPATTERN(A1:A2,\"#.?\")", "set Sheet1!C2 =UNIQUEBYPATTERN(A1:A2,\"??\")",
                "set Sheet1!C3 =UNIQUEBYPATTERN(A1:A2,\"##\")", "set Sheet1!C4 =UNIQUEBYPATTERN(A1:A2,\"#?##\")",
                "set Sheet1!C5 =UNIQUEBYPATTERN(A1:A2,\"#\",2)", "set Sheet1!C6 =TEXTSPLIT(\"[1,\",\",\")", "print Sheet1!C1:C6");

            var printed = _host.Printed();
            printed.Where(line => line.StartsWith("error: ")).Select(line => line.Substring(line.IndexOf(": ", 7) + 2)).Should().Equal(
                "TalbeviaFunctionArgumentException: Pattern can only consist of omission character ?, inclusion character #, and elements separator character -.",
                "TalbeviaFunctionArgumentException: Pattern ?? should contain at least one inclusion character #.",
                "TalbeviaFunctionArgumentException: Element 10100 has length 5 but pattern ## has length 2.",
                "TalbeviaFunctionArgumentException: Element 11 has length 2 but inclusion character # in pattern #?## is at position 4.",
                "TalbeviaFunctionArgumentException: Column index 2 bigger than the number of columns 1 in the source range, as such source range can't be processed.",
                "JsonWriterException: Unexpected end when reading token. Path ''.");
            printed.Skip(printed.Length - 6).Should().AllBe("#VALUE!");
        }

        [TestMethod]
        public void Without_Dynamic_Arrays__The_Result_Is_Entered_As_An_Array_Formula_As_Large_As_It__Resized_When_It_Changes()
        {
            ExcelDnaHost.SetSupportsDynamicArrays(false);
            _host = new ReportsHostForTests();
            _host.Run("set Sheet1!A1 a;b;c", "set Sheet1!B1 =TEXTSPLIT(A1,\";\")", "print Sheet1!B1:E1");
            Sheet.Range["B1"].CurrentArray.Address[false, false].Should().Be("B1:D1");

            _host.Run("set Sheet1!A1 a;b", "print Sheet1!B1:E1");

            _host.Printed().Should().EndWith(new[] { "a\tb\tc\t", "a\tb\t\t" });
            Sheet.Range["B1"].CurrentArray.Address[false, false].Should().Be("B1:C1");
        }
    }
}
