using System.Threading.Tasks;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// An inquiry exists when the connection's EDM model has an entity type of its name (ignoring
    /// case); a blank name never exists.
    /// </summary>
    public class DoesInquiryExistService : IDoesInquiryExist
    {
        private readonly IGetEdmModelEntity _getEdmModelEntity;

        public DoesInquiryExistService(IGetEdmModelEntity getEdmModelEntity)
        {
            _getEdmModelEntity = getEdmModelEntity;
        }

        public async Task<bool> GetDoesInquiryExistAsync(string inquiryName)
        {
            return await _getEdmModelEntity.FindEntityAsync(inquiryName) != null;
        }
    }
}
