using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.OAuthHandler
{
    [TestClass]
    public class ProgramTests
    {
        /// <summary>
        /// The add-in's own listener can't open under Mono (PipeSecurity, message mode), so a plain
        /// listener on the same per-session pipe name stands in for it.
        /// </summary>
        [TestMethod]
        public async Task Main__With_One_Argument__Sends_It_Over_The_Per_Session_Pipe()
        {
            var pipeName = new GetUniqueIdByUserSession().GetUniqueIdPerUserSession();
            using (var listener = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var reader = new StreamReader(listener))
            {
                var connected = listener.WaitForConnectionAsync();
                var programPath = Path.Combine(Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location), "OAuthHandler.exe");

                using (var process = Process.Start(new ProcessStartInfo(programPath, "talbevia://oauth?code=abc123&state=42") { UseShellExecute = false }))
                {
                    (await Task.WhenAny(connected, Task.Delay(30000))).Should().Be(connected);
                    (await reader.ReadLineAsync()).Should().Be("talbevia://oauth?code=abc123&state=42");
                    process.WaitForExit(30000).Should().BeTrue();
                    process.ExitCode.Should().Be(0);
                }
            }
        }
    }
}
