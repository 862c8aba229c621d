/*
 * Reads Excel-DNA's main managed thread id on first access and returns that cached value on later
 * calls.
 */
using System;
using ExcelDna.Integration;

namespace Talbevia.Reports.Util.Concurrency
{
    public class GetMainThreadIdService : IGetMainThreadId
    {
        public int MainThreadId => _mainThreadId.Value;

        private readonly Lazy<int> _mainThreadId = new Lazy<int>(() => ExcelDnaUtil.MainManagedThreadId);
    }
}
