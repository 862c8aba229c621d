/*
 * Holds an async factory that starts once on the thread pool when Value is first read.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util
{
    public class LazyAsync<T>: Lazy<Task<T>>
    {
        public LazyAsync(Func<Task<T>> taskFactory) : base(() => Task.Factory.StartNew(taskFactory).Unwrap())
        {
        }
    }
}
