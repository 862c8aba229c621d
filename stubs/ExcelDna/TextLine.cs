// Stand-in for Excel-DNA IntelliSense's TextLine, written from the add-in's calls.
using System.Collections.Generic;
using System.Linq;

namespace ExcelDna.IntelliSense
{
    /// <summary>One line of tooltip text: the runs, in order.</summary>
    public class TextLine : List<TextRun>
    {
        public override string ToString() => string.Concat(this.Select(run => run?.Text));
    }
}
