using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports
{
    /// <summary>
    /// The PM worksheet functions typed into cells of the Excel stand-in, computed from the caches
    /// of a connection signed in to the ERP stand-in (project PRJ001 in the base currency, PRJ002 in
    /// a project currency at 1.1 the base figures).
    /// </summary>
    [TestClass]
    public class PMFunctionsTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
            // Synchronously: the commands run on the thread that loaded the add-in, Excel's.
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
        public void Descriptions_And_Dates_Of_Account_Groups_Cost_Codes_Items_Projects_And_Tasks()
        {
            Compute("=ACCOUNTGROUPDESCRIPTION(\"Demo\",\"MATERIAL\")",
                    "=COSTCODEDESCRIPTION(\"Demo\",\"01-100\")",
                    "=INVENTORYITEMDESCRIPTION(\"Demo\",\"CEMENT\")",
                    "=PROJECTDESCRIPTION(\"Demo\",\"PRJ001\")",
                    "=PROJECTSTARTDATE(\"Demo\",\"PRJ001\")",
                    "=PROJECTENDDATE(\"Demo\",\"PRJ001\")",
                    "=PROJECTTASKDESCRIPTION(\"Demo\",\"PRJ001\",\"BUILD\")",
                    "=PROJECTTASKSTARTDATE(\"Demo\",\"PRJ001\",\"BUILD\")",
                    "=PROJECTTASKENDDATE(\"Demo\",\"PRJ001\",\"BUILD\")",
                    "=PROJECTTASKPLANNEDSTARTDATE(\"Demo\",\"PRJ001\",\"BUILD\")",
                    "=PROJECTTASKPLANNEDENDDATE(\"Demo\",\"PRJ001\",\"BUILD\")")
                .Should().Equal("Materials", "Demolition", "Cement, 25 kg bag", "Office renovation",
                    Date(2024, 3, 1), Date(2025, 6, 30), "Construction works", Date(2024, 6, 17), "", Date(2024, 6, 1), Date(2025, 6, 30));
        }

        [TestMethod]
        public void Unknown_Codes_Give_Their_Not_Found_Text__A_Blank_Code_Its_Error__The_Project_Is_Checked_Before_The_Task()
        {
            Compute("=PROJECTDESCRIPTION(\"Demo\",\"NOPE\")",
                    "=PROJECTDESCRIPTION(\"Demo\",\"\")",
                    // The task code of another project is not one of PRJ001's.
                    "=PROJECTTASKDESCRIPTION(\"Demo\",\"PRJ001\",\"PHASE1\")",
                    "=PROJECTTASKDESCRIPTION(\"Demo\",\"PRJ001\",\"\")",
                    "=PROJECTTASKDESCRIPTION(\"Demo\",\"NOPE\",\"\")")
                .Should().Equal("Talbevia for Excel could not load project with code <NOPE>.",
                    "Talbevia Reports ERROR: Parameter Project is required.",
                    "Talbevia for Excel could not load project task with code <PHASE1>.",
                    "Talbevia Reports ERROR: Parameter Project Task is required.",
                    "Talbevia for Excel could not load project with code <NOPE>.");
        }

        [TestMethod]
        public void History_Balances_Sum_The_Periods_Before_Through_Or_Between__In_The_Project_Currency_When_Asked()
        {
            // PRJ001's labor: 5000, 5250, 5500 and 5750 in 03..06-2024 (50, 52, 54 and 56 hours).
            Compute("=PROJECTBEGINNINGAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"06-2024\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"06-2024\",\"MAIN\")",
                    "=PROJECTTURNOVERAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"04-2024\",\"05-2024\")",
                    "=PROJECTBEGINNINGQUANTITY(\"Demo\",\"PRJ001\",\"DESIGN\",\"LABOR\",,,\"06-2024\")",
                    "=PROJECTENDINGQUANTITY(\"Demo\",\"PRJ001\",\"DESIGN\",\"LABOR\",,,\"06-2024\")",
                    "=PROJECTTURNOVERQUANTITY(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"04-2024\",\"05-2024\")",
                    // PRJ002's labor: 6000 and 9000 in 02..03-2025, 6600 and 9900 in its own currency.
                    "=PROJECTTURNOVERAMOUNT(\"Demo\",\"PRJ002\",,\"LABOR\",,,\"01-2025\",\"03-2025\",,TRUE)",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ002\",,\"LABOR\",,,\"03-2025\",\"EAST\",FALSE)")
                .Should().Equal("15750", "21500", "10750", "156", "212", "106", "16500", "15000");
        }

        [TestMethod]
        public void A_Task_Figure_Once_The_Tasks_Load__After_Their_First_Load_Failed()
        {
            const string taskFormula = "=PROJECTBEGINNINGQUANTITY(\"Demo\",\"PRJ001\",\"DESIGN\",\"LABOR\",,,\"06-2024\")";
            // The tenant's project tasks inquiry is hidden for the first computation only.
            var data = File.ReadAllText(_erp.DataFile);
            File.WriteAllText(_erp.DataFile, data.Replace("\"hidden\": []", "\"hidden\": [\"TalbeviaReportsPro-ProjectTasks\"]"));
            var failed = Compute(taskFormula);
            File.WriteAllText(_erp.DataFile, data);

            Compute(taskFormula).Should().Equal(new[] { "156" }, "the first result was {0}", failed[0]);
        }

        [TestMethod]
        public void A_Period_Typed_Without_Its_Dash_Gives_The_Same_Figure()
        {
            Compute("=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"062024\")",
                    "=PROJECTTURNOVERAMOUNT(\"Demo\",\"PRJ001\",,\"LABOR\",,,\"042024\",\"05-2024\")",
                    "=PROJECTFORECASTAMOUNT(\"Demo\",\"PRJ001\",\"R1\",,,,,\"012025\",\"032025\")")
                .Should().Equal("21500", "10750", "20250");
        }

        [TestMethod]
        public void Balance_Errors__Unmatched_Ranges__Missing_Or_Unknown_Period__A_Currency_Flag_That_Is_No_Boolean()
        {
            Compute("=PROJECTENDINGAMOUNT(\"Demo\",\"NOPE\",,,,,\"06-2024\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,\"NOPE\",,,\"06-2024\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,,,,\"06-2024\",\"NOPE\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,,,,\"\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,,,,\"14-2024\")",
                    "=PROJECTENDINGAMOUNT(\"Demo\",\"PRJ001\",,,,,\"06-2024\",,\"abc\")")
                .Should().Equal("Talbevia Reports ERROR: No matched project",
                    "Talbevia Reports ERROR: No matched account group.",
                    "Talbevia Reports ERROR: No matched branch.",
                    "Talbevia Reports ERROR: Parameter From Financial Period is required.",
                    "Talbevia Reports ERROR: Specified financial period 14-2024 does not exist in the system.",
                    "Talbevia Reports ERROR: Value abc for parameter Use Project Currency is invalid; must be <bool> e.g. true or false or 1/0.");
        }

        [TestMethod]
        public void Budget_Figures__Ranges_Add_And_Subtract__In_The_Project_Currency_When_Asked()
        {
            Compute("=PROJECTBUDGETAMOUNT(\"Demo\",\"PRJ001\")",
                    "=PROJECTBUDGETQUANTITY(\"Demo\",\"PRJ001\",,\"MATERIAL\")",
                    "=PROJECTREVISEDBUDGETAMOUNT(\"Demo\",\"PRJ001\",\"BUILD\")",
                    "=PROJECTCHANGEORDERAMOUNT(\"Demo\",\"PRJ001\")",
                    // Committed reads the original commitment, revised committed the current one.
                    "=PROJECTCOMMITTEDAMOUNT(\"Demo\",\"PRJ001\")",
                    "=PROJECTREVISEDCOMMITTEDAMOUNT(\"Demo\",\"PRJ001\")",
                    "=PROJECTCOMMITTEDOPENAMOUNT(\"Demo\",\"PRJ001:PRJ002\")",
                    "=PROJECTCOSTATCOMPLETION(\"Demo\",\"PRJ001\",,\"LABOR\")",
                    "=PROJECTCOSTTOCOMPLETE(\"Demo\",\"PRJ002\",,,,,TRUE)",
                    "=PROJECTPENDINGINVOICEAMOUNT(\"Demo\",\"PRJ001\")",
                    "=PROJECTBUDGETAMOUNT(\"Demo\",\"PRJ001,-PRJ002\")",
                    "=PROJECTBUDGETAMOUNT(\"Demo\",\"PRJ002\",,,,,TRUE)")
                .Should().Equal("185000", "1000", "141500", "5000", "7500", "8000", "14000", "52000", "24255", "90000", "124000", "67100");
        }

        [TestMethod]
        public void Forecast_Figures_Of_A_Revision_Between_Two_Periods__An_Unknown_Revision_Gives_Zero()
        {
            Compute("=PROJECTFORECASTAMOUNT(\"Demo\",\"PRJ001\",\"R1\",,,,,\"01-2025\",\"03-2025\")",
                    "=PROJECTFORECASTQUANTITY(\"Demo\",\"PRJ001\",\"R1\",,\"MATERIAL\",,,\"01-2025\",\"03-2025\")",
                    "=PROJECTFORECASTREVISEDAMOUNT(\"Demo\",\"PRJ002\",\"R1\",,,,,\"02-2025\",\"05-2025\")",
                    "=PROJECTFORECASTREVISEDQUANTITY(\"Demo\",\"PRJ002\",\"R2\",\"PHASE1\",,,\"STEEL\",\"01-2025\",\"12-2025\")",
                    "=PROJECTFORECASTAMOUNT(\"Demo\",\"PRJ001\",\"R9\",,,,,\"01-2025\",\"03-2025\")",
                    "=PROJECTFORECASTAMOUNT(\"Demo\",\"PRJ001\",\"R1\",,,,,\"01-2025\",\"\")")
                .Should().Equal("20250", "450", "42000", "25", "0", "Talbevia Reports ERROR: Parameter To Financial Period is required.");
        }

        private async Task SignInAsync()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }

        /// <summary>Types the formulas into A1, A2... of Sheet1 and gives what each cell prints ("" for an empty cell).</summary>
        private string[] Compute(params string[] formulas)
        {
            return formulas.Select((formula, index) =>
            {
                _host.Run($"set Sheet1!A{index + 1} {formula}");
                var printedBefore = _host.Printed().Length;
                _host.Run($"print Sheet1!A{index + 1}");
                return _host.Printed().Length > printedBefore ? _host.Printed().Last() : "";
            }).ToArray();
        }

        private static string Date(int year, int month, int day) => new DateTime(year, month, day).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
