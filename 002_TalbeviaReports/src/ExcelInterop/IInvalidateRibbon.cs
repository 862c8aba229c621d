/*
 * Parameterless command that invalidates the ribbon user interface.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IInvalidateRibbon
{
void InvalidateRibbon( );
}
}
