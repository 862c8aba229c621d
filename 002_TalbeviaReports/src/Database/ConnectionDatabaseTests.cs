using System;
using System.IO;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SQLite;
using Talbevia.Reports.Data;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Database
{
    [TestClass]
    public class ConnectionDatabaseTests
    {
        private string _databasePath;

        [TestCleanup]
        public void Cleanup()
        {
            if (_databasePath != null)
            {
                File.Delete(_databasePath);
            }
        }

        [TestMethod]
        public void Cache_Table__Written_In_A_Transaction__Reads_Back__Codes_Unique_Ignoring_Case()
        {
            var connection = new AcumaticaConnection("Test", $"http://127.0.0.1/{Guid.NewGuid():N}", "Demo", "admin", null, ConnectionStatus.Connected);
            var path = new GetCacheDatabasePathService(connection);
            _databasePath = path.CacheDatabasePath;
            var provider = new ConnectionDatabaseProvider(path);
            var writer = new ConnectionDatabaseWriter(provider, new DatabaseWriterLockContext(), path);

            writer.ExecuteWriteTransaction(database =>
            {
                database.CreateTable<Ledger>();
                database.Insert(new Ledger { LedgerID = 1, LedgerCD = "ACTUAL", Description = "Actual ledger", LastModifiedDateTime = new DateTime(2025, 3, 1) });
            });

            var ledger = new ConnectionDatabaseReader(provider).FindFirst<Ledger>();
            ledger.LedgerCD.Should().Be("ACTUAL");
            ledger.Description.Should().Be("Actual ledger");
            ledger.LastModifiedDateTime.Should().Be(new DateTime(2025, 3, 1));

            // A failing transaction leaves nothing behind: the unique index ignores case.
            Action duplicate = () => writer.ExecuteWriteTransaction(database =>
            {
                database.Insert(new Ledger { LedgerID = 2, LedgerCD = "BUDGET" });
                database.Insert(new Ledger { LedgerID = 3, LedgerCD = "actual" });
            });
            duplicate.Should().Throw<SQLiteException>();
            using (var database = provider.Create())
            {
                database.Table<Ledger>().Count().Should().Be(1);
            }
        }
    }
}
