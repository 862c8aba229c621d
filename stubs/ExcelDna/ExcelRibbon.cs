// Stand-in for Excel-DNA's ExcelRibbon, written from the add-in's calls.
using System;

namespace ExcelDna.Integration.CustomUI
{
    /// <summary>
    /// Base of an add-in's ribbon class. The ribbon's callbacks (OnLoad, GetLabel...) are plain
    /// public methods of the subclass, called by the host with its own <see cref="IRibbonUI"/> and
    /// <see cref="IRibbonControl"/> objects.
    /// </summary>
    public abstract class ExcelRibbon
    {
        /// <summary>
        /// The ribbon's customUI XML. Excel-DNA's own answer comes from the add-in's .dna file, which
        /// the stand-in has none of: a ribbon that has XML overrides this.
        /// </summary>
        public virtual string GetCustomUI(string RibbonID)
        {
            return null;
        }

        /// <summary>
        /// Called by the host as Excel begins to close; subclasses override it and call the base,
        /// which has nothing of its own to release here (no COM add-in connection).
        /// </summary>
        public virtual void OnBeginShutdown(ref Array custom)
        {
        }
    }
}
