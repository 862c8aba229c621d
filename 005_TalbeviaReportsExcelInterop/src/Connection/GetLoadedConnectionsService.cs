/*
 * Returns the connections loaded for a workbook through three chained overloads: the no-argument
 * form uses the active workbook, a Workbook is reduced to its Name, and the name is passed to the
 * workbook connections manager, which does the lookup.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <inheritdoc />
	public class GetLoadedConnectionsService : IGetLoadedConnections
	{
		private readonly IGetActiveWorkbook _activeWorkbook;
		private readonly IWorkbookConnectionsManager _workbookConnectionsManager;

		/// <inheritdoc />
		public GetLoadedConnectionsService(
			IGetActiveWorkbook activeWorkbook,
			IWorkbookConnectionsManager workbookConnectionsManager)
		{
			_activeWorkbook = activeWorkbook;
			_workbookConnectionsManager = workbookConnectionsManager;
		}

		/// <inheritdoc />
		public IReadOnlyCollection<IAcumaticaConnection> GetLoadedConnections()
		{
			// Reads the active workbook at call time, so the result follows whichever workbook is
			// active then.
			return GetLoadedConnections(_activeWorkbook.GetActiveWorkbook());
		}

		/// <inheritdoc />
		public IReadOnlyCollection<IAcumaticaConnection> GetLoadedConnections(Workbook workbook)
		{
			// The AcumaticaConnection collection from the name overload converts to this
			// interface-typed return because IReadOnlyCollection is covariant.
			return GetLoadedConnections(workbook.Name);
		}

		/// <inheritdoc />
		public IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName)
		{
			return _workbookConnectionsManager.GetLoadedConnections(workbookName);
		}
	}
}
