/*
 * Message received from the add-in asking for refresh or operation callbacks to run.
 */
namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

public class VbaCallbackRequest
{
    public VbaCallbackType Type { get; set; }
    /// <summary>
    /// The listener skips operation-complete messages where this is null.
    /// </summary>
    public VbaCommandName? OperationName { get; set; }
}
