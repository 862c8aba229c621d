// Stand-in for Excel-DNA IntelliSense's IGetExcelListSeparator, written from the add-in's calls.
namespace ExcelDna.IntelliSense
{
    /// <summary>The character that separates a formula's arguments (',' or ';' and so on).</summary>
    public interface IGetExcelListSeparator
    {
        char ListSeparator { get; }
    }
}
