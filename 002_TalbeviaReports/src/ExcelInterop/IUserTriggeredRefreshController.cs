/*
 * Disposable controller told when a refresh is wanted, together with the cache-clearing choice.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface IUserTriggeredRefreshController : IDisposable
{
void OnRefreshWanted( CacheClearingBehavior cacheClearingBehavior );
}
}
