// Stand-in for an Excel defined Name: a workbook- or sheet-scoped name and what it refers to.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostName : HostObject
    {
        private string _comment = string.Empty;

        protected HostName(HostWorkbook workbook, HostWorksheet scope, string localName, Formula formula, HostWorksheet originSheet, bool visible)
        {
            Workbook = workbook;
            Scope = scope;
            LocalName = localName;
            Formula = formula;
            OriginSheet = originSheet;
            Visible = visible;
        }

        internal static HostName New(HostWorkbook workbook, HostWorksheet scope, string localName, Formula formula, HostWorksheet originSheet, bool visible) =>
            Create<HostName>(new[] { typeof(Name) }, workbook, scope, localName, formula, originSheet, visible);

        public HostWorkbook Workbook { get; }

        /// <summary>The sheet the name is scoped to; null for a workbook-level name.</summary>
        public HostWorksheet Scope { get; }

        /// <summary>The name without its sheet.</summary>
        public string LocalName { get; private set; }

        /// <summary>What the name refers to, its references bound to their sheets.</summary>
        public Formula Formula { get; private set; }

        /// <summary>The sheet the RefersTo was written on (its relative references start from its A1).</summary>
        public HostWorksheet OriginSheet { get; private set; }

        // ---- Name ----

        public string _Default => (string)RefersTo;

        public string Comment
        {
            get => _comment;
            set => _comment = value ?? string.Empty;
        }

        public string Name
        {
            get => Scope == null ? LocalName : CellAddress.QuoteSheet(Scope.Name) + "!" + LocalName;
            set
            {
                var local = value?.Substring(value.LastIndexOf('!') + 1);
                if (string.IsNullOrEmpty(local) || (Workbook.FindName(local, Scope) is HostName other && other != this))
                {
                    throw HostErrors.Failed("Name", "'" + value + "' is not a valid new name");
                }

                LocalName = local;
                Workbook.ApplicationModel.Calculator.NamesChanged();
            }
        }

        public string Value
        {
            get => (string)RefersTo;
            set => RefersTo = value;
        }

        public object Parent => (object)Scope ?? Workbook;

        public object RefersTo
        {
            get => Formula.ToText(OriginSheet, 1, 1);
            set
            {
                var redefined = Workbook.AddName(LocalName, value is string ? value : value, Visible, Scope);
                if (redefined != this)
                {
                    throw HostErrors.Failed("RefersTo", "the name changed scope");
                }
            }
        }

        public Range RefersToRange
        {
            get
            {
                var areas = Formula.AsReference(OriginSheet, 1, 1);
                if (areas == null || areas.Count == 0 || areas.Any(a => a.Sheet != areas[0].Sheet))
                {
                    throw new System.Runtime.InteropServices.COMException("The name " + Name + " does not refer to a range.", HostErrors.ExcelError);
                }

                return HostRange.New(areas[0].Sheet, areas.Select(a => a.Rect)).As<Range>();
            }
        }

        public bool Visible { get; set; }

        public void Delete()
        {
            Workbook.NameList.Remove(this);
            Workbook.Saved = false;
            Workbook.ApplicationModel.Calculator.NamesChanged();
        }

        // ---- the model ----

        internal void Redefine(Formula formula, HostWorksheet originSheet, bool visible)
        {
            Formula = formula;
            OriginSheet = originSheet;
            Visible = visible;
            Workbook.Saved = false;
            Workbook.ApplicationModel.Calculator.NamesChanged();
        }

        internal bool RefersToAny(IEnumerable<HostWorksheet> sheets) =>
            Formula.References(OriginSheet, 1, 1, Workbook.ApplicationModel.Calculator).Any(a => sheets.Contains(a.Sheet));

        public override string ToString() => Name + " " + RefersTo;
    }
}
