// Stand-in for Excel-DNA's IRibbonControl, written from the add-in's calls.
namespace ExcelDna.Integration.CustomUI
{
    /// <summary>The ribbon control a callback is made for; the host implements it.</summary>
    public interface IRibbonControl
    {
        string Id { get; }

        string Tag { get; }
    }
}
