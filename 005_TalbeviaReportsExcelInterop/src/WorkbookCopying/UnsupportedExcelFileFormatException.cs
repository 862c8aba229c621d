/*
 * Exception carrying a fixed English message that names the unsupported file extension.
 */
using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    [Serializable]
    public class UnsupportedExcelFileFormatException : TalbeviaException
    {
        /// <summary>
        /// The extension is appended as given: ".ods" gives "Unsupported Excel File Format: .ods",
        /// and null leaves nothing after the colon.
        /// </summary>
        public UnsupportedExcelFileFormatException(string extension)
            : base("Unsupported Excel File Format: " + extension)
        {

        }

        protected UnsupportedExcelFileFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
