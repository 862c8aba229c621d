/*
 * Defers an async factory until Value is first read, then starts it once on the thread pool and
 * unwraps the inner task; GetAwaiter lets the instance be awaited directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util
{
    public class AsyncLazy<TValue> : Lazy<Task<TValue>>
    {
        public AsyncLazy(Func<Task<TValue>> taskFactory) : base(() => Task.Factory.StartNew(() => taskFactory()).Unwrap())
        {
        }

        public TaskAwaiter<TValue> GetAwaiter()
        {
            return Value.GetAwaiter();
        }
    }
}
