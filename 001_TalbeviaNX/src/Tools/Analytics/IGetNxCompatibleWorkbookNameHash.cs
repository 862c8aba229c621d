/*
 * Turns a workbook name into a string through a single Get call.
 */
namespace Talbevia.NX.Tools.Analytics
{
    public interface IGetNxCompatibleWorkbookNameHash
    {
        string Get(string workbookName);
    }
}
