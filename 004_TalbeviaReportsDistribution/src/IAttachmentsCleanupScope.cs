/*
 * Pairs an awaitable delete-all-attachments call with asynchronous disposal, so callers can use
 * await using.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Distribution
{
    public interface IAttachmentsCleanupScope : IAsyncDisposable
    {
        Task DeleteAllAttachmentsAsync();
    }
}
