/*
 * Registers a keypress listener for one key, and unregisters that listener later.
 */
using System.Windows.Forms;

namespace Talbevia.Reports.WinApi
{
    public interface IGlobalKeyboardHook
    {
        void RegisterListener(IKeypressListener listener, Keys key);
        void UnregisterListener(IKeypressListener listener);
    }
}
