/*
 * Payload holding the version string the WebSocket server sends each workbook when it connects.
 */
namespace Talbevia.NX.Tools.Communication
{
    public class ToolsVersionInfo
    {
        public string Version { get; set; }
    }
}
