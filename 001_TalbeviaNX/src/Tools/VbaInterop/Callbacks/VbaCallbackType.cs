namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

public enum VbaCallbackType
{
    OnRefreshComplete,
    OnOperationComplete
}
