/*
 * Finds a workbook's loaded connection by name, comparing ordinally and ignoring case.
 */
using System;
using System.Linq;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <inheritdoc />
	public class FindConnectionService : IFindConnection
	{
		private readonly IGetLoadedConnections _getWorkbookNameLoadedConnections;

		/// <inheritdoc />
		public FindConnectionService(IGetLoadedConnections getWorkbookNameLoadedConnections)
		{
			_getWorkbookNameLoadedConnections = getWorkbookNameLoadedConnections;
		}

		/// <inheritdoc />
		public AcumaticaConnection FindByName(string workbookName, string caseInsensitiveName)
		{
			// Returns the first match in the order the loader supplies, or null when nothing
			// matches or no connections are loaded.
			return _getWorkbookNameLoadedConnections
				.GetLoadedConnections(workbookName)
				.FirstOrDefault(connection => string.Equals(connection.Name, caseInsensitiveName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
