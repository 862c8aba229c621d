using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a reference lacks the workbook and worksheet part it must carry.
    /// </summary>
    [Serializable]
    public class ReferenceNotFullyQualifiedException : TalbeviaException
    {
        public ReferenceNotFullyQualifiedException(string reference)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.ReferenceP0DoesNotHaveWorksheetNameQualification, reference))
        {
        }

        protected ReferenceNotFullyQualifiedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
