/*
 * Five command kinds numbered 0 to 4 by declaration order, so inserting one shifts every later
 * value.
 */
namespace Talbevia.NX.Interop
{
    public enum InteropRequestCommandType
    {
        DistributeAll,
        DistributeSelectedRows,
        CreateNewList,
        Validate,
        InsertFolderPath
    }
}
