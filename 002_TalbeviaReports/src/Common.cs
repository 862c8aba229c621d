using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports
{
    /// <summary>
    /// The Reports add-in's static entry points into its container, for code that Excel calls
    /// without one (worksheet functions, Vba, ribbon handlers, view models).
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The add-in's container: the one the start builds and hands to <see cref="ServiceLocator"/>.
        /// </summary>
        public static IContainer Container => ServiceLocator.Container;

        public static Application ExcelApplication => (Application)ExcelDnaUtil.Application;

        /// <summary>
        /// Whether a workbook's connections are loaded as it opens, without the user asking.
        /// </summary>
        public static bool LoadConnectionsAutomatically
        {
            get => Container.Resolve<IWorkbookConnectionsManager>().LoadConnectionsAutomatically;
            set => Container.Resolve<IWorkbookConnectionsManager>().LoadConnectionsAutomatically = value;
        }

        public static IConnectionScope GetConnectionScope(IAcumaticaConnection connection) =>
            Container.Resolve<IGetConnectionScope>().GetConnectionScope(connection);

        public static IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(Workbook workbook) =>
            GetLoadedConnections(workbook.Name);

        public static IReadOnlyCollection<AcumaticaConnection> GetLoadedConnections(string workbookName) =>
            Container.Resolve<IGetLoadedConnections>().GetLoadedConnections(workbookName);

        public static Task<LicenseStatus> GetLicenseStatusForUrlAsync(string url, bool useCache) =>
            Container.Resolve<ILicenseStatusProvider>().GetLicenseStatusAsync(
                url, useCache ? LicenseStatusCachingBehavior.AllowCached : LicenseStatusCachingBehavior.ForceReload);

        public static WorkbookOptions GetWorkbookOptions(Workbook workbook) =>
            Container.Resolve<IWorkbookOptionsManager>().GetWorkbookOptions(workbook.Name);

        public static void SaveConnectionsToWorkbook(Workbook workbook, IEnumerable<AcumaticaConnection> connections) =>
            Container.Resolve<IWorkbookConnectionsManager>().SaveConnectionsToWorkbook(workbook.Name, connections.ToList());
    }
}
