/*
 * These values are const, so other assemblies embed them at compile time and must be rebuilt after
 * any change.
 */
namespace Talbevia.Reports.ExcelInterop;

public static class ExcelConstants
{
    public const int MaxFormulaContentLength = 8192;
    public const int MaxStringValueLength = 255;
    public const int MaxColumnsCount = 16384;
}
