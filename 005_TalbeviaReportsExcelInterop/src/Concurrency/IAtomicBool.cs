/*
 * Boolean with a readable Value and two conditional transitions, each reporting its outcome as a
 * bool.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IAtomicBool
{
    bool Value { get; }

    bool TrySetFalseToTrue();

    bool TrySetTrueToFalse();
}
