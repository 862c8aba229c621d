// Stand-in for an Excel workbook Window: its active sheet, the selected sheets, and its window handle.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWindow : HostObject
    {
        private static int _nextHandle = 0x20000;

        private readonly HostWorkbook _workbook;
        private readonly List<HostWorksheet> _selected = new List<HostWorksheet>();

        protected HostWindow(HostWorkbook workbook)
        {
            _workbook = workbook;
            Hwnd = Interlocked.Increment(ref _nextHandle);
        }

        internal static HostWindow New(HostWorkbook workbook) => Create<HostWindow>(new[] { typeof(Window) }, workbook);

        public object ActiveSheet => _workbook.ActiveSheetModel;

        public object Parent => _workbook;

        public Sheets SelectedSheets => HostSheets.New(_workbook, _selected.Where(s => !s.IsDeleted).ToList()).As<Sheets>();

        /// <summary>Late-bound (hWnd): a handle of its own for each window.</summary>
        public int Hwnd { get; }

        /// <summary>Late-bound: the window's title.</summary>
        public string Caption => _workbook.Name;

        internal void SelectSheet(HostWorksheet sheet, bool replace)
        {
            if (sheet == null)
            {
                return;
            }

            if (replace)
            {
                _selected.Clear();
            }

            if (!_selected.Contains(sheet))
            {
                _selected.Add(sheet);
            }
        }

        internal void SelectSheets(IEnumerable<HostWorksheet> sheets, bool replace)
        {
            if (replace)
            {
                _selected.Clear();
            }

            foreach (var sheet in sheets)
            {
                SelectSheet(sheet, false);
            }
        }
    }
}
