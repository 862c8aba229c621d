/*
 * Shows the connection editor in a given mode for one connection, together with all connection
 * names, and returns a boolean. It also holds a flag for using the same password for all tenants.
 */
using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Service
{
    public interface IConnectionEditor
    {
        bool Show(ConnectionEditMode mode, AcumaticaConnection connection, IEnumerable<string> allConnectionNames);
        bool IsSamePasswordForAllTenants { get; set; }
    }
}
