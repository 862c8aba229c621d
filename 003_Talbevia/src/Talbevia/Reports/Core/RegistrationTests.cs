using System.Linq;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Win32;

namespace Talbevia.Reports.Core
{
    [TestClass]
    public class RegistrationTests
    {
        private const string OptionsKeyPath = @"Software\Microsoft\Office\16.0\Excel\Options";
        private const string OtherAddIn = "/R \"C:\\Other\\Other.xll\"";
        private const string AnotherAddIn = "/R \"C:\\Another\\Another.xla\"";

        [TestCleanup]
        public void Cleanup()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(OptionsKeyPath, writable: true))
            {
                foreach (var name in key?.GetValueNames().Where(x => x.StartsWith("OPEN")) ?? Enumerable.Empty<string>())
                {
                    key.DeleteValue(name);
                }
            }
        }

        [TestMethod]
        public void RegisterAddIn__Puts_Ours_First__Keeps_Other_AddIns__Drops_Old_Entries_Of_Ours__Then_UnRegister_Removes_Ours()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OptionsKeyPath))
            {
                key.SetValue("OPEN", OtherAddIn);
                key.SetValue("OPEN1", "/R \"C:\\Old\\TalbeviaReportsPro32.xll\"");
                key.SetValue("OPEN3", AnotherAddIn);
            }

            Registration.RegisterAddIn("/opt/talbevia");

            // Others keep their entries in the order the registry lists them, so only ours is
            // checked for its place.
            var ours = Registration.GetAddInName("TalbeviaReportsPro32.xll", "TalbeviaReportsPro64.xll", "16.0", 16);
            var values = ReadOpenValues();
            values.Select(x => x.Item1).Should().Equal("OPEN", "OPEN1", "OPEN2");
            values[0].Item2.Should().Be($"/R \"/opt/talbevia/{ours}\"");
            values.Skip(1).Select(x => x.Item2).Should().BeEquivalentTo(OtherAddIn, AnotherAddIn);

            Registration.UnRegisterAddIn("/opt/talbevia");

            values = ReadOpenValues();
            values.Select(x => x.Item1).Should().Equal("OPEN", "OPEN1");
            values.Select(x => x.Item2).Should().BeEquivalentTo(OtherAddIn, AnotherAddIn);
        }

        private static (string, string)[] ReadOpenValues()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(OptionsKeyPath))
            {
                return key.GetValueNames()
                    .Where(x => x.StartsWith("OPEN"))
                    .OrderBy(x => x.Length).ThenBy(x => x)
                    .Select(x => (x, key.GetValue(x).ToString()))
                    .ToArray();
            }
        }
    }
}
