using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Base of the add-in's own exceptions, whose message is meant for the user. Title, when set,
    /// replaces the product name as the caption of the message box that shows the exception.
    /// </summary>
    [Serializable]
    public class TalbeviaException : Exception
    {
        public TalbeviaException()
        {
        }

        public TalbeviaException(string message)
            : base(message)
        {
        }

        public TalbeviaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TalbeviaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Title = info.GetString(nameof(Title));
            ShouldOfferStackTraceDetails = info.GetBoolean(nameof(ShouldOfferStackTraceDetails));
        }

        public string Title { get; set; }

        /// <summary>
        /// Whether the user is offered the technical details (stack trace) along with the message.
        /// </summary>
        public bool ShouldOfferStackTraceDetails { get; set; } = true;

        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Title), Title);
            info.AddValue(nameof(ShouldOfferStackTraceDetails), ShouldOfferStackTraceDetails);
        }
    }
}
