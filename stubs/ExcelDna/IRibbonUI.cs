// Stand-in for Excel-DNA's IRibbonUI, written from the add-in's calls.
namespace ExcelDna.Integration.CustomUI
{
    /// <summary>
    /// The loaded ribbon, handed to the ribbon's OnLoad callback; the host implements it.
    /// </summary>
    public interface IRibbonUI
    {
        /// <summary>Asks for every control's callbacks to be called again.</summary>
        void Invalidate();
    }
}
