/*
 * Boolean read plus compare-and-set transitions; each try call reports whether its transition
 * happened.
 */
namespace Talbevia.Reports.Util.Concurrency
{
    public interface IAtomicBool
    {
        bool Value { get; }
        bool TrySetFalseToTrue();
        bool TrySetTrueToFalse();
    }
}
