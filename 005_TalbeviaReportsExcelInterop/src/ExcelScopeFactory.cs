/*
 * Three factories, taking zero, one or two arguments, create async-disposable scopes only after
 * awaiting a switch into the macro context, so the supplied delegate runs after that switch. Each
 * keeps the switcher and the delegate from its constructor. On each CreateAsync call it yields
 * first, then invokes the delegate with the given arguments and returns the result unchanged. No
 * factory keeps a reference to the returned scope, so disposing it is left to the caller.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class ExcelScopeFactory<TScope> : IExcelScopeFactory<TScope> where TScope : IAsyncDisposable
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly Func<TScope> _scopeFactory;

        public ExcelScopeFactory(ISwitchToMacroContext switchToMacroContext, Func<TScope> scopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _scopeFactory = scopeFactory;
        }

        public async Task<TScope> CreateAsync()
        {
            // The yield must come before the delegate; swapping them would run the delegate in
            // whatever context the caller happened to be in.
            await _switchToMacroContext.YieldAsync();
            return _scopeFactory();
        }
    }

    public class ExcelScopeFactory<TScope, TParam> : IExcelScopeFactory<TScope, TParam> where TScope : IAsyncDisposable
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly Func<TParam, TScope> _scopeFactory;

        public ExcelScopeFactory(ISwitchToMacroContext switchToMacroContext, Func<TParam, TScope> scopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _scopeFactory = scopeFactory;
        }

        public async Task<TScope> CreateAsync(TParam param)
        {
            // Same ordering as the parameterless factory: the argument reaches the delegate only
            // after the yield completes.
            await _switchToMacroContext.YieldAsync();
            return _scopeFactory(param);
        }
    }

    public class ExcelScopeFactory<TScope, TParam1, TParam2> : IExcelScopeFactory<TScope, TParam1, TParam2> where TScope : IAsyncDisposable
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly Func<TParam1, TParam2, TScope> _scopeFactory;

        public ExcelScopeFactory(ISwitchToMacroContext switchToMacroContext, Func<TParam1, TParam2, TScope> scopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _scopeFactory = scopeFactory;
        }

        public async Task<TScope> CreateAsync(TParam1 param1, TParam2 param2)
        {
            await _switchToMacroContext.YieldAsync();
            return _scopeFactory(param1, param2);
        }
    }
}
