/*
 * Declares a serializable exception that derives from TalbeviaException and carries only a
 * message.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
    [Serializable]
    public class MessageBoxException : TalbeviaException
    {
        /// <summary>
        /// Rebuilds an instance from serialized data by passing both arguments to the base.
        /// </summary>
        protected MessageBoxException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MessageBoxException(string message) : base(message) { }
    }
}
