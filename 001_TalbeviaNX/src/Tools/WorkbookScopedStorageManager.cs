/*
 * Copies an Office web extension taskpane setup between Excel workbook files using the Open XML
 * SDK, and can later remove one extension from the copy. CopyIfNeeded saves the live source
 * workbook to a temporary file. It then clones that file's taskpane list and every web extension
 * part into the destination, but only when the destination has none yet. CleanUp reopens the
 * destination and removes the one extension whose store reference matches a fixed id, along with
 * its taskpane. Both methods skip password-protected destinations and WebDAV or SharePoint paths.
 */
using DocumentFormat.OpenXml.Packaging;
using System;
using System.IO;
using System.Linq;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.NX.Tools
{
    public class WorkbookScopedStorageManager : IWorkbookScopedStorageManager
    {
        /// <summary>
        /// Store reference Id that marks the web extension part CleanUp removes, compared by exact
        /// string equality.
        /// </summary>
        private const string _talbeviaNxStoreReferenceId = "9354f1a0-2841-46a9-b37a-3cdaefcebd94";

        private readonly IIsWebDavOrSharePointPath _isWebDavOrSharePointPath;
        private readonly IHandleProcessCorruptedState _handleProcessCorruptedState;
        private readonly IDeleteFile _deleteFile;

        public WorkbookScopedStorageManager(IIsWebDavOrSharePointPath isWebDavOrSharePointPath, IHandleProcessCorruptedState handleProcessCorruptedState, IDeleteFile deleteFile)
        {
            _isWebDavOrSharePointPath = isWebDavOrSharePointPath;
            _handleProcessCorruptedState = handleProcessCorruptedState;
            _deleteFile = deleteFile;
        }

        public void CleanUp(string destinationWorkbookPath, string destinationWorkbookPassword)
        {
            if (!IsDestinationWorkbookSupported(destinationWorkbookPath, destinationWorkbookPassword))
                return;

            using (var document = SpreadsheetDocument.Open(destinationWorkbookPath, true))
            {
                var webExPart = document.WebExTaskpanesPart;
                // This is null when there is no taskpanes part or no extension root has a matching
                // store reference; only the first match's relationship id is used.
                var nxPartRelationshipId = webExPart?.Parts
                    .Where(x => x.OpenXmlPart.RootElement?.GetFirstChild<DocumentFormat.OpenXml.Office2013.WebExtension.WebExtensionStoreReference>()?.Id == _talbeviaNxStoreReferenceId)
                    .Select(x => x.RelationshipId)
                    .FirstOrDefault();

                if (nxPartRelationshipId is null)
                    return;

                // The part is deleted first, then the taskpane whose part reference names the same
                // relationship id; if no taskpane matches, only the part is removed.
                webExPart.DeletePart(nxPartRelationshipId);
                webExPart.Taskpanes
                    .FirstOrDefault(x => (x as DocumentFormat.OpenXml.Office2013.WebExtentionPane.WebExtensionTaskpane)?.WebExtensionPartReference?.Id == nxPartRelationshipId)
                    ?.Remove();

                // Save is reached only after a matching part was removed, so an unchanged workbook
                // is not rewritten.
                document.Save();
            }
        }

        public void CopyIfNeeded(Microsoft.Office.Interop.Excel.Workbook sourceWorkbook, string destinationWorkbookPath, string destinationWorkbookPassword)
        {
            if (!IsDestinationWorkbookSupported(destinationWorkbookPath, destinationWorkbookPassword))
                return;

            // Open XML reads packages from files, so the live workbook's current state is saved to
            // a temporary copy first.
            var temporaryCopyPath = CreateTemporaryWorkbookCopy(sourceWorkbook);

            try
            {
                using (var document = SpreadsheetDocument.Open(temporaryCopyPath, false))
                {
                    var originalWebExPart = document.WebExTaskpanesPart;
                    // Returning here still runs the finally block, so the temporary copy is
                    // deleted on every exit path, including after a caught exception.
                    if (originalWebExPart is null)
                        return;

                    using (var copiedDocument = SpreadsheetDocument.Open(destinationWorkbookPath, true))
                    {
                        // An existing taskpanes part in the destination is left as it is, not
                        // merged.
                        if (copiedDocument.WebExTaskpanesPart != null)
                            return;

                        var copiedPart = copiedDocument.AddWebExTaskpanesPart();
                        copiedPart.Taskpanes = (DocumentFormat.OpenXml.Office2013.WebExtentionPane.Taskpanes)originalWebExPart.Taskpanes.CloneNode(true);

                        foreach (var originalWebExtensionPart in originalWebExPart.WebExtensionParts)
                        {
                            // Each part is added under the relationship id it had in the source,
                            // so the part references inside the cloned Taskpanes still resolve.
                            var id = originalWebExPart.GetIdOfPart(originalWebExtensionPart);
                            var copiedWebExtensionPart = copiedPart.AddNewPart<DocumentFormat.OpenXml.Packaging.WebExtensionPart>(id);
                            copiedWebExtensionPart.WebExtension = (DocumentFormat.OpenXml.Office2013.WebExtension.WebExtension)originalWebExtensionPart.WebExtension.CloneNode(true);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return; // We want to avoid cluttering debug messages with unhandled exceptions if WebEx content cannot be copied for whatever reason.
            }
            finally
            {
                _deleteFile.TryDeleteIfExists(temporaryCopyPath);
            }
        }

        /// <summary>
        /// This returns true only for a null or empty password on a path that is not WebDAV or
        /// SharePoint.
        /// </summary>
        private bool IsDestinationWorkbookSupported(string destinationWorkbookPath, string destinationWorkbookPassword)
        {
            if (!string.IsNullOrEmpty(destinationWorkbookPassword))
                return false;

            if (_isWebDavOrSharePointPath.IsWebDavOrSharePointPath(destinationWorkbookPath))
                return false;

            return true;
        }

        private string CreateTemporaryWorkbookCopy(Microsoft.Office.Interop.Excel.Workbook sourceWorkbook)
        {
            var extension = Path.GetExtension(sourceWorkbook.FullName);
            // The name comes from Name and the extension from FullName; for Name "Q1.xlsm" the
            // copy is written to the temp folder as "Q1.xlsm".
            var temporaryCopyPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(sourceWorkbook.Name) + extension);

            _handleProcessCorruptedState.RunSilent(() => sourceWorkbook.SaveCopyAs(temporaryCopyPath));

            return temporaryCopyPath;
        }
    }
}
