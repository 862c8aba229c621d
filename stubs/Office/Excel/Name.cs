// Stand-in for the Office interop declarations (not served): members the add-in calls.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The rest of Name; 001's embedded part declares _Default and Comment.</summary>
    public partial interface Name
    {
        string Name { get; set; }
        string Value { get; set; }
        dynamic Parent { get; }
        dynamic RefersTo { get; set; }
        Range RefersToRange { get; }
        void Delete();
    }
}
