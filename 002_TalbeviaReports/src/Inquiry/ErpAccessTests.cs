using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;
using RestSharp;
using Talbevia.Reports.Api.Api;
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Service;
using Talbevia.Reports.SoapApi;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// 002's side of each ERP call against the ERP stand-in: the inquiry list, a connection saved
    /// as the add-in saves it reading every inquiry the caches use, the REST client's long-running
    /// action, the SOAP login and the inquiries recreated from their templates.
    /// </summary>
    [TestClass]
    public class ErpAccessTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private readonly List<string> _files = new List<string>();

        [TestInitialize]
        public void Start()
        {
            _erp = new ErpStandInForTests();
            _host = new ReportsHostForTests();
        }

        [TestCleanup]
        public void Stop()
        {
            _host.Dispose();
            _erp.Dispose();
            _files.ForEach(File.Delete);
        }

        [TestMethod]
        public void Saved_Connection__Signs_In_With_The_Remembered_Password__Every_Cache_Reads_Its_Inquiry()
        {
            // As the connection editor applies a signed-in connection (its password kept per user) and the manager saves it
            // into the workbook; the workbook opened again loads it with the password remembered.
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Connected) { ID = Guid.NewGuid(), RememberMe = true };
            connection.SaveCredentialsToRegistry();
            Common.SaveConnectionsToWorkbook(_host.Application.ActiveWorkbook, new[] { connection });
            var path = Path.Combine(Path.GetTempPath(), $"erp-access-{Guid.NewGuid():N}.xml");
            _files.Add(path);
            _host.Run($"save {path}", "close", $"open {path}");

            var loaded = Common.GetLoadedConnections(_host.Application.ActiveWorkbook).Single();
            loaded.Password.Should().Be("admin123");
            DeleteCacheDatabase(loaded);
            ListInquiries(loaded).Should().Contain("TalbeviaReportsPro-GLHistory");
            loaded.Status = ConnectionStatus.Connected;

            var context = Common.GetConnectionScope(loaded).Context;
            var read = new Dictionary<string, int>();
            async Task<int> Whole<T>(string name) where T : class
            {
                var cache = context.Resolve<ICache<string, T>>();
                await cache.WarmupAsync();
                return read[name] = cache.Keys.Count;
            }

            Task.Run(async () =>
            {
                await Whole<Account>("Accounts");
                await Whole<AccountClass>("AccountClasses");
                await Whole<Subaccount>("Subaccounts");
                await Whole<Branch>("Branches");
                await Whole<Ledger>("Ledgers");
                await Whole<FinPeriod>("FinPeriods");
                await Whole<AccountGroup>("AccountGroups");
                await Whole<CostCode>("CostCodes");
                await Whole<InventoryItem>("InventoryItems");
                await Whole<Project>("Projects");
                await Whole<ProjectTask>("ProjectTasks");
                var history = context.Resolve<IGLHistoryCache>();
                await history.WarmupByFinancialYear(1, 2025);
                read["GLHistory"] = history.Keys.Count;
                await history.WarmupByFinancialYearAndDate(1, 2025);
                read["GLTranByDatePosted"] = history.Values.Count(v => v.ByDate != null);
                // The project caches are internal: each loads one project's rows.
                foreach (var name in new[] { "PMHistory", "PMBudget", "PMForecastDetail" })
                {
                    var cache = context.Resolve(typeof(AddIn).Assembly.GetType($"Talbevia.Reports.Cache.{name}Cache"));
                    await (Task)cache.GetType().GetMethod("Warmup").Invoke(cache, new object[] { 2 });
                    read[name] = ((System.Collections.ICollection)cache.GetType().GetProperty("Keys").GetValue(cache)).Count;
                }
            }).GetAwaiter().GetResult();

            Console.WriteLine(string.Join(", ", read.Select(r => $"{r.Key} {r.Value}")));
            read.Should().HaveCount(16).And.OnlyContain(entry => entry.Value > 0);
        }

        [TestMethod]
        public void Inquiry_List__An_Unknown_Tenant_Answers_404__The_List_Is_Read_Again_Without_The_Tenant()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Nope", "admin", "admin123", ConnectionStatus.Disconnected);

            ListInquiries(connection).Should().Contain("TalbeviaReportsPro-Accounts");
            connection.MultiTenantSite.Should().BeFalse();
        }

        [TestMethod]
        public void Rest_Session__Journal_Transaction_Put__Its_Release_Polled_To_Completion__Read_Back_Released()
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Connected);
            var scope = Common.GetConnectionScope(connection).Context;
            var openSession = scope.Resolve<Func<IAuthenticatedApiDecorator<IJournalTransactionApi>>>();
            connection.Password = "wrong";
            // The container wraps it; the add-in's messages show the inner exception.
            openSession.Invoking(open => open()).Should().Throw<Exception>().Which.GetBaseException().Should().BeOfType<TalbeviaWebException>()
                .Which.Message.Should().Contain("Invalid credentials");

            connection.Password = "admin123";
            using (var api = openSession())
            {
                var batch = Task.Run(() => api.Api.JournalTransactionPutEntityAsync(new JournalTransaction
                {
                    BranchID = new StringValue("MAIN"), LedgerID = new StringValue("ACTUAL"), TransactionDate = new DateTimeValue(new DateTime(2025, 2, 10)),
                    Details = new List<JournalTransactionDetail>
                    {
                        new JournalTransactionDetail { Account = new StringValue("10100"), Subaccount = new StringValue("000000"), DebitAmount = new DecimalValue(120m) },
                        new JournalTransactionDetail { Account = new StringValue("10200"), Subaccount = new StringValue("000000"), CreditAmount = new DecimalValue(120m) },
                    },
                })).GetAwaiter().GetResult();
                batch.BatchNbr.Value.Should().NotBeNullOrEmpty();

                var longRunningActions = scope.Resolve<Func<IJournalTransactionApi, IProcessLongRunningActions<IJournalTransactionApi>>>()(api.Api);
                Task.Run(() => longRunningActions.ProcessLongRunningAction(a => a.JournalTransactionInvokeActionReleaseJournalTransactionAsyncWithHttpInfo(new ReleaseJournalTransaction(batch))))
                    .GetAwaiter().GetResult();

                // Read with the session's cookie alone.
                var stored = api.Api.Configuration.ApiClient.RestClient.Execute(new RestRequest($"/JournalTransaction/GL/{batch.BatchNbr.Value}"));
                JObject.Parse(stored.Content)["Status"]["value"].ToString().Should().Be("Released");
            }
        }

        [TestMethod]
        public void Soap_Login__Signs_In_And_Out__A_Wrong_Password_Gives_The_Servers_Message()
        {
            var loginSoap = Common.Container.Resolve<ILoginSoap>();
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", "admin123", ConnectionStatus.Connected);
            Task.Run(async () => await (await loginSoap.LoginAsync(connection)).LogoutAsync()).GetAwaiter().GetResult();

            connection.Password = "wrong";
            Func<Task> login = () => loginSoap.LoginAsync(connection);
            login.Should().ThrowAsync<TalbeviaException>().WithMessage("Invalid credentials. Please try again.").GetAwaiter().GetResult();
        }

        [TestMethod]
        public void Inquiries_Recreated_From_Their_Templates__The_Tenants_Missing_Ones_Appear_In_Its_Service_Document()
        {
            // The second tenant lacks the project inquiries; the connection manager deletes and creates each inquiry in turn.
            var connection = new AcumaticaConnection("Second", _erp.Url, "Second", "jane", "jane123", ConnectionStatus.Connected);
            ListInquiries(connection).Should().NotContain("TalbeviaReportsPro-PMHistory");

            var inquiryManager = Common.GetConnectionScope(connection).Context.Resolve<IManageInquiry>();
            var entityTypes = inquiryManager.GetAllEntityTypes().ToList();
            Task.Run(async () =>
            {
                foreach (var entityType in entityTypes)
                {
                    await inquiryManager.DeleteInquiryAsync(entityType);
                    await inquiryManager.CreateInquiryAsync(entityType);
                }
            }).GetAwaiter().GetResult();

            ListInquiries(connection).Should().BeEquivalentTo(entityTypes.Select(inquiryManager.GetInquiryName));
        }

        private HashSet<string> ListInquiries(AcumaticaConnection connection) => Task.Run(async () =>
        {
            await using (var inquiryManager = Common.Container.Resolve<IConnectionScopeResolver>().ResolveWithoutCaching<IManageInquiry>(connection))
            {
                return await inquiryManager.Value.GetODataInquiryListAsync();
            }
        }).GetAwaiter().GetResult();

        private void DeleteCacheDatabase(AcumaticaConnection connection)
        {
            var path = new GetCacheDatabasePathService(connection).CacheDatabasePath;
            File.Delete(path);
            _files.Add(path);
        }
    }
}
