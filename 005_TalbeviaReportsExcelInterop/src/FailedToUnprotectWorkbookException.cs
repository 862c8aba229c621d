/*
 * Signals that a workbook could not be unprotected automatically, using a fixed resource message.
 */
using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class FailedToUnprotectWorkbookException : TalbeviaException
    {
        public FailedToUnprotectWorkbookException()
            : base(Resources.FailedToAutomaticallyUnprotectWorkbook)
        {
        }
        /// <summary>
        /// Lets serialization rebuild the exception; it only forwards to the base.
        /// </summary>
        protected FailedToUnprotectWorkbookException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
