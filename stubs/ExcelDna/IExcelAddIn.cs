// Stand-in for Excel-DNA's IExcelAddIn, written from the add-in's calls.
namespace ExcelDna.Integration
{
    /// <summary>
    /// Implemented by an add-in's start class; <see cref="ExcelDnaHost.LoadAddIn"/> creates it and
    /// calls <see cref="AutoOpen"/>, <see cref="ExcelDnaHost.UnloadAddIn"/> calls <see cref="AutoClose"/>.
    /// </summary>
    public interface IExcelAddIn
    {
        void AutoOpen();

        void AutoClose();
    }
}
