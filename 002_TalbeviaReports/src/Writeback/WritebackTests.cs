using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Tests.TestUtils;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.Writeback
{
    /// <summary>
    /// GL journal writeback and GL budget writeback, from the ribbon and the Vba object of
    /// the Excel stand-in to the ERP stand-in's store. The Reports container is built again with
    /// the dialogs replaced (message boxes recorded, the progress dialog running its worker).
    /// </summary>
    [TestClass]
    public class WritebackTests
    {
        // The writeback helpers keep the dialog services they first resolve, so every container
        // gets the same ones.
        private static readonly Mock<IMessageBoxService> MessageBoxes = new Mock<IMessageBoxService>();
        private static readonly Mock<INonThreadSafeShowMessageBox> Questions = new Mock<INonThreadSafeShowMessageBox>();

        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public void Start()
        {
            MessageBoxes.Reset();
            Questions.Reset();
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            var application = Common.Container.Resolve<IGetExcelApplication>().Application;
            AddIn.InitContainer(builder =>
            {
                builder.RegisterInstance(MessageBoxes.Object).As<IMessageBoxService>();
                builder.RegisterInstance(Questions.Object).As<INonThreadSafeShowMessageBox>();
                builder.RegisterInstance(ContainerForTests.DirectLongRunningProcessStarter());
                // The licence server is not stood in for: a licence of the GL and PM modules.
                builder.RegisterInstance(Mock.Of<ILicenseStatusProvider>(p => p.GetLicenseStatusAsync(It.IsAny<string>(), It.IsAny<LicenseStatusCachingBehavior>(), It.IsAny<System.Threading.CancellationToken>())
                    == Task.FromResult(new LicenseStatus { LicensedModules = new[] { "GL", "PM" } })));
            });
            Common.Container.Resolve<IGetExcelApplication>().Application = application;
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        private const string Sheet = "'Source Sheet'!";

        [TestMethod]
        public void Journal_Via_Soap__New_Worksheet_From_The_Ribbon__Vba_Import__Batch_Released__Its_Number_On_The_Sheet__Asked_Before_Again()
        {
            SignInAsync(oAuth: false).GetAwaiter().GetResult();
            _host.Run("ribbon GLNewWorksheet", $"print {Sheet}O8");
            _host.Printed().Last().Should().Be("Billable");
            FillJournal(release: "yes");
            _host.Run($"set {Sheet}O9 Billable Status - Checked");

            _host.Run("vba ImportGLWritebackSheet \"Source Sheet\"", $"print {Sheet}I3");

            _host.Printed().Last().Should().Be("000001");
            var batch = Batch("000001");
            Value(batch, "Status").Should().Be("Released");
            Value(batch, "PostPeriod").Should().Be("032024");
            Value(batch, "DebitTotal").Should().Be("100");
            // The first line's Billable cell holds the list's "checked" value: it goes non-billable.
            batch["Details"].Select(d => Value((JObject)d, "Account") + "/" + Value((JObject)d, "Subaccount") + " " + Value((JObject)d, "DebitAmount") + "-" + Value((JObject)d, "CreditAmount") + " " + Value((JObject)d, "NonBillable"))
                .Should().Equal("10100/00-0000 100- True", "40000/10-0000 -100 False");
            MessageBoxes.Verify(m => m.ShowOrScheduleInfo("Source Sheet", It.Is<string>(t => t.StartsWith("Batch 000001 created successfully.")), null));

            // A second import asks first; cancelled, nothing is sent.
            Questions.Setup(q => q.ShowConfirmationOkCancel("Source Sheet", It.IsAny<string>(), null)).Returns(DialogResult.Cancel);
            _host.Run("vba ImportGLWritebackSheet \"Source Sheet\"", $"print {Sheet}I3");
            _host.Printed().Last().Should().Be("000001");
            Questions.Setup(q => q.ShowConfirmationOkCancel("Source Sheet", It.IsAny<string>(), null)).Returns(DialogResult.OK);
            _host.Run("ribbon GLImport");
            PrintedOnceChanged($"{Sheet}I3", "000001").Should().Be("000002");
        }

        [TestMethod]
        public void Journal_Via_Rest_For_An_OAuth_Connection__Batch_Put__Released_After_Polling()
        {
            SignInAsync(oAuth: true).GetAwaiter().GetResult();
            _host.Run("ribbon GLNewWorksheet");
            FillJournal(release: "yes");

            _host.Run("vba ImportGLWritebackSheet \"Source Sheet\"", $"print {Sheet}I3");

            _host.Printed().Last().Should().Be("000001");
            var batch = Batch("000001");
            Value(batch, "Status").Should().Be("Released");
            batch["Details"].Select(d => Value((JObject)d, "Account") + " " + Value((JObject)d, "DebitAmount") + "-" + Value((JObject)d, "CreditAmount"))
                .Should().Equal("10100 100-", "40000 -100");
        }

        [TestMethod]
        public void Mistakes__An_Unknown_Account_Caught_Against_The_Cache__A_Journal_Sheet_Imported_As_A_Budget__An_Unbalanced_Release_Refused_By_The_Server()
        {
            SignInAsync(oAuth: false).GetAwaiter().GetResult();
            _host.Run("ribbon GLNewWorksheet");
            FillJournal(release: "yes", account: "99999");

            _host.Run("vba ImportGLWritebackSheet \"Source Sheet\"");
            _host.Printed().Last().Should().Be("error: The account 99999 specified does not exist in the system.");

            // The journal sheet is no budget sheet.
            _host.Run("vba ImportBudgetWritebackSheet \"Source Sheet\"");
            _host.Printed().Last().Should().Be("error: Invalid Template");

            _host.Run($"set {Sheet}B10 40000", $"set {Sheet}K10 90", "vba ImportGLWritebackSheet \"Source Sheet\"");
            _host.Printed().Last().Should().Be("error: An error happened while creating the batch Error: Batch is out of balance: debits 100.00, credits 90.00.");
        }

        [TestMethod]
        public void Budget__New_Worksheet_As_Its_Dialogs_Command_Writes_It__Vba_Import__Lines_Saved_And_Released()
        {
            var connection = SignInAsync(oAuth: false).GetAwaiter().GetResult();
            // The window (WPF) can't open under Mono, nor its view model be made (its base class is
            // WPF's): its OK command's steps run as it runs them, for the year typed, 2025.
            var periodCount = Common.Container.Resolve<IConnectionScopeResolver>().Resolve<IFinancialPeriodHelper>(connection).GetPeriodCount(2025).GetAwaiter().GetResult();
            var sheet = Common.Container.Resolve<ExcelInterop.IAddWorksheetToActiveWorkbook>().AddNewWorksheetToActiveWorkbook("Budget Write-back");
            var template = Activator.CreateInstance(typeof(AddIn).Assembly.GetType("Talbevia.Reports.Writeback.GLBudgetWriteback.GLBudgetWritebackTemplate", true), sheet);
            foreach (var (property, value) in new (string, object)[] { ("DefaultConnectionName", "Demo"), ("DefaultFinancialYear", 2025), ("DefaultPeriodCount", periodCount) })
            {
                template.GetType().GetProperty(property).SetValue(template, value);
            }

            var written = (Task)template.GetType().GetMethod("WriteTemplateAsync").Invoke(template, null);
            for (var i = 0; i < 100 && !written.IsCompleted; i++)
            {
                System.Threading.Thread.Sleep(50);
                _host.Run("recalc");
            }

            written.GetAwaiter().GetResult();
            const string budget = "'Budget Write-back'!";
            _host.Run($"print {budget}A8:C8", $"print {budget}E8:F8", $"print {budget}B6");
            _host.Printed().Should().EndWith(new[] { "Account\tSub. Member\tAmount", "Period 1\tPeriod 2", "2025" });

            _host.Run($"set {budget}B4 MAIN", $"set {budget}B5 BUDGET", $"set {budget}E3 yes",
                $"set {budget}A9 60000", $"set {budget}B9 00-0000", $"set {budget}C9 3000", $"set {budget}E9 1000", $"set {budget}F9 2000",
                $"set {budget}A10 50000", $"set {budget}B10 20-0000", $"set {budget}C10 500", $"set {budget}E10 500",
                $"print {budget}D9:D10");
            // The distributed amount sums the row's periods (the stand-in shows the accounting format's text around it).
            string.Join("|", _host.Printed().Skip(_host.Printed().Length - 2)).Should().Match("*3,000.00*|*500.00*");

            _host.Run("vba ImportBudgetWritebackSheet \"Budget Write-back\"");

            // The line the budget had is updated, the new one added (keys without segment dashes), both released; the other line stays.
            BudgetLines("MAIN", "BUDGET", "2025").Should().Equal("40000/100000 180000   True", "60000/000000 3000 1000 2000 True", "50000/200000 500 500 0 True");
        }

        /// <summary>
        /// The cell once a job started from the ribbon (not awaited by Excel) changed it, or after
        /// ten seconds: printed again and again, each command letting Excel's main thread run the
        /// job's queued steps.
        /// </summary>
        private string PrintedOnceChanged(string cell, string before)
        {
            var printed = before;
            for (var i = 0; i < 100 && printed == before; i++)
            {
                System.Threading.Thread.Sleep(100);
                _host.Run($"print {cell}");
                printed = _host.Printed().Last();
            }

            return printed;
        }

        /// <summary>The journal's header and two lines typed into the new worksheet (a 2024 date: the stand-in's periods).</summary>
        private void FillJournal(string release, string account = "40000")
        {
            _host.Run($"set {Sheet}B4 45366", $"set {Sheet}B6 Accrued sales", $"set {Sheet}F3 MAIN", $"set {Sheet}F4 ACTUAL", $"set {Sheet}F5 USD",
                $"set {Sheet}I4 no", $"set {Sheet}I5 {release}",
                $"set {Sheet}A9 MAIN", $"set {Sheet}B9 10100", $"set {Sheet}C9 00-0000", $"set {Sheet}J9 100",
                $"set {Sheet}A10 MAIN", $"set {Sheet}B10 {account}", $"set {Sheet}C10 10-0000", $"set {Sheet}K10 100");
        }

        private async Task<AcumaticaConnection> SignInAsync(bool oAuth)
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid(), UseOAuth = oAuth };
            if (oAuth)
            {
                // The principal the OAuth sign-in keeps, here from the token endpoint's password grant.
                var token = Post("identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "password", ["client_id"] = "reports@Demo", ["client_secret"] = "reports-secret",
                    ["username"] = "admin", ["password"] = "admin123",
                })).Result;
                connection.Token = new AcumaticaPrincipal(JsonConvert.DeserializeObject<BearerToken>(token));
            }

            _cacheDatabasePath = await _host.SignInAsync(connection);
            return connection;
        }

        /// <summary>A batch as the ERP stand-in stores it, read through its REST API.</summary>
        private JObject Batch(string number)
        {
            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(_erp.Url) })
            {
                client.PostAsync("entity/auth/login", new StringContent("{\"name\":\"admin\",\"password\":\"admin123\",\"tenant\":\"Demo\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                return JObject.Parse(client.GetStringAsync("entity/Default/23.200.001/JournalTransaction/GL/" + number).Result);
            }
        }

        /// <summary>The budget lines of a branch, ledger and year as the ERP stand-in's budget screen exports them.</summary>
        private List<string> BudgetLines(string branch, string ledger, string year)
        {
            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(_erp.Url) })
            {
                string Soap(string operation, string body) => client.PostAsync("Soap/Reports.asmx", new StringContent(
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soap:Body>"
                    + $"<{operation} xmlns=\"http://www.acumatica.com/untyped/\">{body}</{operation}></soap:Body></soap:Envelope>", Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
                string Command(string type, string view, string field, string value = null) =>
                    $"<Command xsi:type=\"{type}\"><ObjectName>{view}</ObjectName><FieldName>{field}</FieldName>{(value == null ? "" : $"<Value>{value}</Value>")}</Command>";

                Soap("Login", "<name>admin</name><password>admin123</password>");
                var fields = new[] { "AccountID", "SubID", "Amount", "Period1", "Period2", "Released" };
                var export = Soap("Export", "<screenID>GL302010</screenID><commands>" + Command("Value", "Filter", "BranchID", branch) + Command("Value", "Filter", "LedgerID", ledger)
                    + Command("Value", "Filter", "FinYear", year) + string.Concat(fields.Select(f => Command("Field", "BudgetArticles", f))) + "</commands>");
                return System.Xml.Linq.XDocument.Parse(export).Descendants().Where(e => e.Name.LocalName == "ArrayOfString")
                    .Select(row => row.Elements().Select(cell => cell.Value).ToList())
                    .Select(cells => cells[0] + "/" + string.Join(" ", cells.Skip(1))).ToList();
            }
        }

        private static string Value(JObject entity, string field) => (string)entity[field]?["value"];

        private async Task<string> Post(string path, HttpContent content)
        {
            using (var client = new HttpClient { BaseAddress = new Uri(_erp.Url) })
            {
                var response = await client.PostAsync(path, content);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
