using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Registration;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports
{
    /// <summary>
    /// GL lookups, GL lists, financial periods and the audit functions LASTREFRESHDATE and
    /// LASTREFRESHBY, typed into cells of the Excel stand-in whose workbook connection is signed in
    /// to the ERP stand-in.
    /// </summary>
    [TestClass]
    public class GLFunctionsTests
    {
        private const string Error = "Talbevia Reports ERROR: ";

        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            SignInAsync().GetAwaiter().GetResult();
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void GL_Lookups__Names_Type_And_Class_From_The_Caches()
        {
            Compute("=ACCOUNTNAME(\"Demo\",\"10100\")", "=ACCOUNTTYPE(\"Demo\",\"40000\")", "=ACCOUNTCLASS(\"Demo\",\"50000\")",
                    "=SUBACCOUNTNAME(\"Demo\",\"10-0000\")", "=BRANCHNAME(\"Demo\",\"east\")", "=ACCOUNTCLASSNAME(\"Demo\",\"OPEX\")")
                .Should().Equal("Cash in bank", "Income", "COGS", "Sales department", "East Branch", "Operating expenses");
        }

        [TestMethod]
        public void GL_Lookups__Unknown_Code_Gives_The_Not_Found_Text__No_Code_The_Required_Error__Unknown_Account_No_Class()
        {
            Compute("=ACCOUNTNAME(\"Demo\",\"99\")", "=SUBACCOUNTNAME(\"Demo\",\"77\")", "=BRANCHNAME(\"Demo\",\"X\")",
                    "=ACCOUNTCLASSNAME(\"Demo\",\"X\")", "=ACCOUNTTYPE(\"Demo\",\"\")", "=ACCOUNTCLASS(\"Demo\",\"99\")")
                .Should().Equal("The account 99 specified does not exist in the system.",
                    "Talbevia for Excel could not load sub account with key <77>.",
                    "Branch X does not exist in the system or is not accessible for him.",
                    "The account class X specified does not exist in the system.",
                    Error + "Parameter Account is required.",
                    "0");
        }

        [TestMethod]
        public void GL_Lists__Consolidation_Accounts__Branches_Of_Companies__Accounts_Of_Classes_As_Ranges()
        {
            Compute("=ACCOUNTCONSOLIST(\"Demo\",\"1000:2000\")", "=BRANCHLIST(\"Demo\",\"DEMOCO\")", "=ACCOUNTCLASSLIST(\"Demo\",\"CASH,-RECEIV\")")
                .Should().Equal("10100,10200,11000,20000", "CLOSED,EAST,MAIN", "10100,10200,-11000");
        }

        [TestMethod]
        public void GL_Lists__Nothing_Matched__An_Error__Empty_When_The_Workbook_Ignores_Ranges_Matching_Nothing()
        {
            string[] Lists() => Compute("=ACCOUNTCONSOLIST(\"Demo\",\"9\")", "=BRANCHLIST(\"Demo\",\"NOCO\")", "=ACCOUNTCLASSLIST(\"Demo\",\"NONE\")");

            Lists().Should().Equal(Error + "Consol account 9 could not be found in the system or is not accessible for the supplied credentials.",
                Error + "No model entity matches specified OData range criteria.",
                Error + "No matched account class.");

            // As the options dialog saves the option, then refreshes.
            Common.Container.Resolve<IWorkbookOptionsManager>().SaveOptionsToWorkbook(_host.Application.ActiveWorkbook, new WorkbookOptions { IgnoreNoMatchRange = true });
            _host.Run("vba Refresh");
            Lists().Should().Equal("", "", "");
        }

        [TestMethod]
        public void Financial_Periods__Dates_Of_A_Period__Period_Of_A_Date_And_Of_A_Year__Periods_Between_Two()
        {
            Compute("=FINANCIALPERIODSTARTDATE(\"Demo\",\"02-2024\")", "=FINANCIALPERIODENDDATE(\"Demo\",\"022024\")",
                    "=FINANCIALPERIODBYDATE(\"Demo\",45337)", "=FINANCIALPERIODBYDATE(\"Demo\",\"2024-12-31\")", "=FINANCIALPERIOD(\"Demo\",2024,13)")
                .Should().Equal(new DateTime(2024, 2, 1).ToOADate().ToString(CultureInfo.InvariantCulture),
                    new DateTime(2024, 2, 29).ToOADate().ToString(CultureInfo.InvariantCulture),
                    "02-2024", "12-2024", "13-2024");

            // Adjustment periods left out, latest first: one column spilling down.
            _host.Run("set Sheet1!C1 =FINANCIALPERIODLIST(\"Demo\",\"11-2024\",\"02-2025\",FALSE,\"Descending\")", "print Sheet1!C1:C5");
            _host.Printed().Should().EndWith(new[] { "02-2025", "01-2025", "12-2024", "11-2024" });
        }

        [TestMethod]
        public void Financial_Periods__No_Date__Date_Or_Number_Without_A_Period__Period_Not_In_MM_YYYY_Or_Unknown__Unknown_Period_Has_No_Date()
        {
            var results = Compute("=FINANCIALPERIODBYDATE(\"Demo\",\"\")", "=FINANCIALPERIODBYDATE(\"Demo\",10)", "=FINANCIALPERIOD(\"Demo\",2024)",
                "=FINANCIALPERIOD(\"Demo\",2030,1)", "=FINANCIALPERIODLIST(\"Demo\",\"012024\")", "=FINANCIALPERIODLIST(\"Demo\",\"01-2024\",\"14-2024\")", "=FINANCIALPERIODLIST(\"Demo\",\"13-2025\",\"01-2024\")",
                "=FINANCIALPERIODSTARTDATE(\"Demo\",\"99-2024\")");

            results[0].Should().Be(Error + "Parameter Date is required.");
            results[1].Should().StartWith(Error + "No financial period matches specified date ");
            results.Skip(2).Should().Equal(Error + "Parameter Period Number is required.",
                Error + "No financial period for year 2030 and period number 1 exists in the system.",
                Error + "Financial period 012024 has invalid format, expected format is MM-YYYY.",
                Error + "Specified financial period 14-2024 does not exist in the system.",
                "#N/A",
                "0");
        }

        [TestMethod]
        public void LASTREFRESHDATE_And_LASTREFRESHBY__Registered_As_Audit__Never_Refreshed_An_Error__After_A_Refresh_Its_Local_Time_And_User()
        {
            new[] { AuditFunctionNames.LastRefreshDate, AuditFunctionNames.LastRefreshBy }.Select(name => ExcelRegistration.RegisteredFunctions.Single(f => f.FunctionAttribute.Name == name).FunctionAttribute.Category)
                .Should().HaveCount(2).And.AllSatisfy(category => category.Should().EndWith(" Audit"));
            Compute("=LASTREFRESHDATE(\"Demo\")", "=LASTREFRESHBY(\"Demo\")")
                .Should().Equal(Error + "Connection Demo has not been refreshed yet.", Error + "Connection Demo has not been refreshed yet.");

            var before = DateTime.Now.ToOADate();
            _host.Run("vba RefreshFull");
            var after = DateTime.Now.ToOADate();
            _host.Run("print Sheet1!A1:A2");

            var printed = _host.Printed().Skip(_host.Printed().Length - 2).ToArray();
            double.Parse(printed[0], CultureInfo.InvariantCulture).Should().BeInRange(before - 1e-6, after + 1e-6);
            printed[1].Should().Be(Environment.UserName);
        }

        /// <summary>
        /// Types the formulas into Sheet1's column A from A1 down and gives what each cell shows.
        /// </summary>
        private string[] Compute(params string[] formulas)
        {
            _host.Run(formulas.Select((formula, i) => $"set Sheet1!A{i + 1} {formula}").ToArray());
            return formulas.Select((formula, i) =>
            {
                _host.Run($"print Sheet1!A{i + 1}:B{i + 1}");
                return _host.Printed().Last().TrimEnd('\t');
            }).ToArray();
        }

        private async Task SignInAsync()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }
    }
}
