using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports
{
    /// <summary>
    /// The GL balance functions and the range expansions and history scans, typed into a
    /// cell of a workbook signed in to the ERP stand-in. The expected figures are those of the GL
    /// history rows of its data file (Demo tenant, ACTUAL ledger unless said otherwise).
    /// </summary>
    [TestClass]
    public class GLBalanceAndRangeFunctionsTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

        [TestInitialize]
        public async Task Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();

            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            _cacheDatabasePath = await _host.SignInAsync(connection);
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void By_Period__Beginning_Plus_Debits_Minus_Credits_Is_The_Ending_Balance()
        {
            // An asset grows with debits: 10100 from its first period; a liability with credits.
            var cash = Balances("'10100',,", "'01-2024'", "'03-2024'");
            cash.Should().Equal(0, 76400, 23300, 53100, 53100);
            (cash[0] + cash[1] - cash[2]).Should().Be(cash[3]);

            // A period typed without its dash is the same period.
            Balances("'10100',,", "'012024'", "'032024'").Should().Equal(cash);

            var payables = Balances("'20000',,", "'01-2025'", "'03-2025'");
            payables.Should().Equal(8300, 6000, 9600, 11900, 3600);
            (payables[0] + payables[2] - payables[1]).Should().Be(payables[3]);
        }

        [TestMethod]
        public void By_Date__The_Periods_Are_Cut_At_The_Dates()
        {
            // 2024-01-15 to 2024-02-15: before it 50000 debited and 2000 credited in January; within
            // it 8400 debited, 2500 + 3000 credited in January and 2000 on the first of February.
            var cash = Balances("'10100',,", "45306", "45337");
            cash.Should().Equal(48000, 8400, 7500, 48900, 900);
            (cash[0] + cash[1] - cash[2]).Should().Be(cash[3]);

            // A date typed as text.
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'2024-02-10')").Should().Equal("48900");
        }

        [TestMethod]
        public void Income_And_Expenses_Start_Each_Year_At_Zero__Balance_Sheet_Accounts_Carry_Over()
        {
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'40000',,,'12-2024')",
                    "=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,'40000',,,'01-2025')",
                    // EAST's last income record is of 12-2024, its asset's too.
                    "=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,'40000',,'EAST','02-2025')",
                    "=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,'10100',,'EAST','02-2025')",
                    // The year's net income (73500) was closed into retained earnings (50000).
                    "=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,'30000',,,'01-2025')",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'40000',,,'01-2024','03-2025')")
                .Should().Equal("175000", "0", "0", "-3200", "123500", "218000");
        }

        [TestMethod]
        public void A_Report_Of_More_Distinct_Cells_Than_The_Pool_Has_Threads__All_End_With_Their_Values()
        {
            // The accounts down, the months of 2024 across, one formula filled over them: each cell a
            // distinct call, all computing at once with the thread pool held to its fewest threads.
            var accounts = new[] { "10100", "10200", "11000", "20000", "30000", "31000", "40000", "50000", "51000", "60000", "69000" };
            var months = Math.Min(12, 2 + 2 * Environment.ProcessorCount / accounts.Length);
            for (var i = 0; i < accounts.Length; i++) _host.Run($"set Sheet1!A{i + 2} \"{accounts[i]}\"");
            for (var j = 0; j < months; j++) _host.Run($"set Sheet1!{(char)('B' + j)}1 \"{j + 1:00}-2024\"");
            ThreadPool.GetMinThreads(out var minWorkers, out var minPorts);
            ThreadPool.GetMaxThreads(out var maxWorkers, out var maxPorts);
            var last = $"{(char)('A' + months)}{accounts.Length + 1}";
            _host.Application.Calculator.AsyncTimeout = TimeSpan.FromSeconds(20);
            try
            {
                ThreadPool.SetMinThreads(Environment.ProcessorCount, minPorts);
                ThreadPool.SetMaxThreads(Environment.ProcessorCount, maxPorts).Should().BeTrue();
                _host.Run($"set Sheet1!B2:{last} =ACCOUNTTURNOVER(\"Demo\",\"ACTUAL\",,$A2,,,B$1,B$1)");
            }
            finally
            {
                ThreadPool.SetMaxThreads(maxWorkers, maxPorts);
                ThreadPool.SetMinThreads(minWorkers, minPorts);
            }

            var printedBefore = _host.Printed().Length;
            _host.Run($"print Sheet1!B2:{last}");
            var values = _host.Printed().Skip(printedBefore).SelectMany(line => line.Split('\t')).ToList();
            values.Should().HaveCount(accounts.Length * months);
            values.Where(value => !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _)).Should().BeEmpty("every cell ends with its figure");
            // 10100 in January 2024: 58400 debited, 7500 credited.
            values.First().Should().Be("50900");
        }

        [TestMethod]
        public void Post_Status_Adds_The_Unposted_Amounts_To_The_Posted_Ones()
        {
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2025')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2025',2)",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2025','PostedAndUnposted')",
                    "=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,'10100',,,'04-2025',3)",
                    "=ACCOUNTTOTALDEBITS('Demo','ACTUAL',,'10100',,,'03-2025','03-2025','Unposted')",
                    // As of 2025-03-20: 2500, 3000 and 300 are credited unposted after it.
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,45736,3)")
                .Should().Equal("86600", "5000", "91600", "91600", "10800", "97400");
        }

        [TestMethod]
        public void Ranges_Select_Ledgers_Classes_Accounts_Subaccounts_And_Branches()
        {
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL,BUDGET',,'40000',,,'03-2025')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL','OPEX,-COGS',,,,'03-2025')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'1????',,'MAIN','03-2024')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10000:19999',,,'12-2024')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'5*','2?????',,'12-2024')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'4*',,'MAIN,-EAST','12-2024')",
                    // The class narrows the accounts: none of CASH is 11000.
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL','CASH','11000',,,'03-2024')")
                .Should().Equal("88000", "-7800", "60500", "131800", "73800", "143000", "0");
        }

        [TestMethod]
        public void Wrong_Arguments_Give_The_Error_Text()
        {
            Cells("=ACCOUNTENDINGBALANCE('Demo',,,'10100',,,'03-2024')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,,,,'03-2024')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2099')",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'10100',,,'03-2024','01-2024')",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'10100',,,45337,45306)",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'10100',,,'03-2024',45306)",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,47500)",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2024',7)")
                .Should().Equal("Talbevia Reports ERROR: Parameter Ledger is required.",
                    "Talbevia Reports ERROR: No account and account class condition specified.",
                    "Talbevia Reports ERROR: Parameter Date is required.",
                    "Talbevia Reports ERROR: Specified financial period 03-2099 does not exist in the system.",
                    "Talbevia Reports ERROR: From date must be before to date.",
                    "Talbevia Reports ERROR: From date must be before to date.",
                    "Talbevia Reports ERROR: From and To should be of the same type (Date or Period)",
                    "Talbevia Reports ERROR: No financial period matches specified date 01/17/2030.",
                    "Talbevia Reports ERROR: Value <7> provided for argument <Post status> is not an allowed value of the set <1, 2, 3>");

            // The year-to-date net income account has neither unposted nor by-date balances.
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'3*',,,'03-2025',3)", "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'3*',,,45736)")
                .Should().Satisfy(unposted => unposted.StartsWith("Talbevia Reports ERROR: Unposted balance is currently not supported for account 31000"),
                    byDate => byDate.StartsWith("Talbevia Reports ERROR: Beg. Balance by Date is not supported for account 31000"));
        }

        [TestMethod]
        public void Ranges_Matching_Nothing_Are_Errors_Unless_The_Workbook_Ignores_Them()
        {
            var formulas = new[]
            {
                "=ACCOUNTENDINGBALANCE('Demo','NOPE',,'10100',,,'03-2025')",
                "=ACCOUNTENDINGBALANCE('Demo','ACTUAL','NOPE',,,,'03-2025')",
                "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'99999',,,'03-2025')",
                "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100','NOPE',,'03-2025')",
                "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,'NOPE','03-2025')",
            };
            Cells(formulas).Should().Equal("Talbevia Reports ERROR: No matched ledger",
                "Talbevia Reports ERROR: No matched account class.",
                "Talbevia Reports ERROR: No matched account.",
                "Talbevia Reports ERROR: No matched subaccount.",
                "Talbevia Reports ERROR: No matched branch.");

            Common.GetWorkbookOptions(_host.Application.ActiveWorkbook).IgnoreNoMatchRange = true;
            Cells(formulas).Should().Equal("0", "0", "0", "0", "0");
        }

        [TestMethod]
        public void The_Reversed_Sign_Turns_Liability_And_Income_Amounts()
        {
            Common.GetWorkbookOptions(_host.Application.ActiveWorkbook).AccountBalanceSign = BalanceSign.Reversed;

            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'20000',,,'03-2025')",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'20000',,,'03-2025','03-2025')",
                    "=ACCOUNTTURNOVER('Demo','ACTUAL',,'40000',,,'03-2025','03-2025')",
                    "=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'10100',,,'03-2025')")
                .Should().Equal("-11900", "-3300", "-17500", "86600");
        }

        [TestMethod]
        public void A_Refresh_Reads_The_History_Changed_On_The_Server()
        {
            Cells("=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,'60000',,,'03-2025')").Should().Equal("6800");

            // The server books 500 more rent at MAIN in 03-2025: the record gets a newer timestamp.
            File.WriteAllText(_erp.DataFile, File.ReadAllText(_erp.DataFile).Replace(
                "\"FinPeriodID\": \"032025\", \"FinBegBalance\": 4000, \"CuryFinBegBalance\": 4000, \"FinPtdDebit\": 2000, \"CuryFinPtdDebit\": 2000, \"FinYtdBalance\": 6000, \"CuryFinYtdBalance\": 6000, \"Timestamp\": 9917",
                "\"FinPeriodID\": \"032025\", \"FinBegBalance\": 4000, \"CuryFinBegBalance\": 4000, \"FinPtdDebit\": 2500, \"CuryFinPtdDebit\": 2500, \"FinYtdBalance\": 6500, \"CuryFinYtdBalance\": 6500, \"Timestamp\": 19917"));
            _host.Run("vba Refresh", "print Sheet1!A1");

            _host.Printed().Last().Should().Be("7300");
        }

        [TestMethod]
        public void Expanded_Ranges_List_The_Matching_Codes()
        {
            Cells("=EXPANDACCOUNTRANGE('Demo','1????')",
                    "=EXPANDACCOUNTRANGE('Demo','40000:59999')",
                    "=EXPANDSUBACCOUNTRANGE('Demo','')",
                    "=EXPANDBRANCHRANGE('Demo','MAIN,-EAST')",
                    "=EXPANDACCOUNTCLASSRANGE('Demo','C*')",
                    "=EXPANDACCOUNTGROUPRANGE('Demo','')",
                    "=EXPANDPROJECTRANGE('Demo','PRJ*')",
                    "=EXPANDINVENTORYITEMRANGE('Demo','')",
                    "=EXPANDCOSTCODERANGE('Demo','0*')")
                .Should().Equal("10100\n10200\n11000",
                    "40000\n50000\n51000",
                    "000000\n100000\n200000\n999999",
                    "-EAST\nMAIN",
                    "CASH\nCOGS",
                    "LABOR\nMATERIAL\nOLDGROUP\nREVENUE",
                    "PRJ000\nPRJ001\nPRJ002",
                    "<N/A>\nCEMENT\nOLDTOOL\nSTEEL",
                    "0000\n01-100\n02-200");
        }

        [TestMethod]
        public void Inactive_Entities_Are_Left_Out_When_IncludeInactive_Is_False__Nothing_Left_Is_An_Error()
        {
            // As the chart of accounts is inserted: all accounts, only the active ones.
            Cells("=EXPANDACCOUNTRANGE('Demo',,FALSE)",
                    "=EXPANDSUBACCOUNTRANGE('Demo','',FALSE)",
                    "=EXPANDACCOUNTGROUPRANGE('Demo','',FALSE)",
                    "=EXPANDPROJECTRANGE('Demo','PRJ*',FALSE)",
                    "=EXPANDACCOUNTRANGE('Demo','69000',FALSE)")
                .Should().Equal("10100\n10200\n11000\n20000\n30000\n31000\n40000\n50000\n51000\n60000",
                    "000000\n100000\n200000",
                    "LABOR\nMATERIAL\nREVENUE",
                    "PRJ001\nPRJ002",
                    "Talbevia Reports ERROR: No model entity matches specified OData range criteria.");
        }

        [TestMethod]
        public void History_Scans_List_Accounts_With_A_Posted_Balance_Or_Activity()
        {
            // 10200 has only unposted amounts; income and expenses have no balance at EAST in
            // 02-2025 (their last records are of 2024).
            Cells("=ACCOUNTSWITHHISTORY('Demo',,,,,'01-2025','03-2025')",
                    "=ACCOUNTSANDSUBACCOUNTSWITHHISTORY('Demo',,'EAST',,,'02-2025','02-2025')",
                    "=ACCOUNTSANDSUBACCOUNTSWITHHISTORY('Demo',,,'4*,5*',,'01-2024','01-2024')")
                .Should().Equal("10100\n11000\n20000\n30000\n40000\n50000\n51000\n60000",
                    "10100\t000000\n11000\t000000",
                    "40000\t100000\n50000\t200000\n51000\t200000");
        }

        [TestMethod]
        public void History_Scans_Give_NA_When_Nothing_Has_History__An_Error_For_A_Wrong_Period()
        {
            Cells("=ACCOUNTSWITHHISTORY('Demo',,,,,'03-2025','01-2025')",
                    "=ACCOUNTSWITHHISTORY('Demo','BUDGET',,,,'01-2024','12-2024')",
                    "=ACCOUNTSWITHHISTORY('Demo',,'CLOSED',,,'01-2025','03-2025',FALSE)",
                    "=ACCOUNTSWITHHISTORY('Demo',,,,,'03-2099','03-2025')",
                    "=ACCOUNTSANDSUBACCOUNTSWITHHISTORY('Demo',,,,,,'03-2025')")
                .Should().Equal("#N/A", "#N/A", "#N/A",
                    "Talbevia Reports ERROR: Specified financial period 03-2099 does not exist in the system.",
                    "Talbevia Reports ERROR: Parameter From Financial Period is required.");
        }

        /// <summary>
        /// Beginning balance as of from, total debits, total credits and turnover from..to, and the
        /// ending balance as of to, of the accounts given by "account,subaccount,branch".
        /// </summary>
        private decimal[] Balances(string accountSubaccountBranch, string from, string to) =>
            Cells($"=ACCOUNTBEGINNINGBALANCE('Demo','ACTUAL',,{accountSubaccountBranch},{from})",
                    $"=ACCOUNTTOTALDEBITS('Demo','ACTUAL',,{accountSubaccountBranch},{from},{to})",
                    $"=ACCOUNTTOTALCREDITS('Demo','ACTUAL',,{accountSubaccountBranch},{from},{to})",
                    $"=ACCOUNTENDINGBALANCE('Demo','ACTUAL',,{accountSubaccountBranch},{to})",
                    $"=ACCOUNTTURNOVER('Demo','ACTUAL',,{accountSubaccountBranch},{from},{to})")
                .Select(value => decimal.Parse(value, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// Types each formula (with ' for ") into Sheet1!A1 in turn and reads what it shows there
        /// and in the cells it spills into: the rows joined by line breaks, columns by tabs.
        /// </summary>
        private string[] Cells(params string[] formulas) =>
            formulas.Select(formula =>
            {
                var printedBefore = _host.Printed().Length;
                _host.Run("set Sheet1!A1 " + formula.Replace('\'', '"'), "print Sheet1!A1:B12");
                return string.Join("\n", _host.Printed().Skip(printedBefore).Select(line => line.TrimEnd('\t')).Where(line => line.Length > 0));
            }).ToArray();
    }
}
