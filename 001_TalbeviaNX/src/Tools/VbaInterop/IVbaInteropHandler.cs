namespace Talbevia.NX.Tools.VbaInterop
{
    using System.Threading.Tasks;

    public interface IVbaInteropHandler
    {
        void Initialize(string workbookName);

        void Shutdown();

        Task SendRequestAsync(VbaInteropRequest request);

        Task<VbaInteropResponse> SendRequestAndGetResponseAsync(VbaInteropRequest request);
    }
}
