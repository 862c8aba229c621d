using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports
{
    /// <summary>
    /// Thrown when the server at the URL lacks the customization package that the writeback
    /// endpoint comes with.
    /// </summary>
    [Serializable]
    public class MissingCustomizationPackageException : TalbeviaException
    {
        public MissingCustomizationPackageException(string url)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.MissingCustomizationPackageException, url))
        {
        }

        protected MissingCustomizationPackageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
