using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ExcelDna.Integration;
using ExcelDna.Registration;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Talbevia.NX.Tests;
using Talbevia.NX.Tools.Communication;

namespace Talbevia.NX.Tools
{
    [TestClass]
    public class AddInTests
    {
        private NxHostForTests? _host;

        [TestCleanup]
        public void Cleanup() => _host?.Dispose();

        [TestMethod, Timeout(20000)]
        public async Task AutoOpen__Resolves_And_Starts_Its_Services__WebSocket_Server_Answers_On_Localhost()
        {
            _host = new NxHostForTests();

            await _host.StartAsInAutoOpen();

            var settings = NxHostForTests.Resolve<IWebSocketSettings>();
            using var client = new HttpClient();
            // A plain GET is no WebSocket handshake: the listener answers it with Bad Request.
            var response = await client.GetAsync($"http://{settings.Host}:{settings.Port}/?workbook=Book1.xlsx");
            response.StatusCode.Should().Be(HttpStatusCode.BadRequest);
        }

        [TestMethod, Timeout(20000)]
        public void ToolsVersion_Function__Registered_Localized__Called_By_Name_Returns_Version()
        {
            _host = new NxHostForTests();

            // AutoOpen's registration; LocalizeFunctions is internal to the add-in.
            var localize = typeof(AddIn).Assembly.GetType("Talbevia.NX.Tools.Functions.Registration.FunctionRegistrationExtensions")
                .GetMethod("LocalizeFunctions")!;
            ExcelRegistration.RegisterFunctions((IEnumerable<ExcelFunctionRegistration>)localize.Invoke(null, new object[] { ExcelRegistration.GetExcelFunctions() }));

            ExcelRegistration.RegisteredFunctions.Single(f => f.FunctionAttribute.Name == "VELIXOTOOLSVERSION")
                .FunctionAttribute.Description.Should().Be("Returns the version of Talbevia Tools in use.");
            ExcelDnaHost.CallFunction("VELIXOTOOLSVERSION").Should().Be(
                $"{typeof(Talbevia.Reports.Core.Versioning.GetAppVersionService).Assembly.GetName().Version} ({(System.Environment.Is64BitProcess ? 64 : 32)}-bit, Stable)");
        }
    }
}
