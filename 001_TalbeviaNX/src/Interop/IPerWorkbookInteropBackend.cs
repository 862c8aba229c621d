/*
 * Per-workbook contract keyed by workbook name: start, stop, and resolve a service type scoped to
 * that one workbook.
 */
namespace Talbevia.NX.Interop
{
    public interface IPerWorkbookInteropBackend
    {
        void StartIfNeeded(string workbookName);
        void StopIfNeeded(string workbookName);
        TService ResolveWorkbookScoped<TService>(string workbookName);
    }
}
