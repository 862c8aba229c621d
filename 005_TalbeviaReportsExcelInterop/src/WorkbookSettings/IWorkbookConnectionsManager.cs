/*
 * Contract for Acumatica connections tracked per workbook name. Connections are loaded from a
 * workbook, checked for as loaded or disconnected, and read or saved by workbook name. A newly
 * loaded workbook can have its connections preset from a source workbook under its name after
 * saving. The manager can also return a workbook's connections worksheet, optionally creating it,
 * and has a settable switch for loading connections automatically.
 */
using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop.Connection;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
   public interface IWorkbookConnectionsManager
   {
      bool DisconnectedConnectionsExistForWokbook(string workbookName);
      bool LoadedConnectionsExistForWorkbook(string workbookName);
      bool LoadConnectionsAutomatically { get; set; }
      bool PresetConnectionsFromLoadedWorkbook(Workbook workbook, string workbookNameAfterSave, Workbook sourceWorkbook);
      IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName);
      void LoadConnectionsFromWorkbook(Workbook workbook);
      void SaveConnectionsToWorkbook(string workbookName, IReadOnlyCollection<AcumaticaConnection> connections);
      Worksheet GetConnectionsWorksheet(Workbook workbook, bool createIfNotFound = false);
   }
}
