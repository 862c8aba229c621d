/*
 * Six response states numbered 0 to 5 by declaration order, so any reordering changes later
 * values.
 */
namespace Talbevia.NX.Interop
{
    public enum InteropResponseStatus
    {
        InProgress,
        PendingWithAttachments,
        Pending,
        Success,
        Failure,
        RefreshingWorkbook
    }
}
