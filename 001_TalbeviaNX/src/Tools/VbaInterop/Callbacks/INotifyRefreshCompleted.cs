namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

public interface INotifyRefreshCompleted
{
    void NotifyRefreshCompleted();
}
