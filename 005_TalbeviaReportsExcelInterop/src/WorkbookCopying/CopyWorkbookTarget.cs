/*
 * Holds an immutable pair of paths for a workbook copy: the final target path and an optional
 * temporary local path, which stays null when omitted.
 */
namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    public class CopyWorkbookTarget
    {
        public string TargetFilePath { get; }
        public string TemporaryLocalTargetPath { get; }

        public CopyWorkbookTarget(string targetFilePath, string temporaryLocalTargetPath = null)
        {
            TargetFilePath = targetFilePath;
            TemporaryLocalTargetPath = temporaryLocalTargetPath;
        }
    }
}
