// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;

    public interface _Chart
    {
        string Name { get; set; }
        dynamic Parent { get; }
        XlSheetVisibility Visible { get; set; }

        void Select([Optional] object Replace);
        dynamic SeriesCollection([Optional] object Index);
    }

    /// <summary>The chart events; the add-in subscribes to none of them.</summary>
    public interface ChartEvents_Event
    {
    }

    /// <summary>The coclass interface: the members of _Chart and the chart events.</summary>
    public interface Chart : _Chart, ChartEvents_Event
    {
    }
}
