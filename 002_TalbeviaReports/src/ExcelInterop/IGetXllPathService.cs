/*
 * Read-only string property that holds the XLL path.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IGetXllPathService
{
string XllPath { get; }
}
}
