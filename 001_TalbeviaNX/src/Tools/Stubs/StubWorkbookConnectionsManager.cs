/*
 * Connections manager that does nothing: it reports that no connections exist, loads and saves
 * nothing, and only stores the automatic-loading flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.NX.Tools.Stubs
{
    public class StubWorkbookConnectionsManager : IWorkbookConnectionsManager
    {
        /// <summary>
        /// Sheet name that GetConnectionsWorksheet looks up.
        /// </summary>
        private const string _legacyConnectionsWorksheetName = "TalbeviaReportsConnections";

        public bool DisconnectedConnectionsExistForWokbook(string workbookName)
        {
            return false;
        }

        public bool LoadedConnectionsExistForWorkbook(string workbookName)
        {
            return false;
        }

        public bool PresetConnectionsFromLoadedWorkbook(
            Workbook workbook,
            string workbookNameAfterSave,
            Workbook sourceWorkbook)
        {
            return false;
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can iterate without a null check.
        /// </summary>
        public IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName)
        {
            return Array.Empty<AcumaticaConnection>();
        }

        public void LoadConnectionsFromWorkbook(Workbook workbook)
        {
        }

        public void SaveConnectionsToWorkbook(string workbookName, IReadOnlyCollection<AcumaticaConnection> connections)
        {
        }

        /// <summary>
        /// The only member with real behavior: WorkbookHelper finds the special worksheet by name
        /// and creates it only when createIfNotFound is true.
        /// </summary>
        public Worksheet GetConnectionsWorksheet(
            Workbook workbook,
            bool createIfNotFound = false)
        {
            return WorkbookHelper.GetSpecialWorksheet(workbook, _legacyConnectionsWorksheetName, createIfNotFound);
        }

        public bool LoadConnectionsAutomatically { get; set; }
    }
}
