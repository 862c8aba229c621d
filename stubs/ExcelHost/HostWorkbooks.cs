// Stand-in for Excel's Workbooks collection: the open workbooks, adding a new one and opening one from its file.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWorkbooks : HostObject
    {
        private readonly HostApplication _application;

        protected HostWorkbooks(HostApplication application)
        {
            _application = application;
        }

        internal static HostWorkbooks New(HostApplication application) => Create<HostWorkbooks>(new[] { typeof(Workbooks) }, application);

        public int Count => _application.OpenWorkbooks.Count;

        public Workbook get_Item(object Index)
        {
            var workbooks = _application.OpenWorkbooks;
            if (Index is string name)
            {
                return (_application.FindWorkbook(name) ?? throw HostErrors.NoItem(Index)).As<Workbook>();
            }

            var position = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            return position >= 1 && position <= workbooks.Count ? workbooks[position - 1].As<Workbook>() : throw HostErrors.NoItem(Index);
        }

        /// <summary>Late-bound Item.</summary>
        public Workbook Item(object Index) => get_Item(Index);

        /// <summary>A new workbook (one sheet), or one made from a template file; NewWorkbook is raised and it becomes active.</summary>
        public Workbook Add(object Template = null)
        {
            HostWorkbook workbook;
            if (Template is string path)
            {
                var template = Path.GetFileNameWithoutExtension(path);
                workbook = WorkbookFile.Load(_application, Path.GetFullPath(path), template + "1");
            }
            else
            {
                workbook = HostWorkbook.New(_application);
                workbook.AddSheet(null, 0);
            }

            workbook.Open(raiseNewWorkbook: true, raiseWorkbookOpen: false);
            return workbook.As<Workbook>();
        }

        /// <summary>Opens the workbook file (the host's own format, see WorkbookFile); WorkbookOpen is raised and it becomes active. A workbook already open from that file is activated.</summary>
        public Workbook Open(string FileName, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var path = Path.GetFullPath(FileName);
            var open = _application.OpenWorkbooks.FirstOrDefault(w => string.Equals(w.FilePath, path, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                open.Activate();
                return open.As<Workbook>();
            }

            if (_application.FindWorkbook(Path.GetFileName(path)) != null)
            {
                throw new COMException($"A document with the name '{Path.GetFileName(path)}' is already open.", HostErrors.ExcelError);
            }

            if (!File.Exists(path))
            {
                throw new COMException($"'{path}' could not be found.", HostErrors.ExcelError);
            }

            var workbook = WorkbookFile.Load(_application, path, null);
            workbook.SetPath(path);
            workbook.Open(raiseNewWorkbook: false, raiseWorkbookOpen: true);
            return workbook.As<Workbook>();
        }

        /// <summary>Late-bound: closes every workbook without saving.</summary>
        public void Close()
        {
            foreach (var workbook in _application.OpenWorkbooks)
            {
                workbook.Close(false);
            }
        }

        public IEnumerator GetEnumerator() => _application.OpenWorkbooks.Select(w => (object)w).ToList().GetEnumerator();
    }
}
