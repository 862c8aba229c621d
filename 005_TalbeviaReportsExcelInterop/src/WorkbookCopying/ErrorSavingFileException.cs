/*
 * Exception for a failed save while copying a workbook. Its message comes from a resource format
 * filled with the target path and the inner exception's HResult.
 */
using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    /// <summary>
    /// Thrown when attempting to copy a workbook and the process fails
    /// </summary>
    [Serializable]
    public class ErrorSavingFileException : TalbeviaException
    {
        /// <summary>
        /// exception must not be null, because its HResult is read while building the message.
        /// </summary>
        public ErrorSavingFileException(string targetFilePath, Exception exception)
            : base(Resources.ErrorSavingFile.Format(targetFilePath, exception.HResult), exception)
        {

        }

        /// <summary>
        /// Lets the serialized exception be rebuilt from SerializationInfo.
        /// </summary>
        protected ErrorSavingFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
