// Stand-in for Excel-DNA IntelliSense's TextRun, written from the add-in's calls.
using System.Drawing;

namespace ExcelDna.IntelliSense
{
    /// <summary>A piece of tooltip text in one font style. Plain data.</summary>
    public class TextRun
    {
        public string Text { get; set; }

        public FontStyle Style { get; set; }

        public override string ToString() => Text ?? string.Empty;
    }
}
