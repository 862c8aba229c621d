using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// A ribbon callback needs the control's Tag, but the ribbon XML did not set one.
    /// </summary>
    [Serializable]
    public class RibbonControlTagIsNotSetException : Exception
    {
        public RibbonControlTagIsNotSetException()
            : base("The Tag of the ribbon control is not set.")
        {
        }

        protected RibbonControlTagIsNotSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
