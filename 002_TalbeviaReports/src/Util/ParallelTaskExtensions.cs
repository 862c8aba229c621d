/*
 * Awaits four tasks in argument order and returns their results as a tuple; a fault in an earlier
 * task throws before later ones are awaited.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Util
{
    public class ParallelTaskExtensions
    {
        public static async Task<(T1, T2, T3, T4)> WhenAll<T1, T2, T3, T4>(Task<T1> task1, Task<T2> task2, Task<T3> task3, Task<T4> task4)
        {
            var t1 = await task1;
            var t2 = await task2;
            var t3 = await task3;
            var t4 = await task4;

            return (t1, t2, t3, t4);
        }
    }
}
