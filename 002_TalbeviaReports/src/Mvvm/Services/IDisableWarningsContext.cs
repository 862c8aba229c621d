/*
 * Exposes an atomic boolean that both reports and switches whether warnings are disabled.
 */
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.Mvvm.Services
{
    public interface IDisableWarningsContext
    {
        IAtomicBool AreWarningsDisabled {get;}
    }
}
