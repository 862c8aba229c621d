/*
 * Describes one VBA macro to call back: the workbook, the macro name and its arguments. Value
 * equality means a set of callbacks keeps one entry per distinct combination.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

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
            // Single quotes in the workbook name are doubled inside the quoted name. For example,
            // workbook a'b.xlsm with macro Refresh gives 'a''b.xlsm'!Refresh.
            FullyQualifiedMacroName = "'" + workbookName.Replace("'", "''") + "'!" + macroName;
        }
        public override bool Equals(object obj)
        {
            // Because types are compared exactly, an instance of a derived type never equals a
            // base instance, even when all fields match.
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((VbaCallback)obj);
        }

        /// <summary>
        /// Same workbook name, macro name and arguments, compared position by position.
        /// </summary>
        public bool Equals(VbaCallback other)
        {
            return other != null
                && WorkbookName == other.WorkbookName
                && MacroName == other.MacroName
                && Arguments.SequenceEqual(other.Arguments);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(WorkbookName);
            hashCode.Add(MacroName);
            // Arguments are added in order, matching the positional SequenceEqual comparison, so
            // equal callbacks hash alike.
            foreach (var argument in Arguments)
            {
                hashCode.Add(argument);
            }

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// The argument at the 1-based position, or Type.Missing past the last argument.
        /// </summary>
        public object GetArgumentAtPositionOrMissing(int position)
        {
            // Positions start at 1. With two arguments, position 2 returns Arguments[1] and
            // position 3 returns Type.Missing.
            return position <= Arguments.Length ? Arguments[position - 1] : Type.Missing;
        }
    }
}
