// Stand-in for an Excel Workbook: its sheets, defined names, window, file, and the open/save/close steps with their application events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWorkbook : HostObject
    {
        private readonly string _title;
        private int _sheetNumber;
        private string _fullPath;

        protected HostWorkbook(HostApplication application, string title)
        {
            ApplicationModel = application;
            _title = title;
            Window = HostWindow.New(this);
        }

        public HostApplication ApplicationModel { get; }

        public List<HostWorksheet> SheetList { get; } = new List<HostWorksheet>();

        public List<HostName> NameList { get; } = new List<HostName>();

        public HostWorksheet ActiveSheetModel { get; private set; }

        public HostWindow Window { get; }

        public bool IsClosed { get; private set; }

        /// <summary>The file the workbook was opened from or last saved to; null for a new one.</summary>
        public string FilePath => _fullPath;

        /// <summary>The theme file ApplyTheme was given.</summary>
        public string ThemePath { get; private set; }

        // ---- _Workbook ----

        public Application Application => ApplicationModel.As<Application>();

        public string FullName => _fullPath ?? _title;

        public string Name => _fullPath == null ? _title : System.IO.Path.GetFileName(_fullPath);

        /// <summary>Late-bound: the folder of the workbook's file, empty for a new workbook.</summary>
        public string Path => _fullPath == null ? string.Empty : System.IO.Path.GetDirectoryName(_fullPath);

        /// <summary>Late-bound: false once something changed after the last save.</summary>
        public bool Saved { get; set; } = true;

        public Names Names => HostNames.New(this, null).As<Names>();

        public Sheets Worksheets => HostSheets.New(this, null).As<Sheets>();

        public Sheets Sheets => HostSheets.New(this, null).As<Sheets>();

        /// <summary>Chart sheets: a workbook here has none.</summary>
        public Sheets Charts => HostSheets.New(this, new List<HostWorksheet>()).As<Sheets>();

        public object ActiveSheet => ActiveSheetModel;

        public SlicerCaches SlicerCaches => HostCollection.New(typeof(SlicerCaches), Enumerable.Empty<object>()).As<SlicerCaches>();

        /// <summary>Custom XML parts: nothing adds them here, so a workbook holds none.</summary>
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts => HostCustomXmlParts.New(Enumerable.Empty<object>());

        public string Password { get; set; } = string.Empty;

        public bool ProtectStructure { get; private set; }

        public bool AutoSaveOn { get; set; }

        public void Activate() => ApplicationModel.Activate(this);

        public void ApplyTheme(string Filename)
        {
            if (!File.Exists(Filename))
            {
                throw HostErrors.Failed("ApplyTheme", "no file " + Filename);
            }

            ThemePath = Filename;
        }

        /// <summary>Breaks the links to another workbook: formulas referring to one keep their values instead.</summary>
        public void BreakLink(string Name, XlLinkType Type)
        {
            foreach (var cell in SheetList.SelectMany(s => s.FormulaCells).Where(c => c.Formula.LinksOutside(this)).ToList())
            {
                cell.Formula = null;
            }
        }

        /// <summary>The pivot caches: a workbook here holds none.</summary>
        public PivotCaches PivotCaches() => HostCollection.New(typeof(PivotCaches), Enumerable.Empty<object>()).As<PivotCaches>();

        /// <summary>Refreshes external data (queries, pivot tables): a workbook here has none to refresh.</summary>
        public void RefreshAll()
        {
        }

        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            this.Password = HostWorksheet.IsMissing(Password) ? this.Password : Convert.ToString(Password, CultureInfo.InvariantCulture);
            ProtectStructure = HostWorksheet.IsMissing(Structure) || Convert.ToBoolean(Structure, CultureInfo.InvariantCulture);
        }

        public void Unprotect(object Password = null)
        {
            if (ProtectStructure && !string.IsNullOrEmpty(this.Password)
                && !string.Equals(this.Password, HostWorksheet.IsMissing(Password) ? null : Convert.ToString(Password, CultureInfo.InvariantCulture), StringComparison.Ordinal))
            {
                throw HostErrors.Failed("Unprotect", "the password is wrong");
            }

            ProtectStructure = false;
        }

        /// <summary>Late-bound: saves to the workbook's file (a new workbook needs SaveAs).</summary>
        public void Save()
        {
            if (_fullPath == null)
            {
                throw HostErrors.Failed("Save", "a new workbook is saved with SaveAs first");
            }

            SaveTo(_fullPath, false);
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            var path = HostWorksheet.IsMissing(Filename) ? _fullPath ?? System.IO.Path.GetFullPath(_title + ".xlsx") : Convert.ToString(Filename, CultureInfo.InvariantCulture);
            if (!HostWorksheet.IsMissing(Password))
            {
                this.Password = Convert.ToString(Password, CultureInfo.InvariantCulture);
            }

            SaveTo(path, false);
        }

        public void SaveCopyAs(object Filename = null)
        {
            WorkbookFile.Save(this, System.IO.Path.GetFullPath(Convert.ToString(Filename, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Closes the workbook: WorkbookBeforeClose first (a sink may cancel); SaveChanges true
        /// saves (to Filename when given); false or omitted closes without saving (there is no one
        /// to ask).
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (IsClosed)
            {
                throw HostErrors.Failed("Close", "the workbook is already closed");
            }

            var save = !HostWorksheet.IsMissing(SaveChanges) && Convert.ToBoolean(SaveChanges, CultureInfo.InvariantCulture);
            var values = ApplicationModel.RaiseEvent("WorkbookBeforeClose", this, false);
            if ((bool)values[1])
            {
                return;
            }

            if (save)
            {
                if (!HostWorksheet.IsMissing(Filename))
                {
                    SaveTo(Convert.ToString(Filename, CultureInfo.InvariantCulture), false);
                }
                else
                {
                    Save();
                }
            }

            CloseWorkbook(false, raiseEvents: false);
        }

        // ---- the model ----

        /// <summary>A new workbook with one sheet, as Workbooks.Add makes it (not yet open in the application).</summary>
        internal static HostWorkbook New(HostApplication application, string title = null)
        {
            var workbook = Create<HostWorkbook>(new[] { typeof(Workbook) }, application, title ?? application.NextBookName());
            return workbook;
        }

        internal void SetPath(string fullPath) => _fullPath = fullPath;

        internal HostWorksheet AddSheet(string name, int position)
        {
            var sheet = HostWorksheet.New(this, name ?? NextSheetName());
            SheetList.Insert(Math.Max(0, Math.Min(position, SheetList.Count)), sheet);
            if (ActiveSheetModel == null)
            {
                ActiveSheetModel = sheet;
            }

            Saved = false;
            return sheet;
        }

        internal string NextSheetName()
        {
            string name;
            do
            {
                name = "Sheet" + (++_sheetNumber).ToString(CultureInfo.InvariantCulture);
            }
            while (FindSheet(name) != null);

            return name;
        }

        public HostWorksheet FindSheet(string name) =>
            SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The name defined in the scope (a sheet, or null for the workbook).</summary>
        public HostName FindName(string name, HostWorksheet scope) =>
            NameList.FirstOrDefault(n => n.Scope == scope && string.Equals(n.LocalName, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Defines (or redefines) a name: "Sheet1!x" or a scope sheet makes it sheet-scoped; refersTo is "=..." text or a Range.</summary>
        internal HostName AddName(string name, object refersTo, bool visible, HostWorksheet scope)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw HostErrors.Failed("Names.Add", "a name is needed");
            }

            var bang = name.LastIndexOf('!');
            if (bang > 0)
            {
                scope = FindSheet(name.Substring(0, bang).Trim('\'')) ?? throw HostErrors.Failed("Names.Add", "no sheet " + name.Substring(0, bang));
                name = name.Substring(bang + 1);
            }

            if (CellAddress.TryParseCell(name, out _, out _, out _, out _) || !(char.IsLetter(name[0]) || name[0] == '_' || name[0] == '\\')
                || name.Any(ch => !(char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '\\' || ch == '?')))
            {
                throw HostErrors.Failed("Names.Add", "'" + name + "' is not a valid name");
            }

            var origin = scope ?? ActiveSheetModel ?? SheetList.FirstOrDefault();
            Formula formula;
            switch (refersTo)
            {
                case HostRange range:
                    formula = Formula.ReferTo(range.AreaList.Select(a => new Formula.Area(range.Sheet, a)));
                    break;
                // A text without "=" is a constant, as Excel keeps it (="text").
                case string text when text.StartsWith("=", StringComparison.Ordinal):
                    try
                    {
                        formula = Formula.Parse(text, origin, 1, 1, qualifyReferences: true);
                    }
                    catch (FormatException ex)
                    {
                        throw new System.Runtime.InteropServices.COMException(ex.Message, HostErrors.ExcelError);
                    }

                    break;
                default:
                    var constant = CellValues.FromCom(refersTo);
                    var literal = constant is string s ? "\"" + s.Replace("\"", "\"\"") + "\""
                        : constant is bool b ? (b ? "TRUE" : "FALSE")
                        : constant is double d ? d.ToString("R", CultureInfo.InvariantCulture)
                        : constant is ExcelDna.Integration.ExcelError e ? CellValues.ErrorText(e)
                        : "\"\"";
                    formula = Formula.Parse(literal, origin, 1, 1, qualifyReferences: true);
                    break;
            }

            var existing = FindName(name, scope);
            if (existing != null)
            {
                existing.Redefine(formula, origin, visible);
                return existing;
            }

            var defined = HostName.New(this, scope, name, formula, origin, visible);
            NameList.Add(defined);
            Saved = false;
            ApplicationModel.Calculator.NamesChanged();
            return defined;
        }

        /// <summary>Sets the active sheet without events (a workbook being loaded).</summary>
        internal void SetActiveSheetQuietly(HostWorksheet sheet)
        {
            if (sheet != null)
            {
                ActiveSheetModel = sheet;
            }
        }

        internal void SetActiveSheet(HostWorksheet sheet)
        {
            if (sheet == null || ActiveSheetModel == sheet)
            {
                return;
            }

            var previous = ActiveSheetModel;
            ActiveSheetModel = sheet;
            Window.SelectSheet(sheet, true);
            if (ApplicationModel.ActiveWorkbookModel == this)
            {
                if (previous != null && !previous.IsDeleted)
                {
                    ApplicationModel.RaiseEvent("SheetDeactivate", previous);
                }

                ApplicationModel.RaiseEvent("SheetActivate", sheet);
            }
        }

        /// <summary>Adds sheets as Sheets.Add does: before the Before sheet, after the After sheet, or before the active one; the last added becomes active.</summary>
        internal HostWorksheet AddSheets(object before, object after, int count)
        {
            var position = before is HostWorksheet b ? SheetList.IndexOf(b)
                : after is HostWorksheet a ? SheetList.IndexOf(a) + 1
                : Math.Max(0, SheetList.IndexOf(ActiveSheetModel));
            HostWorksheet added = null;
            for (var i = 0; i < count; i++)
            {
                added = AddSheet(null, position);
                ApplicationModel.RaiseEvent("WorkbookNewSheet", this, added);
            }

            SetActiveSheet(added);
            return added;
        }

        /// <summary>
        /// Copies sheets as Worksheet.Copy / Sheets.Copy do: before or after a sheet (of this or
        /// another workbook), or, with neither, into a new workbook that becomes active. The copies'
        /// references to the copied sheets follow the copies.
        /// </summary>
        internal void CopySheets(IReadOnlyList<HostWorksheet> sources, object before, object after)
        {
            HostWorkbook target;
            int position;
            var toNewWorkbook = !(before is HostWorksheet) && !(after is HostWorksheet);
            if (toNewWorkbook)
            {
                target = New(ApplicationModel);
                position = 0;
            }
            else
            {
                var anchor = (HostWorksheet)(before as HostWorksheet ?? after);
                target = anchor.Workbook;
                position = target.SheetList.IndexOf(anchor) + (before is HostWorksheet ? 0 : 1);
            }

            var copies = new Dictionary<HostWorksheet, HostWorksheet>();
            foreach (var source in sources)
            {
                var name = source.Name;
                for (var n = 2; target.FindSheet(name) != null; n++)
                {
                    var suffix = " (" + n.ToString(CultureInfo.InvariantCulture) + ")";
                    name = (source.Name.Length + suffix.Length > 31 ? source.Name.Substring(0, 31 - suffix.Length) : source.Name) + suffix;
                }

                copies.Add(source, target.AddSheet(name, position++));
            }

            foreach (var pair in copies)
            {
                pair.Key.CopyContentsTo(pair.Value, copies);
            }

            // Names scoped to a copied sheet go with it; into another workbook, the workbook's names
            // that refer to a copied sheet go too.
            foreach (var name in sources.SelectMany(s => s.Workbook.NameList.Where(n => n.Scope == s || (target != s.Workbook && n.Scope == null && n.RefersToAny(copies.Keys)))).Distinct().ToList())
            {
                var scope = name.Scope == null ? null : copies[name.Scope];
                if (target.FindName(name.LocalName, scope) == null)
                {
                    var formula = copies.Aggregate(name.Formula, (f, pair) => f.Retarget(pair.Key, pair.Value));
                    target.NameList.Add(HostName.New(target, scope, name.LocalName, formula, scope ?? copies[sources[0]], name.Visible));
                }
            }

            if (toNewWorkbook)
            {
                target.ActiveSheetModel = copies[sources[0]];
                target.Open(raiseNewWorkbook: true, raiseWorkbookOpen: false);
            }
            else
            {
                ApplicationModel.Activate(target);
                target.SetActiveSheet(copies[sources[0]]);
            }

            ApplicationModel.Calculator.NamesChanged();
        }

        internal void DeleteSheet(HostWorksheet sheet)
        {
            if (SheetList.Count(s => s.Visible == XlSheetVisibility.xlSheetVisible && s != sheet) == 0)
            {
                throw HostErrors.Failed("Delete", "a workbook must keep at least one visible sheet");
            }

            if (ProtectStructure)
            {
                throw HostErrors.Failed("Delete", "the workbook's structure is protected");
            }

            var index = SheetList.IndexOf(sheet);
            ApplicationModel.Calculator.SheetRemoving(sheet);
            SheetList.Remove(sheet);
            NameList.RemoveAll(n => n.Scope == sheet);
            sheet.IsDeleted = true;
            Saved = false;
            if (ActiveSheetModel == sheet)
            {
                ActiveSheetModel = null;
                var next = SheetList.Skip(index).Concat(SheetList.Take(index).Reverse()).FirstOrDefault(s => s.Visible == XlSheetVisibility.xlSheetVisible);
                SetActiveSheet(next);
            }

            ApplicationModel.Calculator.SheetRemoved();
        }

        /// <summary>Puts the workbook into the application: NewWorkbook or WorkbookOpen, then activation.</summary>
        internal void Open(bool raiseNewWorkbook, bool raiseWorkbookOpen)
        {
            ActiveSheetModel = ActiveSheetModel ?? SheetList.FirstOrDefault(s => s.Visible == XlSheetVisibility.xlSheetVisible);
            Window.SelectSheet(ActiveSheetModel, true);
            Saved = true;
            ApplicationModel.Added(this);
            if (raiseNewWorkbook)
            {
                ApplicationModel.RaiseEvent("NewWorkbook", this);
            }

            if (raiseWorkbookOpen)
            {
                ApplicationModel.RaiseEvent("WorkbookOpen", this);
            }

            ApplicationModel.Activate(this);
        }

        /// <summary>Saves to the file: WorkbookBeforeSave (a sink may cancel), the file written, WorkbookAfterSave.</summary>
        internal void SaveTo(string path, bool saveAsUi)
        {
            path = System.IO.Path.GetFullPath(path);
            if (ApplicationModel.RaiseBeforeSave(this, saveAsUi))
            {
                return;
            }

            try
            {
                WorkbookFile.Save(this, path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                ApplicationModel.RaiseAfterSave(this, false);
                throw new System.Runtime.InteropServices.COMException("Cannot save " + path + ": " + ex.Message, HostErrors.ExcelError);
            }

            _fullPath = path;
            Saved = true;
            ApplicationModel.RaiseAfterSave(this, true);
        }

        internal void CloseWorkbook(bool save, bool raiseEvents)
        {
            if (raiseEvents)
            {
                ApplicationModel.RaiseEvent("WorkbookBeforeClose", this, false);
            }

            if (ApplicationModel.ActiveWorkbookModel == this)
            {
                ApplicationModel.RaiseEvent("WindowDeactivate", this, Window);
                ApplicationModel.RaiseEvent("WorkbookDeactivate", this);
            }

            IsClosed = true;
            ApplicationModel.Removed(this);
        }

        public override string ToString() => Name;
    }
}
