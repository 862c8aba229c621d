using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.Connection
{
    /// <summary>
    /// A call to the ERP server failed: its login or logout was refused, or a URI could not be read
    /// (Uri, with the last failure as the inner exception).
    /// </summary>
    [Serializable]
    public class TalbeviaWebException : TalbeviaException
    {
        public TalbeviaWebException(string message)
            : base(message)
        {
        }

        public TalbeviaWebException(string message, string uri, Exception innerException)
            : base($"{message}: {uri}", innerException)
        {
            Uri = uri;
        }

        protected TalbeviaWebException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Uri = info.GetString(nameof(Uri));
        }

        public string Uri { get; }

        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Uri), Uri);
        }
    }
}
