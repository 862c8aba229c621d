/*
 * Asynchronously enters a request scope and hands back an IDisposable tied to that entry.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.RestApi
{
    public interface IConcurrentAcumaticaRequestScope
    {
        Task<IDisposable> EnterAsync();
    }
}
