/*
 * Asynchronously produces a runtime Type for an inquiry, given its table name and key names.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry.Caching
{
    public interface IGenerateCustomInquiryType
    {
        Task<Type> GetAsync(string giName, string tableName, string[] keys);
    }
}
