using System;
using System.Globalization;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when a blueprint names a parameter for which the distribution list has no custom column.
    /// </summary>
    [Serializable]
    public class BlueprintCustomColumnDoesNotExistException : TalbeviaException
    {
        public BlueprintCustomColumnDoesNotExistException(string sourceWorksheetName, string customColumnName)
            : base(string.Format(CultureInfo.CurrentCulture, Resources.BlueprintForWorksheetP0HasParameterP1ButNoSuchCustomColumn, sourceWorksheetName, customColumnName))
        {
        }

        protected BlueprintCustomColumnDoesNotExistException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
