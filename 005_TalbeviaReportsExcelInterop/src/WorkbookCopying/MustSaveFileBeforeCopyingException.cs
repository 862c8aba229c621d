using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    /// <summary>
    /// Thrown when attempting to copy the current (in-memory) version of the current Excel file, and that file is unsaved
    /// </summary>
    [Serializable]
    public class MustSaveFileBeforeCopyingException : TalbeviaException
    {
        /// <summary>
        /// The message asks the user to save first, because the copy is made from the saved file
        /// and not the in-memory one.
        /// </summary>
        public MustSaveFileBeforeCopyingException() : base(Resources.MustSaveFileBeforeSaveCopyWithoutFormulas)
        {
            // Title is overridden so the error appears under the save-copy-without-formulas dialog
            // title.
            Title = Resources.SaveCopyWithoutFormulasDialogTitle;
        }

        protected MustSaveFileBeforeCopyingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
