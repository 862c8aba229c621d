using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Exceptions
{
    /// <summary>
    /// Thrown when the service metadata holds no entity with the given name, for example a generic
    /// inquiry that was deleted on the server.
    /// </summary>
    public class MetadataEntityNotFoundException : TalbeviaException
    {
        public MetadataEntityNotFoundException(string entityName)
            : base(Resources.FunctionGIInquiryNotFound + " " + entityName)
        {
            EntityName = entityName;
        }

        public string EntityName { get; }
    }
}
