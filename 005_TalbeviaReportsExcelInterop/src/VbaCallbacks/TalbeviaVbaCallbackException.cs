/*
 * Exception raised when a VBA callback macro fails. It carries the fully qualified macro name
 * alongside the original error, which becomes its inner exception, and keeps that name through
 * binary serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
    [Serializable]
    public class TalbeviaVbaCallbackException : TalbeviaException, ISerializable
    {
        /// <summary>
        /// The message is the resource text formatted with the macro name.
        /// </summary>
        public TalbeviaVbaCallbackException(string fullyQualifiedMacroName, Exception innerException)
            : base(Resources.ErrorOccurredInvokingVbaRefreshCallbackP0.Format(fullyQualifiedMacroName), innerException)
        {
            FullyQualifiedMacroName = fullyQualifiedMacroName;
        }

        protected TalbeviaVbaCallbackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the value that GetObjectData stores under the same key,
            // nameof(FullyQualifiedMacroName), so renaming the property changes both keys in step.
            FullyQualifiedMacroName = info.GetString(nameof(FullyQualifiedMacroName));
        }

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(FullyQualifiedMacroName), FullyQualifiedMacroName);
        }

        public string FullyQualifiedMacroName { get; }
    }
}
