/*
 * Maps entity types to inquiry names and modules, and creates or deletes the inquiry for a type.
 * It also lists all entity types and the names of the OData inquiries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry
{
    public interface IManageInquiry
    {
        Task CreateInquiryAsync(Type entityType);
        Task DeleteInquiryAsync(Type entityType);
        string GetInquiryModule(Type entityType);
        string GetInquiryName(Type entityType);
        IEnumerable<Type> GetAllEntityTypes();

        Task<HashSet<string>> GetODataInquiryListAsync();
    }
}
