// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The rest of Borders; 001's embedded part declares Color and LineStyle (of all the edges).
    /// The indexer is Excel's default member _Default: one edge's border.
    /// </summary>
    public partial interface Borders
    {
        [IndexerName("_Default")]
        Border this[XlBordersIndex Index] { get; }
    }

    public interface Border
    {
        dynamic LineStyle { get; set; }
    }
}
