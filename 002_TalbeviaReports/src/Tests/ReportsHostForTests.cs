using System;
using System.IO;
using ExcelDna.Integration;
using ExcelHost;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.Tests
{
    /// <summary>
    /// The Excel stand-in with the Reports add-in loaded as Excel-DNA loads it (AutoOpen) and one
    /// new workbook, driven by the stand-in's typed commands; quit and forgotten on Dispose.
    /// </summary>
    public sealed class ReportsHostForTests : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly Program _program;

        public ReportsHostForTests()
        {
            Application = HostApplication.New();
            _program = new Program(Application, _output);
            Run($"load {typeof(AddIn).Assembly.Location}", "new");
        }

        public HostApplication Application { get; }

        public void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                _program.Execute(command);
            }
        }

        public string[] Printed() => _output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        public void Dispose()
        {
            Run("quit");
            ExcelDnaHost.SetMacroQueue(null);
            ServiceLocator.Container = null;
        }
    }
}
