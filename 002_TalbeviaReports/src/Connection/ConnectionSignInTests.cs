using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Tests;

namespace Talbevia.Reports.Connection
{
    /// <summary>
    /// A workbook's connection signs in to the ERP stand-in as the connection editor signs it in
    /// (reading the inquiry list), and the worksheet functions read the caches it fills.
    /// </summary>
    [TestClass]
    public class ConnectionSignInTests
    {
        private ErpStandInForTests _erp;
        private ReportsHostForTests _host;
        private string _cacheDatabasePath;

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
            File.Delete(_cacheDatabasePath);
        }

        [TestMethod]
        public void Signs_In__A_Cell_Reads_The_Account_Cache__A_Refresh_Merges_A_Changed_Account()
        {
            // Synchronously: the commands run on the thread that loaded the add-in, Excel's.
            var connection = SignInAsync("admin123").GetAwaiter().GetResult();
            connection.Status.Should().Be(ConnectionStatus.Connected);

            _host.Run("set Sheet1!A1 =ACCOUNTNAME(\"Demo\",\"10100\")", "print Sheet1!A1");
            _host.Printed().Last().Should().Be("Cash in bank");

            // The server changes one account; a refresh keeping the cache asks for what changed since.
            File.WriteAllText(_erp.DataFile, File.ReadAllText(_erp.DataFile)
                .Replace("\"Description\": \"Cash in bank\", \"AccountClass\": \"CASH\", \"Type\": \"Asset\", \"AccountGroupID\": null, \"IsYtdNetIncAccountID\": false, \"ConsolAccountCD\": \"1000\", \"LastModifiedDateTime\": \"2024-01-02T09:15:00.000\"",
                         "\"Description\": \"Main bank\", \"AccountClass\": \"CASH\", \"Type\": \"Asset\", \"AccountGroupID\": null, \"IsYtdNetIncAccountID\": false, \"ConsolAccountCD\": \"1000\", \"LastModifiedDateTime\": \"2026-01-02T09:15:00.000\""));
            _host.Run("vba Refresh", "print Sheet1!A1");
            _host.Printed().Last().Should().Be("Main bank");
        }

        [TestMethod]
        public async Task Wrong_Password__The_Sign_In_Fails_With_The_Servers_Refusal()
        {
            Func<Task> signIn = () => SignInAsync("wrong");

            (await signIn.Should().ThrowAsync<Exception>()).Which.Message.Should().Contain("401");
        }

        private async Task<AcumaticaConnection> SignInAsync(string password)
        {
            var connection = new AcumaticaConnection("Demo", _erp.Url, "Demo", "admin", password, ConnectionStatus.Disconnected) { ID = Guid.NewGuid() };
            // Known before the sign-in, which may fail: the test deletes the database either way.
            _cacheDatabasePath = new Talbevia.Reports.Database.GetCacheDatabasePathService(connection).CacheDatabasePath;
            await _host.SignInAsync(connection);
            return connection;
        }
    }
}
