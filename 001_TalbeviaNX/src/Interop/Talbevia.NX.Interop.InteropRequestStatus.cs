/*
 * Two request states with implicit values 0 and 1, in declaration order.
 */
namespace Talbevia.NX.Interop
{
    public enum InteropRequestStatus
    {
        Initial,
        Continuation
    }
}
