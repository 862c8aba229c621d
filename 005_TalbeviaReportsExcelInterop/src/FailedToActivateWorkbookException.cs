/*
 * Wraps a COM failure raised while activating a workbook in a TalbeviaException. The message comes
 * from the FailedToActivateTheWorkbook resource, and the COMException is kept as the inner
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class FailedToActivateWorkbookException : TalbeviaException
    {
        public FailedToActivateWorkbookException(COMException innerException)
            : base(Resources.FailedToActivateTheWorkbook, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that the [Serializable] attribute relies on to rebuild the
        /// exception; it passes all state to the base.
        /// </summary>
        protected FailedToActivateWorkbookException(
            SerializationInfo info,
            StreamingContext context
        )
            : base(info, context)
        {
        }
    }
}
