/*
 * Reacts to a key press and returns a boolean result.
 */
namespace Talbevia.Reports.WinApi
{
    public interface IKeypressListener
    {
        bool HandlePress();
    }
}
