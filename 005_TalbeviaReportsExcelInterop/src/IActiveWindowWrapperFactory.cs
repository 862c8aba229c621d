/*
 * Parameterless factory that produces a WindowWrapper, named for the currently active window.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IActiveWindowWrapperFactory
    {
        WindowWrapper Create();
    }
}
