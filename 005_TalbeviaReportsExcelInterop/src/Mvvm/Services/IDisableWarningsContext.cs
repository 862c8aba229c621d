/*
 * Exposes an IAtomicBool flag, so warnings are turned on and off through conditional transitions.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services;

public interface IDisableWarningsContext
{
    IAtomicBool AreWarningsDisabled { get; }
}
