/*
 * Exception raised when no open or connecting socket can be found for a workbook; it carries that
 * workbook's name. GetObjectData writes WorkbookName under its property name and the protected
 * constructor reads it back, so the name survives serialization.
 */
using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.NX.Tools.Communication
{
    [Serializable]
    internal class SocketNotReadyException : TalbeviaException, ISerializable
    {
        public string WorkbookName { get; }

        public SocketNotReadyException(string workbookName)
        {
            WorkbookName = workbookName;
        }

        protected SocketNotReadyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            WorkbookName = info.GetString(nameof(WorkbookName));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(WorkbookName), WorkbookName);
        }
    }
}
