/*
 * Returns the connections loaded for a workbook through three overloads that all narrow down to a
 * workbook name. The active workbook becomes a Workbook, the Workbook becomes its Name, and that
 * name goes to Common.GetLoadedConnections.
 */
namespace Talbevia.Reports.Connection
{
#region

using System.Collections.Generic;
using ExcelInterop;
using Microsoft.Office.Interop.Excel;

#endregion

public class GetLoadedConnectionsService : IGetLoadedConnections
{
    private readonly IGetActiveWorkbook _activeWorkbook;

    public GetLoadedConnectionsService( IGetActiveWorkbook activeWorkbook )
    {
        _activeWorkbook = activeWorkbook;
    }

    public IEnumerable<AcumaticaConnection> GetLoadedConnections()
    {
        return GetLoadedConnections( _activeWorkbook.FindActiveWorkbook() );
    }

    public IEnumerable<AcumaticaConnection> GetLoadedConnections( Workbook workbook )
    {
        // Only the Name is passed on, so the result depends on the workbook's name alone, not on
        // the Workbook object.
        return GetLoadedConnections( workbook.Name );
    }

    public IEnumerable<AcumaticaConnection> GetLoadedConnections( string workbookName )
    {
        return Common.GetLoadedConnections( workbookName );
    }
}
}
