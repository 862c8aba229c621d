/*
 * Saves a copy of an Excel workbook under a random name in the temp folder as soon as it is
 * constructed. On asynchronous disposal it switches to the macro context, closes that copy without
 * saving if Excel has it open, and deletes the file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public class CreateTemporaryWorkbookCopyScope : ManagedAsyncDisposableBase, ICreateTemporaryWorkbookCopyScope
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IFindWorkbook _findWorkbook;
        private readonly IDeleteFile _deleteFile;

        public string FileToDeletePath { get; }

        public CreateTemporaryWorkbookCopyScope(IHandleProcessCorruptedState handleProcessCorruptedState, ISwitchToMacroContext switchToMacroContext,
                                                IFindWorkbook findWorkbook, IDeleteFile deleteFile, object workbook)
        {
            _switchToMacroContext = switchToMacroContext;
            _findWorkbook = findWorkbook;
            _deleteFile = deleteFile;

            // The argument is typed as object and cast here, so a non-Workbook argument throws
            // InvalidCastException.
            var sourceWorkbook = (Workbook) workbook;

            var extension = Path.GetExtension(sourceWorkbook.FullName);
            // Keeps the source extension, so Report.xlsm yields a temp name such as
            // k3j2h1g0.q9w.xlsm.
            FileToDeletePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

            // The copy is written with Excel alerts suppressed, through the access-violation
            // handler.
            handleProcessCorruptedState.RunSilent(() => sourceWorkbook.SaveCopyAs(FileToDeletePath));
        }

        protected override async Task OnDisposeAsync()
        {
            await _switchToMacroContext.YieldAsync();

            var temporaryWorkbook = _findWorkbook.FindByName(Path.GetFileName(FileToDeletePath));

            // A lookup by file name alone could return another workbook with the same name, so the
            // full path is compared, ignoring case, before closing.
            if (temporaryWorkbook != null && temporaryWorkbook.FullName.Equals(FileToDeletePath, StringComparison.OrdinalIgnoreCase))
                temporaryWorkbook.Close(false);

            // Deletion runs whether or not a matching open workbook was found.
            _deleteFile.TryDeleteIfExists(FileToDeletePath);
        }
    }
}
