/*
 * Exception for when auto-filter information on a worksheet cannot be read; it builds its message
 * from a resource text and the worksheet name, and keeps the underlying exception.
 */
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.ExcelInterop
{
    [Serializable]
    public class CouldNotReadAutoFilterInfoException : TalbeviaException
    {
        /// <summary>
        /// The worksheet name goes into the resource message, and the caught exception becomes the
        /// inner exception.
        /// </summary>
        public CouldNotReadAutoFilterInfoException(string worksheetName, Exception exception) :
            base(Resources.CouldNotReadAutoFilterInfoOnP0.Format(worksheetName), exception)
        {
        }

        /// <summary>
        /// Used when deserializing; the base class restores the state.
        /// </summary>
        protected CouldNotReadAutoFilterInfoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
