// Stand-in for Excel-DNA's ExcelEmpty, written from the add-in's calls.
namespace ExcelDna.Integration
{
    /// <summary>The value of an empty cell; there is one instance, <see cref="Value"/>.</summary>
    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();

        private ExcelEmpty()
        {
        }

        public override string ToString() => "ExcelEmpty";
    }
}
