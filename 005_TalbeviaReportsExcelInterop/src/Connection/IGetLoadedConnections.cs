/*
 * Three overloads list loaded connections: all of them, those of a Workbook object, or those of a
 * workbook given by name. Only the name overload returns the concrete connection class instead of
 * the interface.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Connection;

public interface IGetLoadedConnections
{
    IReadOnlyCollection<IAcumaticaConnection> GetLoadedConnections();

    IReadOnlyCollection<IAcumaticaConnection> GetLoadedConnections(Workbook workbook);

    IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName);
}
