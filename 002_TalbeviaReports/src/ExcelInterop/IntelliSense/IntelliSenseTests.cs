using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Talbevia.Reports.Connection;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
using Talbevia.Reports.Tests;
using Talbevia.Reports.WinApi;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    /// <summary>
    /// While a Reports formula is typed into a cell of the Excel stand-in, IntelliSense's events
    /// reach the provider the start resolved, and the argument's tooltip gets the best matches from
    /// the data of the workbook's connection, signed in to the ERP stand-in.
    /// </summary>
    [TestClass]
    public class IntelliSenseTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            // Synchronously: the commands run on the thread that loaded the add-in, Excel's.
            _cacheDatabasePath = _host.SignInAsync(connection).GetAwaiter().GetResult();
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void Typing_An_Account__Preparing_Then_The_Connections_Accounts_Ranked_Best_First__Ten_Shown()
        {
            _host.Run("edit Sheet1!B2 =ACCOUNTNAME(\"Demo\",\"10");
            _host.Printed().Last().Should().Be("Preparing possible parameter values");

            // The accounts load in the background; their arrival invalidates the tooltip, built again.
            var tooltip = WaitForTooltip();

            tooltip[0].Should().Be("Best Match: 10100 (Cash in bank)");
            // 10200 shares one pair of characters with "10" (of four), 11000, 31000 and 51000 one of
            // five; nine values besides the best, the eleventh account counted.
            tooltip[1].Should().StartWith("Other Possible Values: 10200 (Petty cash), ")
                .And.EndWith(", 60000 (Rent), ...(+1  more)");
            tooltip[1].Split(',').Skip(1).Take(3).Select(value => value.Trim().Substring(0, 5))
                .Should().BeEquivalentTo("11000", "31000", "51000");
        }

        [TestMethod]
        public void Typing_The_Connection__The_Workbooks_Connections__No_Quote_Or_A_Connection_It_Does_Not_Hold__Nothing_Added()
        {
            _host.Run("edit Sheet1!B2 =ACCOUNTNAME(\"De");
            _host.Printed().Last().Should().Be("Best Match: Demo");

            var printed = _host.Printed().Length;
            _host.Run("edit Sheet1!B2 =ACCOUNTNAME(\"Demo\",A1",
                "edit Sheet1!B2 =ACCOUNTNAME(\"Nope\",\"10",
                "edit Sheet1!B2 =SUM(\"1");
            _host.Printed().Length.Should().Be(printed);
        }

        /// <summary>
        /// F2 (the keyboard hook, a Windows call, stands out) retypes the argument as the best match
        /// in quotes through SendKeys (stands out too: the keys sent are read).
        /// </summary>
        [TestMethod]
        public void F2_Pressed__The_Argument_Retyped_As_The_Best_Match_In_Quotes__Already_Best__The_Key_Goes_On()
        {
            var keysSent = new Mock<IKeySender>();
            var f2 = new InsertBestMatchKeyCombinationPressedEventSource(Mock.Of<IGlobalKeyboardHook>());
            using var replacer = new BestMatchReplacer(Common.Container.Resolve<IArgumentContext>(),
                Common.Container.Resolve<IArgumentIntelliSenseProvider>(), f2,
                Common.Container.Resolve<ISendKeysTextFormatter>(), keysSent.Object);
            _host.Run("edit Sheet1!B2 =ACCOUNTNAME(\"Demo\",\"10");
            WaitForTooltip();

            f2.HandlePress().Should().BeTrue();
            keysSent.Verify(sender => sender.Send("{BACKSPACE}{BACKSPACE}{BACKSPACE}\"10100\""));

            _host.Run("edit Sheet1!B2 =ACCOUNTNAME(\"Demo\",\"10100\"");
            f2.HandlePress().Should().BeFalse();
            keysSent.VerifyNoOtherCalls();
        }

        /// <summary>What F2 retypes goes through this to SendKeys, where braces too are special: each sent as itself.</summary>
        [TestMethod]
        public void SendKeys_Text__Its_Special_Characters_Braces_Included_Sent_Literally()
        {
            Common.Container.Resolve<ISendKeysTextFormatter>().Format("A{1}+(2)").Should().Be("A{{}1{}}{+}{(}2{)}");
        }

        /// <summary>The tooltip printed after the add-in's Invalidate, run on Excel's main thread.</summary>
        private string[] WaitForTooltip()
        {
            var printed = _host.Printed().Length;
            while (_host.Printed().Length == printed)
            {
                _host.Application.MainThread.RunOne(TimeSpan.FromSeconds(30)).Should().BeTrue("the add-in invalidates the tooltip once the values are loaded");
            }

            return _host.Printed().Skip(printed).ToArray();
        }
    }
}
