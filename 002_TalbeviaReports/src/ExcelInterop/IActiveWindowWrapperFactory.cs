/*
 * Factory method returning a WindowWrapper, named for the active window.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IActiveWindowWrapperFactory
{
WindowWrapper Create( );
}
}
