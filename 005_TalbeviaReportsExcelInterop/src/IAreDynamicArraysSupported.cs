/*
 * Read-only flag reporting whether the running Excel supports dynamic array formulas.
 */
namespace Talbevia.Reports.ExcelInterop;

public interface IAreDynamicArraysSupported
{
    bool AreDynamicArraysSupported { get; }
}
