using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    /// <summary>
    /// Thrown to let the caller know that OneDrive is busy and the operation should be tried again later
    /// </summary>
    [Serializable]
    public class OneDriveIsBusyException : TalbeviaException
    {
        /// <summary>
        /// Carries no data; callers catch this type to tell the user to retry later.
        /// </summary>
        public OneDriveIsBusyException()
            : base(Resources.OneDriveIsBusyTryAgainLater)
        {

        }
        /// <summary>
        /// Deserialization constructor required for a [Serializable] exception.
        /// </summary>
        protected OneDriveIsBusyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
