/*
 * Disposable cache that exposes its filter and element Type. It asynchronously reads all objects
 * for a filter, or one object by its keys.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry.Caching
{
    public interface IInquiryCache : IDisposable
    {
        string CacheFilter { get; }

        Type Type { get; }

        Task<object[]> GetAsync(string filter);

        Task<object> GetByKeysAsync(string filter, object[] keys);
    }
}
