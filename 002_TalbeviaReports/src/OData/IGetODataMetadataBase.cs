/*
 * Disposable, asynchronous source of metadata text with a forced clear. It is generic over a
 * string-record class that has a parameterless constructor.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.Data;

namespace Talbevia.Reports.OData
{
    public interface IGetODataMetadataBase<TMetadataDatabaseRecord> : IDisposable
        where TMetadataDatabaseRecord : class, IStringRecord, new()
    {
        Task<string> GetAsync();
        Task ForceClearAsync();
    }
}
