/*
 * Signals that a named worksheet could not be unprotected automatically; the name is embedded in
 * the message text.
 */
using System;
using System.Runtime.Serialization;

using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class FailedToUnprotectWorksheetException : TalbeviaException
    {
        /// <summary>
        /// Message is built once here by formatting the resource template with worksheetName.
        /// </summary>
        public FailedToUnprotectWorksheetException(string worksheetName)
            : base(Resources.FailedToAutomaticallyUnprotectWorksheetP0.Format(worksheetName))
        {
        }
        protected FailedToUnprotectWorksheetException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
