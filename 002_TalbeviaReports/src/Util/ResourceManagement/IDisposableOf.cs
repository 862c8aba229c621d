/*
 * Disposable holder that exposes a wrapped service value of the given type.
 */
using System;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Util.ResourceManagement
{
    public interface IDisposableOf<TService> : IDisposable
    {
        TService Value { get; }
    }
}
