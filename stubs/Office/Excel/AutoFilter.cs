// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;

    public interface AutoFilter
    {
        Filters Filters { get; }
        Range Range { get; }
        void ApplyFilter();
        void ShowAllData();
    }

    /// <summary>One Filter per column of the filtered range.</summary>
    public interface Filters : IEnumerable
    {
    }

    public interface Filter
    {
        bool On { get; }
        XlAutoFilterOperator Operator { get; }
        dynamic Criteria1 { get; }
        dynamic Criteria2 { get; }
    }
}
