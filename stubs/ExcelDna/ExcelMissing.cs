// Stand-in for Excel-DNA's ExcelMissing, written from the add-in's calls.
namespace ExcelDna.Integration
{
    /// <summary>
    /// The value of an argument left out of a call; there is one instance, <see cref="Value"/>.
    /// <see cref="ExcelDnaHost.CallFunction"/> passes it for omitted trailing object arguments.
    /// </summary>
    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();

        private ExcelMissing()
        {
        }

        public override string ToString() => "ExcelMissing";
    }
}
