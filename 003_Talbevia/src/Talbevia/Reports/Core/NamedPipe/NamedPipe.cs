/*
 * Passes single-line text messages between processes over a named pipe whose name comes from the
 * session identifier, so senders and receivers in the same session meet on the same pipe. Send
 * connects as a client and writes one line. ReceiveAsync creates a server that allows one
 * instance, waits for a client and returns the first line it reads. A Send succeeds only while a
 * ReceiveAsync is already waiting.
 */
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
            using (var clientStream = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
            using (var writer = new System.IO.StreamWriter(clientStream))
            {
                // Throws TimeoutException if no server is listening within 1000 ms.
                clientStream.Connect(1000);                
                writer.WriteLine(message);
                writer.Flush();
            }
        }        

        public async Task<string> ReceiveAsync(CancellationToken cancellationToken)
        {
            var pipeSecurity = new PipeSecurity();
            // The new security object holds only this rule, so only the current Windows account
            // gets read/write access.
            var pipeAccessRule = new PipeAccessRule(WindowsIdentity.GetCurrent().Name, PipeAccessRights.ReadWrite, AccessControlType.Allow);
            pipeSecurity.AddAccessRule(pipeAccessRule);

            // Only one server instance is allowed, so a second concurrent ReceiveAsync on the same
            // name cannot open the pipe.
            using (var serverStream = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 1, 1, pipeSecurity))
            using (var reader = new System.IO.StreamReader(serverStream))
            {
                await serverStream.WaitForConnectionAsync(cancellationToken);
                // Returns null if the client disconnects without writing a line.
                return await reader.ReadLineAsync();
            }
        }
    }
}
