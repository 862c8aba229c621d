// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;

    /// <summary>A worksheet's sort: its keys, its range and how it sorts.</summary>
    public interface Sort
    {
        SortFields SortFields { get; }
        XlYesNoGuess Header { get; set; }
        XlSortMethod SortMethod { get; set; }
        XlSortOrientation Orientation { get; set; }

        void SetRange(Range Rng);
        void Apply();
    }

    public interface SortFields
    {
        SortField Add(Range Key, [Optional] object SortOn, [Optional] object Order, [Optional] object CustomOrder, [Optional] object DataOption);
        void Clear();
    }

    /// <summary>Returned by SortFields.Add; no member is called.</summary>
    public interface SortField
    {
    }
}
