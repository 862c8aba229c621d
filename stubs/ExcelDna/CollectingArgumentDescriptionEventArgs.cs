// Stand-in for Excel-DNA IntelliSense's CollectingArgumentDescriptionEventArgs, written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ExcelDna.IntelliSense
{
    /// <summary>
    /// Raised while an argument's tooltip is built; handlers add lines shown under the
    /// argument's description.
    /// </summary>
    public class CollectingArgumentDescriptionEventArgs : EventArgs
    {
        public List<TextLine> AdditionalDescriptionLines { get; } = new List<TextLine>();
    }
}
