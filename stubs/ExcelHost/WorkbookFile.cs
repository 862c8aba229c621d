// Stand-in for Excel's workbook file: the host keeps a workbook in a small XML file of its own (sheets, cells with formulas and values, defined names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// The file format: &lt;workbook activeSheet=".."&gt; holding &lt;sheet name visible hiddenRows
    /// hiddenColumns&gt; with &lt;c r c f t v nf spill&gt; cells (formula text, value type n/s/b/e and
    /// value, number format, the spill size of a dynamic array's formula cell) and &lt;name name
    /// scope refersTo visible comment&gt;. A formula's last value is kept, so opening shows it
    /// without computing (as Excel opens a saved workbook).
    /// </summary>
    public static class WorkbookFile
    {
        public static void Save(HostWorkbook workbook, string path)
        {
            var root = new XElement("workbook",
                new XAttribute("activeSheet", workbook.ActiveSheetModel?.Name ?? string.Empty),
                workbook.SheetList.Select(sheet => new XElement("sheet",
                    new XAttribute("name", sheet.Name),
                    new XAttribute("visible", (int)sheet.Visible),
                    new XAttribute("hiddenRows", string.Join(" ", sheet.HiddenRows.OrderBy(r => r))),
                    new XAttribute("hiddenColumns", string.Join(" ", sheet.HiddenColumns.OrderBy(c => c))),
                    sheet.AllCells.Select(CellElement))),
                workbook.NameList.Select(name => new XElement("name",
                    new XAttribute("name", name.LocalName),
                    new XAttribute("scope", name.Scope?.Name ?? string.Empty),
                    new XAttribute("refersTo", (string)name.RefersTo),
                    new XAttribute("visible", name.Visible),
                    new XAttribute("comment", name.Comment))));
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            new XDocument(root).Save(path);
        }

        /// <summary>Reads the file into a workbook not yet open in the application (title null: named after the file).</summary>
        public static HostWorkbook Load(HostApplication application, string path, string title)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is IOException)
            {
                throw new System.Runtime.InteropServices.COMException($"'{path}' is not a workbook file of the Excel stand-in: {ex.Message}", HostErrors.ExcelError);
            }

            if (root?.Name != "workbook")
            {
                throw new System.Runtime.InteropServices.COMException($"'{path}' is not a workbook file of the Excel stand-in.", HostErrors.ExcelError);
            }

            var workbook = HostWorkbook.New(application, title ?? Path.GetFileName(path));
            var sheets = root.Elements("sheet").Select(e => (Element: e, Sheet: workbook.AddSheet((string)e.Attribute("name"), int.MaxValue))).ToList();
            var formulas = new List<(HostWorksheet Sheet, Cell Cell, string Text)>();
            foreach (var (element, sheet) in sheets)
            {
                foreach (var c in element.Elements("c"))
                {
                    var cell = sheet.EnsureCell((int)c.Attribute("r"), (int)c.Attribute("c"));
                    cell.Value = ReadValue((string)c.Attribute("t"), (string)c.Attribute("v"));
                    cell.NumberFormat = (string)c.Attribute("nf");
                    if ((string)c.Attribute("f") is string formula)
                    {
                        formulas.Add((sheet, cell, formula));
                    }

                    if ((string)c.Attribute("spill") is string spill)
                    {
                        var size = spill.Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        cell.SpillArea = new Rect(cell.Row, cell.Column, cell.Row + size[0] - 1, cell.Column + size[1] - 1);
                    }
                }

                foreach (var row in Numbers((string)element.Attribute("hiddenRows")))
                {
                    sheet.HiddenRows.Add(row);
                }

                foreach (var column in Numbers((string)element.Attribute("hiddenColumns")))
                {
                    sheet.HiddenColumns.Add(column);
                }
            }

            foreach (var (sheet, cell, text) in formulas)
            {
                try
                {
                    cell.Formula = Formula.Parse(text, sheet, cell.Row, cell.Column);
                }
                catch (FormatException)
                {
                    cell.Formula = Formula.Parse("#REF!", sheet, cell.Row, cell.Column);
                }

                if (cell.SpillArea is Rect area)
                {
                    foreach (var child in sheet.CellsIn(area).Where(c => c != cell))
                    {
                        child.SpillAnchor = cell;
                    }
                }
            }

            foreach (var element in root.Elements("name"))
            {
                var scopeName = (string)element.Attribute("scope");
                var scope = string.IsNullOrEmpty(scopeName) ? null : workbook.FindSheet(scopeName);
                var origin = scope ?? sheets.Select(s => s.Sheet).FirstOrDefault();
                var formula = Formula.Parse((string)element.Attribute("refersTo"), origin, 1, 1, qualifyReferences: true);
                var name = HostName.New(workbook, scope, (string)element.Attribute("name"), formula, origin, (bool?)element.Attribute("visible") ?? true);
                name.Comment = (string)element.Attribute("comment");
                workbook.NameList.Add(name);
            }

            // Visibility last: a workbook keeps one visible sheet.
            foreach (var (element, sheet) in sheets)
            {
                var visible = (XlSheetVisibility)((int?)element.Attribute("visible") ?? -1);
                if (visible != XlSheetVisibility.xlSheetVisible)
                {
                    sheet.Visible = visible;
                }
            }

            workbook.SetActiveSheetQuietly(workbook.FindSheet((string)root.Attribute("activeSheet") ?? string.Empty));
            return workbook;
        }

        private static XElement CellElement(Cell cell)
        {
            var element = new XElement("c", new XAttribute("r", cell.Row), new XAttribute("c", cell.Column));
            if (cell.Formula != null)
            {
                element.Add(new XAttribute("f", cell.FormulaText));
            }

            switch (cell.Value)
            {
                case double d:
                    element.Add(new XAttribute("t", "n"), new XAttribute("v", d.ToString("R", CultureInfo.InvariantCulture)));
                    break;
                case string s:
                    element.Add(new XAttribute("t", "s"), new XAttribute("v", s));
                    break;
                case bool b:
                    element.Add(new XAttribute("t", "b"), new XAttribute("v", b));
                    break;
                case ExcelError e:
                    element.Add(new XAttribute("t", "e"), new XAttribute("v", (int)e));
                    break;
            }

            if (cell.NumberFormat != null)
            {
                element.Add(new XAttribute("nf", cell.NumberFormat));
            }

            if (cell.SpillArea is Rect area)
            {
                element.Add(new XAttribute("spill", area.RowCount + "," + area.ColumnCount));
            }

            return element;
        }

        private static object ReadValue(string type, string value)
        {
            switch (type)
            {
                case "n": return double.Parse(value, CultureInfo.InvariantCulture);
                case "s": return value;
                case "b": return bool.Parse(value);
                case "e": return (ExcelError)int.Parse(value, CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        private static IEnumerable<int> Numbers(string text) =>
            (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n, CultureInfo.InvariantCulture));
    }
}
