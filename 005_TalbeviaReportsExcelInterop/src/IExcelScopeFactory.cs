/*
 * Async scope factories with zero, one or two parameters. Each creates a TScope constrained to
 * IAsyncDisposable, so whoever awaits CreateAsync owns the scope and must await its DisposeAsync.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop;

public interface IExcelScopeFactory<TScope> where TScope : IAsyncDisposable
{
    Task<TScope> CreateAsync();
}

public interface IExcelScopeFactory<TScope, TParam> where TScope : IAsyncDisposable
{
    Task<TScope> CreateAsync(TParam param);
}

public interface IExcelScopeFactory<TScope, TParam1, TParam2> where TScope : IAsyncDisposable
{
    Task<TScope> CreateAsync(TParam1 param1, TParam2 param2);
}
