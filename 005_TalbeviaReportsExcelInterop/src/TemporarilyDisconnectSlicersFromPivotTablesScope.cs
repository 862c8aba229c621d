/*
 * Detaches every pivot table from the workbook's slicers when constructed and reattaches the
 * recorded connections on disposal. The constructor walks each slicer in each slicer cache. It
 * snapshots that slicer's pivot table connections into the list before removing them, and disposal
 * replays the list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop {
  /// <summary>
  /// Temporarily disconnects slicers from all existing pivot tables and reconnects them at the end.
  /// </summary>
  public class TemporarilyDisconnectSlicersFromPivotTablesScope : ManagedDisposableBase {
    private readonly List<(Slicer, List<PivotTable>)> _connectedSlicers = new List<(Slicer, List<PivotTable>)>();

    public TemporarilyDisconnectSlicersFromPivotTablesScope(Workbook workbook) {
      foreach (SlicerCache slicerCache in workbook.SlicerCaches)
      {
      	foreach (Slicer slicer in slicerCache.Slicers) {
      		var slicerPivotTables = slicer.SlicerCache.PivotTables;
      		// The connections are copied into a list first, so removing them does not alter the
      		// collection being looped over. A second slicer in the same cache then sees an empty
      		// list, because the first slicer already removed them.
      		var pivotTableList = slicerPivotTables.Cast<PivotTable>().ToList();
      		_connectedSlicers.Add((slicer, pivotTableList));
      		foreach (var pivotTable in pivotTableList) {
      			slicerPivotTables.RemovePivotTable(pivotTable);
      		}
      	}
      }
    }

    protected override void OnDispose() {
      foreach (var (slicer, connectedPivotTables) in _connectedSlicers) {
        foreach (var pivotTable in connectedPivotTables) {
          slicer.SlicerCache.PivotTables.AddPivotTable(pivotTable);
        }
      }
    }
  }

}
