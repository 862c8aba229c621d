using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.Core.Util
{
    [TestClass]
    public class StringExtensionsTests
    {
        [TestMethod]
        public void EscapeDoubleQuotesForExcel_Then_ToDoubleQuoted__Gives_An_Excel_String_Literal()
        {
            "say \"hi\"".EscapeDoubleQuotesForExcel().ToDoubleQuoted().Should().Be("\"say \"\"hi\"\"\"");
        }

        [TestMethod]
        public void ParseAsInt__Reads_Invariant_Integers()
        {
            "-42".ParseAsInt().Should().Be(-42);
        }
    }
}
