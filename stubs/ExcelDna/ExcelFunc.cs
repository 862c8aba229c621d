// Stand-in for Excel-DNA's ExcelFunc, written from the add-in's calls.
namespace ExcelDna.Integration
{
    /// <summary>The work <see cref="ExcelAsyncUtil.Run"/> runs for an asynchronous function.</summary>
    public delegate object ExcelFunc();
}
