using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
    /// <summary>
    /// Keeps each open workbook's connections by workbook name and stores them in the workbook's
    /// very hidden connections sheet: a header row, then one row a connection (name, URL, tenant,
    /// user name, OAuth, multi-tenant site, remember me, ID). Passwords and tokens stay in the
    /// user's registry (<see cref="AcumaticaConnection.LoadCredentialsFromRegistry"/>).
    /// </summary>
    public class WorkbookConnectionsManager : IWorkbookConnectionsManager
    {
        private const string _connectionsWorksheetName = "TalbeviaReportsConnections";

        private static readonly string[] _columns =
            { "Name", "Url", "Tenant", "Username", "UseOAuth", "MultiTenantSite", "RememberMe", "ID" };

        private readonly IGetExcelApplication _excelApplication;
        private readonly ConcurrentDictionary<string, IReadOnlyCollection<AcumaticaConnection>> _connections =
            new ConcurrentDictionary<string, IReadOnlyCollection<AcumaticaConnection>>(StringComparer.OrdinalIgnoreCase);

        public WorkbookConnectionsManager(IGetExcelApplication excelApplication)
        {
            _excelApplication = excelApplication;
        }

        public bool LoadConnectionsAutomatically { get; set; } = true;

        public bool DisconnectedConnectionsExistForWokbook(string workbookName) =>
            GetLoadedConnections(workbookName).Any(c => c.Status == ConnectionStatus.Disconnected);

        public bool LoadedConnectionsExistForWorkbook(string workbookName) =>
            GetLoadedConnections(workbookName).Count > 0;

        public bool PresetConnectionsFromLoadedWorkbook(Workbook workbook, string workbookNameAfterSave, Workbook sourceWorkbook)
        {
            var sourceConnections = GetLoadedConnections(sourceWorkbook.Name);
            if (sourceConnections.Count == 0)
            {
                return false;
            }

            _connections[workbookNameAfterSave] = sourceConnections.Select(source =>
            {
                var copy = new AcumaticaConnection { ID = source.ID };
                source.CopyTo(copy);
                return copy;
            }).ToList();
            return true;
        }

        public IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName) =>
            _connections.TryGetValue(workbookName, out var connections) ? connections : Array.Empty<AcumaticaConnection>();

        public void LoadConnectionsFromWorkbook(Workbook workbook)
        {
            var worksheet = GetConnectionsWorksheet(workbook);
            var connections = new List<AcumaticaConnection>();

            for (var row = 2; worksheet != null && !string.IsNullOrEmpty(ReadText(worksheet, row, 1)); row++)
            {
                var connection = new AcumaticaConnection
                {
                    Name = ReadText(worksheet, row, 1),
                    Url = ReadText(worksheet, row, 2),
                    Tenant = ReadText(worksheet, row, 3),
                    Username = ReadText(worksheet, row, 4),
                    UseOAuth = WorksheetHelper.ExtractBoolValue(row, 5, worksheet),
                    MultiTenantSite = WorksheetHelper.ExtractNullableBoolValue(row, 6, worksheet) ?? true,
                    RememberMe = WorksheetHelper.ExtractBoolValue(row, 7, worksheet),
                    ID = Guid.TryParse(ReadText(worksheet, row, 8), out var id) ? id : Guid.NewGuid(),
                    Status = ConnectionStatus.Disconnected,
                };

                if (connection.RememberMe)
                {
                    connection.LoadCredentialsFromRegistry();
                }

                connections.Add(connection);
            }

            _connections[workbook.Name] = connections;
        }

        public void SaveConnectionsToWorkbook(string workbookName, IReadOnlyCollection<AcumaticaConnection> connections)
        {
            _connections[workbookName] = connections.ToList();

            var workbook = _excelApplication.Application.Workbooks.Cast<Workbook>()
                .FirstOrDefault(w => string.Equals(w.Name, workbookName, StringComparison.OrdinalIgnoreCase));
            if (workbook == null)
            {
                return;
            }

            var worksheet = GetConnectionsWorksheet(workbook, createIfNotFound: true);
            worksheet.Cells.Clear();

            for (var column = 1; column <= _columns.Length; column++)
            {
                worksheet.Cells[1, column].Value2 = _columns[column - 1];
            }

            var row = 2;
            foreach (var connection in connections)
            {
                var values = new object[]
                {
                    connection.Name, connection.Url, connection.Tenant, connection.Username, connection.UseOAuth,
                    connection.MultiTenantSite, connection.RememberMe, connection.ID.ToString(),
                };
                for (var column = 1; column <= values.Length; column++)
                {
                    worksheet.Cells[row, column].Value2 = values[column - 1];
                }

                row++;
            }
        }

        public Worksheet GetConnectionsWorksheet(Workbook workbook, bool createIfNotFound = false) =>
            WorkbookHelper.GetSpecialWorksheet(workbook, _connectionsWorksheetName, createIfNotFound);

        private static string ReadText(Worksheet worksheet, int row, int column) =>
            Convert.ToString(worksheet.Cells[row, column].Value2);
    }
}
