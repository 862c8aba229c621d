// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>The rest of ListObject; 001's embedded part declares HeaderRowRange and TableStyle.</summary>
    public partial interface ListObject
    {
        string Name { get; set; }
        Range DataBodyRange { get; }
        ListColumns ListColumns { get; }
        AutoFilter AutoFilter { get; }
    }

    public interface ListObjects : IEnumerable
    {
        ListObject this[object Index] { get; }
        int Count { get; }
        ListObject Add([Optional, DefaultParameterValue(XlListObjectSourceType.xlSrcRange)] XlListObjectSourceType SourceType, [Optional] object Source, [Optional] object LinkSource, [Optional, DefaultParameterValue(XlYesNoGuess.xlGuess)] XlYesNoGuess XlListObjectHasHeaders, [Optional] object Destination, [Optional] object TableStyleName);
    }

    public interface ListColumns : IEnumerable
    {
        ListColumn this[object Index] { get; }
        int Count { get; }
        ListColumn Add([Optional] object Position, [Optional] object AlwaysInsert);
    }
}
