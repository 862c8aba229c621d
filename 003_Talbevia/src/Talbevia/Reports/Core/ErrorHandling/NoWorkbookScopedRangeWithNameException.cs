using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a workbook has no workbook-scoped range with the requested name.
    /// </summary>
    [Serializable]
    public class NoWorkbookScopedRangeWithNameException : TalbeviaException
    {
        public NoWorkbookScopedRangeWithNameException(string name)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.NoWorkbookScopedRangeNameP0Found, name))
        {
        }

        protected NoWorkbookScopedRangeWithNameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
