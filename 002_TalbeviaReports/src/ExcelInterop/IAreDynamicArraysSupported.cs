/*
 * Read-only flag reporting whether dynamic array formulas are supported.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IAreDynamicArraysSupported
{
bool AreDynamicArraysSupported{ get; }
}
}
