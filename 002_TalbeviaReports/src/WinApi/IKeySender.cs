/*
 * Sends a single keystroke command string.
 */
namespace Talbevia.Reports.WinApi
{
    public interface IKeySender
    {
        void Send(string command);
    }
}
