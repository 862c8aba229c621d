using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when the ribbon cannot be reached because the add-in was not initialized or is disabled.
    /// </summary>
    [Serializable]
    public class RibbonInaccessibleAddinNotInitializedOrDisabledException : TalbeviaException
    {
        public RibbonInaccessibleAddinNotInitializedOrDisabledException()
            : base(Resources.RibbonInaccessibleAddinWasNotInitializedOrDisabled)
        {
        }

        protected RibbonInaccessibleAddinNotInitializedOrDisabledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
