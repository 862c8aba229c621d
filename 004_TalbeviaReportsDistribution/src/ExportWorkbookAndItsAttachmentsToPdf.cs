using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Exports the chosen worksheets to one PDF through Excel, each followed by its image
    /// attachments, one per page on a temporary worksheet placed right after it.
    /// </summary>
    public class ExportWorkbookAndItsAttachmentsToPdf : IExportWorkbookAndItsAttachmentsToPdf
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IDistributionAttachmentsManager _distributionAttachmentsManager;
        private readonly Func<ITemporaryDirectoryScope> _temporaryDirectoryScopeFactory;
        private readonly IExcelScopeFactory<IDeleteCreatedWorksheetsScope, object> _deleteCreatedWorksheetsScopeFactory;
        private readonly IExcelScopeFactory<IRestoreActiveWorksheetScope, object> _restoreActiveWorksheetScopeFactory;

        public ExportWorkbookAndItsAttachmentsToPdf(
            ISwitchToMacroContext switchToMacroContext,
            IDistributionAttachmentsManager distributionAttachmentsManager,
            Func<ITemporaryDirectoryScope> temporaryDirectoryScopeFactory,
            IExcelScopeFactory<IDeleteCreatedWorksheetsScope, object> deleteCreatedWorksheetsScopeFactory,
            IExcelScopeFactory<IRestoreActiveWorksheetScope, object> restoreActiveWorksheetScopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _distributionAttachmentsManager = distributionAttachmentsManager;
            _temporaryDirectoryScopeFactory = temporaryDirectoryScopeFactory;
            _deleteCreatedWorksheetsScopeFactory = deleteCreatedWorksheetsScopeFactory;
            _restoreActiveWorksheetScopeFactory = restoreActiveWorksheetScopeFactory;
        }

        public async Task<string> ExportWorkbookAsync(
            Workbook workbook,
            IReadOnlyCollection<string> sheetNames,
            IReadOnlyDictionary<string, string> blueprintInstanceInitialNameByFinalName,
            string targetPath,
            string password,
            CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Excel writes PDFs without encryption, so a password cannot be honoured; failing is
            // safer than sending an unprotected file.
            if (!string.IsNullOrEmpty(password))
            {
                throw new NotSupportedException("A password cannot be set on a PDF exported by Excel.");
            }

            var attachmentsByWorksheetName = await _distributionAttachmentsManager.GetAttachmentsByWorksheetNameAsync(workbook);
            await _switchToMacroContext.YieldAsync();

            // As with workbook copies, an empty selection means every visible worksheet.
            var worksheetNames = (sheetNames.Any()
                    ? sheetNames
                    : workbook.Worksheets.OfType<Worksheet>().Where(x => x.Visible == XlSheetVisibility.xlSheetVisible).Select(x => x.Name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();

            // Attachment parts name the sheet as it was when their formulas were calculated, which
            // for a blueprint instance is its name before renaming.
            IReadOnlyCollection<DistributionAttachment> GetAttachments(string worksheetName) =>
                attachmentsByWorksheetName.TryGetValue(
                    blueprintInstanceInitialNameByFinalName.TryGetValue(worksheetName, out var initialName) ? initialName : worksheetName,
                    out var attachments)
                    ? attachments
                    : Array.Empty<DistributionAttachment>();

            // Only images can be placed on a sheet; checking first leaves the workbook untouched.
            var unsupportedAttachment = worksheetNames.SelectMany(GetAttachments).FirstOrDefault(x => !x.IsImage);
            if (unsupportedAttachment != null)
            {
                throw new NotSupportedException($"The attachment '{unsupportedAttachment.FullFilename}' of worksheet '{unsupportedAttachment.WorksheetName}' is not an image and cannot be exported to PDF by Excel.");
            }

            using var temporaryDirectoryScope = _temporaryDirectoryScopeFactory();
            // Disposed in reverse order: the sheet selection is restored before the temporary
            // attachment sheets are deleted.
            await using var deleteCreatedWorksheetsScope = await _deleteCreatedWorksheetsScopeFactory.CreateAsync(workbook);
            await using var restoreActiveWorksheetScope = await _restoreActiveWorksheetScopeFactory.CreateAsync(workbook);

            var exportedWorksheetNames = new List<string>();
            var attachmentIndex = 0;
            foreach (var worksheetName in worksheetNames)
            {
                exportedWorksheetNames.Add(worksheetName);
                var previousWorksheet = (Worksheet)workbook.Worksheets[worksheetName];

                foreach (var attachment in GetAttachments(worksheetName))
                {
                    token.ThrowIfCancellationRequested();
                    await _switchToMacroContext.YieldAsync();

                    var picturePath = Path.Combine(temporaryDirectoryScope.DirectoryPath, $"{++attachmentIndex}.{attachment.FileType}");
                    File.WriteAllBytes(picturePath, attachment.Content);

                    previousWorksheet = AddAttachmentWorksheet(workbook, previousWorksheet, attachment, picturePath);
                    exportedWorksheetNames.Add(previousWorksheet.Name);
                }
            }

            token.ThrowIfCancellationRequested();
            await _switchToMacroContext.YieldAsync();

            // Exporting the active sheet of a group exports every grouped sheet, in tab order, into
            // one file.
            ((Sheets)workbook.Worksheets[exportedWorksheetNames.Cast<object>().ToArray()]).Select(true);
            ((Worksheet)workbook.ActiveSheet).ExportAsFixedFormat(
                XlFixedFormatType.xlTypePDF,
                targetPath,
                XlFixedFormatQuality.xlQualityStandard,
                true,
                false,
                Type.Missing,
                Type.Missing,
                false,
                Type.Missing);

            return targetPath;
        }

        /// <summary>
        /// The new sheet holds the caption (or file name) in A1 and the picture below it, scaled to
        /// print on a single page.
        /// </summary>
        private static Worksheet AddAttachmentWorksheet(Workbook workbook, Worksheet after, DistributionAttachment attachment, string picturePath)
        {
            var worksheet = (Worksheet)workbook.Worksheets.Add(Type.Missing, after, 1, Type.Missing);
            ((Range)worksheet.Cells[1, 1]).Value2 = string.IsNullOrWhiteSpace(attachment.Caption) ? attachment.FullFilename : attachment.Caption;

            var pictureCell = (Range)worksheet.Cells[2, 1];
            worksheet.Shapes.AddPicture(picturePath, MsoTriState.msoFalse, MsoTriState.msoTrue, Convert.ToSingle(pictureCell.Left), Convert.ToSingle(pictureCell.Top), -1, -1);

            worksheet.PageSetup.Zoom = false;
            worksheet.PageSetup.FitToPagesWide = 1;
            worksheet.PageSetup.FitToPagesTall = 1;

            return worksheet;
        }
    }
}
