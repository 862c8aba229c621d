/*
 * Command sent to the add-in, with optional sheet or range text and, for operation-callback
 * commands, the operation name.
 */
namespace Talbevia.NX.Tools.VbaInterop
{
    public class VbaInteropRequest
    {
        public VbaCommandName Command { get; set; }
        public bool ShouldSignalUponCompletion { get; set; }
        public string SheetNameOrRangeAddress { get; set; }
        public VbaCommandName? OperationName { get; set; }
    }
}
