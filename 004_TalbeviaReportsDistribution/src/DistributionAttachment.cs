/*
 * Describes one attachment stored with a workbook: where it sits on a sheet, its file name and
 * type, and its bytes, with derived helpers for the full file name and the kind of file.
 */
using System.IO;
using System.Linq;

namespace Talbevia.Reports.Distribution
{
    public class DistributionAttachment
    {
        public string Guid { get; }

        public bool IsReference { get; }

        public int? CellRowIndex { get; }

        public int? CellColumnIndex { get; }

        public string FileName { get; }

        public string FileType { get; }

        public string WorksheetName { get; }

        public string Caption { get; }

        public byte[] Content { get; set; } // Not set when when a reference; fixed up during GetAttachmentsByWorksheetNameAsync.

        /// <summary>
        /// The type replaces any extension on the name, so 'report.xlsx' with type 'pdf' gives
        /// 'report.pdf'.
        /// </summary>
        public string FullFilename => Path.ChangeExtension(FileName, FileType);

        /// <summary>
        /// Both checks lowercase the type first, so 'PNG' counts as an image and 'PDF' as a PDF.
        /// </summary>
        public bool IsImage => new[] { "jpeg", "jpg", "png", "gif" }.Contains(FileType.ToLower());

        public bool IsPDF => FileType.ToLower() == "pdf";

        public DistributionAttachment(string guid, bool isReference, int? cellRowIndex, int? cellColumnIndex, string fileName, string fileType, string worksheetName, string caption, byte[] content)
        {
            Guid = guid;
            IsReference = isReference;
            CellRowIndex = cellRowIndex;
            CellColumnIndex = cellColumnIndex;
            FileName = fileName;
            FileType = fileType;
            WorksheetName = worksheetName;
            Caption = caption;
            Content = content;
        }
    }
}
