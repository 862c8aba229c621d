/*
 * Reply to a waited request; Result carries text such as a count.
 */
namespace Talbevia.NX.Tools.VbaInterop
{
    public class VbaInteropResponse
    {
        public VbaCommandName Command { get; set; }

        public string Result { get; set; }
    }
}
