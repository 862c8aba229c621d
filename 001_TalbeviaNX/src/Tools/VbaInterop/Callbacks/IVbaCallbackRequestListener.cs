namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

public interface IVbaCallbackRequestListener
{
    void Start(string workbookName);

    void Stop();
}
