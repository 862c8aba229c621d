using System;
using System.Collections.Immutable;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
    public partial class VbaCallback:IEquatable<VbaCallback>{
        public string WorkbookName { get; private set; }
        public string MacroName { get; private set; }
        public ImmutableArray<object> Arguments { get; private set; }
        public string FullyQualifiedMacroName { get; private set; }

        public VbaCallback(string workbookName, string macroName, ImmutableArray<object> arguments)
        {
            WorkbookName = workbookName;
            MacroName = macroName;
            Arguments = arguments;
            // Workbook names are quoted and embedded quotes doubled for Run, e.g. Bob's.xlsm with
            // Go becomes 'Bob''s.xlsm'!Go.
            FullyQualifiedMacroName = "'" + workbookName.Replace("'", "''") + "'!" + macroName;
        }
        public override bool Equals(object obj)
        {
            // Exact type match, so a subclass instance never equals a VbaCallback.
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((VbaCallback)obj);
        }
    }
}
