/*
 * Passes a single line of text between processes in the same Windows session over a named pipe,
 * whose name is the session identifier. ReceiveAsync hosts a one-instance server and returns the
 * first line read. Send connects as a client and writes one line. A receiver must already be
 * waiting, because Send gives up connecting after one second.
 */
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.NamedPipe
{
    public class NamedPipe : INamedPipe
    {
        private readonly string _pipeName;

        public NamedPipe(IGetUniqueIdByUserSession uniqueIdByUserSession)
        {
            _pipeName = uniqueIdByUserSession.GetUniqueIdPerUserSession();
        }

        public void Send(string message)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
            using (StreamWriter stream = new StreamWriter(client))
            {
                // Throws TimeoutException if no server accepts within 1000 ms.
                client.Connect(1000);
                stream.WriteLine(message);
                stream.Flush();
            }
        }

        public async Task<string> ReceiveAsync(CancellationToken cancellationToken)
        {
            // Read/write access is granted only to the current Windows identity's account name.
            PipeSecurity pipeSecurity = new PipeSecurity();
            pipeSecurity.AddAccessRule(
                new PipeAccessRule(
                    WindowsIdentity.GetCurrent().Name,
                    PipeAccessRights.ReadWrite,
                    AccessControlType.Allow));

            // With at most one server instance, a second concurrent ReceiveAsync on the same name
            // cannot create its pipe while this one is open.
            using (NamedPipeServerStream serverStream = new NamedPipeServerStream(
                _pipeName,
                PipeDirection.In,
                1,
                PipeTransmissionMode.Message,
                PipeOptions.Asynchronous,
                1,
                1,
                pipeSecurity))
            using (StreamReader stream = new StreamReader(serverStream))
            {
                await serverStream.WaitForConnectionAsync(cancellationToken);
                // Reads up to the first newline and returns null if the client disconnects without
                // writing anything.
                return await stream.ReadLineAsync();
            }
        }
    }
}
