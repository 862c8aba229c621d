/*
 * Looks up one loaded connection of a workbook by name, comparing ordinally and ignoring case.
 */
namespace Talbevia.Reports.Connection
{
#region

using System;
using System.Linq;

#endregion

public class FindConnectionService : IFindConnection
{
    private readonly IGetLoadedConnections _getWorkbookNameLoadedConnections;

    public FindConnectionService( IGetLoadedConnections getWorkbookNameLoadedConnections )
    {
        _getWorkbookNameLoadedConnections = getWorkbookNameLoadedConnections;
    }

    public AcumaticaConnection FindByName( string workbookName, string caseInsensitiveName )
    {
        // When names repeat, the first match in enumeration order wins, and with no match
        // FirstOrDefault yields default. string.Equals treats two nulls as equal, so a null name
        // matches a connection whose Name is null.
        return _getWorkbookNameLoadedConnections
               .GetLoadedConnections( workbookName )
               .FirstOrDefault( connection =>
                                    string.Equals( connection.Name,
                                                   caseInsensitiveName,
                                                   StringComparison.OrdinalIgnoreCase ) );
    }
}
}
