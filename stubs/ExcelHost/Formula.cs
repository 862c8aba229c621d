// Stand-in for Excel's formula language, the part the add-ins' worksheet functions need: literals, references, names, operators and function calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ExcelDna.Integration;

namespace ExcelHost
{
    /// <summary>
    /// A parsed formula. References are kept as Excel keeps them in R1C1 form (relative parts as
    /// offsets from the formula's cell, sheets as the sheet objects), so the same formula in
    /// another cell shifts, and a renamed sheet's new name shows in the text. Grammar: numbers,
    /// "strings", TRUE/FALSE, #errors, A1 / $A$1 / A1:B3 / A:B, Sheet1!A1, 'My sheet'!A1,
    /// [Book1]Sheet1!A1, A1# (a spilled array), {1,2;3,4}, defined names, NAME(arg, , arg),
    /// + - * / ^ &amp; = &lt;&gt; &lt; &gt; &lt;= &gt;= and parentheses.
    /// </summary>
    public sealed class Formula
    {
        private readonly Node _root;

        private Formula(Node root)
        {
            _root = root;
        }

        /// <summary>
        /// Parses the formula written in the cell (row, column) of the sheet (the leading '=' is
        /// optional). With qualifyReferences, a reference without a sheet is bound to the sheet
        /// (as a defined name's RefersTo is).
        /// </summary>
        /// <exception cref="FormatException">The text is not a formula.</exception>
        public static Formula Parse(string text, HostWorksheet sheet, int row, int column, bool qualifyReferences = false)
        {
            var parser = new Parser(text.StartsWith("=", StringComparison.Ordinal) ? text.Substring(1) : text, sheet, row, column, qualifyReferences);
            return new Formula(parser.ParseAll());
        }

        /// <summary>The formula's text ("=...") as written in the cell (row, column) of the sheet.</summary>
        public string ToText(HostWorksheet sheet, int row, int column)
        {
            var text = new StringBuilder("=");
            _root.Write(text, new Origin(sheet, row, column));
            return text.ToString();
        }

        /// <summary>Evaluates the formula: a scalar, an object[,] (0-based) or an <see cref="Area"/>.</summary>
        public object Evaluate(Evaluation evaluation) => _root.Evaluate(evaluation);

        /// <summary>The cells the formula reads when written in the cell (row, column) of the sheet, names resolved.</summary>
        public IEnumerable<Area> References(HostWorksheet sheet, int row, int column, Calculator calculator, int depth = 0)
        {
            var origin = new Origin(sheet, row, column);
            return _root.Descendants().SelectMany(node =>
            {
                switch (node)
                {
                    case ReferenceNode reference when reference.TryResolve(origin, out var area):
                        return new[] { reference.IsSpill ? new Area(area.Sheet, area.Sheet.GetCell(area.Rect.Top, area.Rect.Left)?.SpillArea ?? area.Rect) : area };
                    case NameNode name when depth < 8:
                        var defined = calculator.FindName(sheet, name.Sheet, name.Name);
                        return defined == null ? Enumerable.Empty<Area>() : defined.Formula.References(defined.OriginSheet, 1, 1, calculator, depth + 1);
                    default:
                        return Enumerable.Empty<Area>();
                }
            });
        }

        /// <summary>The areas when the whole formula is a reference or a union of references (a name's RefersTo); else null.</summary>
        public IReadOnlyList<Area> AsReference(HostWorksheet sheet, int row, int column)
        {
            var origin = new Origin(sheet, row, column);
            var nodes = _root is UnionNode union ? union.Parts : new List<Node> { _root };
            var areas = new List<Area>();
            foreach (var node in nodes)
            {
                if (!(node is ReferenceNode reference) || !reference.TryResolve(origin, out var area))
                {
                    return null;
                }

                areas.Add(area);
            }

            return areas;
        }

        /// <summary>A formula referring to the areas (absolute, sheet-qualified), as Names.Add makes from a Range.</summary>
        public static Formula ReferTo(IEnumerable<Area> areas)
        {
            var parts = areas.Select(a => (Node)new ReferenceNode(a.Sheet, null, new Coord(a.Rect.Top, true), new Coord(a.Rect.Left, true),
                new Coord(a.Rect.Bottom, true), new Coord(a.Rect.Right, true), !a.Rect.IsSingleCell)).ToList();
            return new Formula(parts.Count == 1 ? parts[0] : new UnionNode(parts));
        }

        /// <summary>
        /// The same formula with references into one sheet pointed at another (a copied sheet's own
        /// references follow the copy).
        /// </summary>
        public Formula Retarget(HostWorksheet from, HostWorksheet to) => new Formula(_root.Retarget(from, to));

        /// <summary>True when the formula uses a defined name (so it depends on what the name refers to).</summary>
        public bool UsesNames => _root.Descendants().OfType<NameNode>().Any();

        /// <summary>True when the formula refers to a cell of a workbook other than the sheet's own (an external link).</summary>
        public bool LinksOutside(HostWorkbook workbook) =>
            _root.Descendants().OfType<ReferenceNode>().Any(r => r.Sheet != null && r.Sheet.Workbook != workbook);

        /// <summary>A rectangle of cells on one sheet: what a reference evaluates to.</summary>
        public sealed class Area
        {
            public Area(HostWorksheet sheet, Rect rect)
            {
                Sheet = sheet;
                Rect = rect;
            }

            public HostWorksheet Sheet { get; }
            public Rect Rect { get; }
        }

        /// <summary>What evaluating needs: the cell computed and the calculator that reads cells and calls functions.</summary>
        public sealed class Evaluation
        {
            public Evaluation(Calculator calculator, HostWorksheet sheet, int row, int column)
            {
                Calculator = calculator;
                Sheet = sheet;
                Row = row;
                Column = column;
            }

            public Calculator Calculator { get; }
            public HostWorksheet Sheet { get; }
            public int Row { get; }
            public int Column { get; }
        }

        private readonly struct Origin
        {
            public Origin(HostWorksheet sheet, int row, int column)
            {
                Sheet = sheet;
                Row = row;
                Column = column;
            }

            public HostWorksheet Sheet { get; }
            public int Row { get; }
            public int Column { get; }
        }

        /// <summary>A row or column of a reference: absolute, or an offset from the formula's cell.</summary>
        private readonly struct Coord
        {
            public Coord(int value, bool absolute)
            {
                Value = value;
                Absolute = absolute;
            }

            public int Value { get; }
            public bool Absolute { get; }

            public int Resolve(int origin) => Absolute ? Value : origin + Value;
        }

        private abstract class Node
        {
            public abstract object Evaluate(Evaluation e);

            public abstract void Write(StringBuilder text, Origin origin);

            public virtual IEnumerable<Node> Children => Enumerable.Empty<Node>();

            public virtual Node Retarget(HostWorksheet from, HostWorksheet to) => this;

            public IEnumerable<Node> Descendants() => new[] { this }.Concat(Children.Where(c => c != null).SelectMany(c => c.Descendants()));
        }

        private sealed class LiteralNode : Node
        {
            private readonly object _value;

            public LiteralNode(object value)
            {
                _value = value;
            }

            public override object Evaluate(Evaluation e) => _value;

            public override void Write(StringBuilder text, Origin origin)
            {
                if (_value is object[,] array)
                {
                    text.Append('{');
                    for (var r = 0; r < array.GetLength(0); r++)
                    {
                        for (var c = 0; c < array.GetLength(1); c++)
                        {
                            if (c > 0) text.Append(',');
                            new LiteralNode(array[r, c]).Write(text, origin);
                        }

                        if (r < array.GetLength(0) - 1) text.Append(';');
                    }

                    text.Append('}');
                    return;
                }

                switch (_value)
                {
                    case string s:
                        text.Append('"').Append(s.Replace("\"", "\"\"")).Append('"');
                        break;
                    case double d:
                        text.Append(d.ToString("R", CultureInfo.InvariantCulture));
                        break;
                    case bool b:
                        text.Append(b ? "TRUE" : "FALSE");
                        break;
                    case ExcelError error:
                        text.Append(CellValues.ErrorText(error));
                        break;
                }
            }
        }

        private sealed class ReferenceNode : Node
        {
            private readonly string _brokenText;
            private readonly Coord _row1;
            private readonly Coord _column1;
            private readonly Coord _row2;
            private readonly Coord _column2;
            private readonly bool _isArea;

            public ReferenceNode(HostWorksheet sheet, string brokenText, Coord row1, Coord column1, Coord row2, Coord column2, bool isArea, bool isSpill = false)
            {
                IsSpill = isSpill;
                Sheet = sheet;
                _brokenText = brokenText;
                _row1 = row1;
                _column1 = column1;
                _row2 = row2;
                _column2 = column2;
                _isArea = isArea;
            }

            /// <summary>The sheet written before '!', or null for the formula's own sheet.</summary>
            public HostWorksheet Sheet { get; }

            /// <summary>A1#: the array spilled from the cell.</summary>
            public bool IsSpill { get; }

            public bool TryResolve(Origin origin, out Area area)
            {
                area = null;
                var sheet = Sheet ?? origin.Sheet;
                if (_brokenText != null || sheet == null || sheet.IsDeleted)
                {
                    return false;
                }

                var rect = new Rect(_row1.Resolve(origin.Row), _column1.Resolve(origin.Column), _row2.Resolve(origin.Row), _column2.Resolve(origin.Column));
                if (rect.Top < 1 || rect.Left < 1 || rect.Bottom > CellAddress.MaxRows || rect.Right > CellAddress.MaxColumns)
                {
                    return false;
                }

                area = new Area(sheet, rect);
                return true;
            }

            public override object Evaluate(Evaluation e) =>
                !TryResolve(new Origin(e.Sheet, e.Row, e.Column), out var area) ? CellValues.Ref
                : IsSpill ? e.Calculator.SpillOf(area)
                : area;

            public override void Write(StringBuilder text, Origin origin)
            {
                if (_brokenText != null || (Sheet != null && Sheet.IsDeleted) || !TryResolve(origin, out var area))
                {
                    text.Append("#REF!");
                    return;
                }

                if (Sheet != null)
                {
                    var external = Sheet.Workbook != origin.Sheet?.Workbook;
                    var qualifier = external ? "[" + Sheet.Workbook.Name + "]" + Sheet.Name : Sheet.Name;
                    var plain = CellAddress.QuoteSheet(Sheet.Name) == Sheet.Name
                                && (!external || Sheet.Workbook.Name.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'));
                    text.Append(plain ? qualifier : "'" + qualifier.Replace("'", "''") + "'").Append('!');
                }

                var rect = area.Rect;
                if (rect.IsEntireColumns && _isArea && !rect.IsEntireRows)
                {
                    text.Append(_column1.Absolute ? "$" : string.Empty).Append(CellAddress.ColumnName(rect.Left)).Append(':')
                        .Append(_column2.Absolute ? "$" : string.Empty).Append(CellAddress.ColumnName(rect.Right));
                    return;
                }

                text.Append(CellAddress.FormatCell(_row1.Resolve(origin.Row), _column1.Resolve(origin.Column), _row1.Absolute, _column1.Absolute));
                if (_isArea)
                {
                    text.Append(':').Append(CellAddress.FormatCell(_row2.Resolve(origin.Row), _column2.Resolve(origin.Column), _row2.Absolute, _column2.Absolute));
                }

                if (IsSpill)
                {
                    text.Append('#');
                }
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) =>
                Sheet == from ? new ReferenceNode(to, _brokenText, _row1, _column1, _row2, _column2, _isArea, IsSpill) : this;
        }

        private sealed class UnionNode : Node
        {
            public UnionNode(List<Node> parts)
            {
                Parts = parts;
            }

            public List<Node> Parts { get; }

            public override IEnumerable<Node> Children => Parts;

            public override object Evaluate(Evaluation e) => Parts.Count == 1 ? Parts[0].Evaluate(e) : CellValues.Value;

            public override void Write(StringBuilder text, Origin origin)
            {
                for (var i = 0; i < Parts.Count; i++)
                {
                    if (i > 0)
                    {
                        text.Append(',');
                    }

                    Parts[i].Write(text, origin);
                }
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) => new UnionNode(Parts.Select(p => p.Retarget(from, to)).ToList());
        }

        private sealed class NameNode : Node
        {
            public NameNode(HostWorksheet sheet, string name)
            {
                Sheet = sheet;
                Name = name;
            }

            public HostWorksheet Sheet { get; }
            public string Name { get; }

            public override object Evaluate(Evaluation e) => e.Calculator.EvaluateName(e, Sheet, Name);

            public override void Write(StringBuilder text, Origin origin)
            {
                if (Sheet != null)
                {
                    text.Append(CellAddress.QuoteSheet(Sheet.Name)).Append('!');
                }

                text.Append(Name);
            }
        }

        private sealed class CallNode : Node
        {
            private readonly string _name;
            private readonly List<Node> _arguments;

            public CallNode(string name, List<Node> arguments)
            {
                _name = name;
                _arguments = arguments;
            }

            public override IEnumerable<Node> Children => _arguments;

            public override object Evaluate(Evaluation e) =>
                e.Calculator.CallFunction(e, _name, _arguments.Select(a => a == null ? ExcelMissing.Value : a.Evaluate(e)).ToArray());

            public override void Write(StringBuilder text, Origin origin)
            {
                text.Append(_name).Append('(');
                for (var i = 0; i < _arguments.Count; i++)
                {
                    if (i > 0)
                    {
                        text.Append(',');
                    }

                    _arguments[i]?.Write(text, origin);
                }

                text.Append(')');
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) =>
                new CallNode(_name, _arguments.Select(a => a?.Retarget(from, to)).ToList());
        }

        private sealed class UnaryNode : Node
        {
            private readonly char _op;
            private readonly Node _operand;

            public UnaryNode(char op, Node operand)
            {
                _op = op;
                _operand = operand;
            }

            public override IEnumerable<Node> Children => new[] { _operand };

            public override object Evaluate(Evaluation e)
            {
                var value = Operators.ToNumber(e.Calculator.Scalar(_operand.Evaluate(e)));
                return value is double d && _op == '-' ? -d : value;
            }

            public override void Write(StringBuilder text, Origin origin)
            {
                text.Append(_op);
                _operand.Write(text, origin);
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) => new UnaryNode(_op, _operand.Retarget(from, to));
        }

        private sealed class BinaryNode : Node
        {
            private readonly string _op;
            private readonly Node _left;
            private readonly Node _right;

            public BinaryNode(string op, Node left, Node right)
            {
                _op = op;
                _left = left;
                _right = right;
            }

            public override IEnumerable<Node> Children => new[] { _left, _right };

            public override object Evaluate(Evaluation e) =>
                Operators.Apply(_op, e.Calculator.Scalar(_left.Evaluate(e)), e.Calculator.Scalar(_right.Evaluate(e)));

            public override void Write(StringBuilder text, Origin origin)
            {
                _left.Write(text, origin);
                text.Append(_op);
                _right.Write(text, origin);
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) => new BinaryNode(_op, _left.Retarget(from, to), _right.Retarget(from, to));
        }

        private sealed class ParenthesesNode : Node
        {
            private readonly Node _inner;

            public ParenthesesNode(Node inner)
            {
                _inner = inner;
            }

            public override IEnumerable<Node> Children => new[] { _inner };

            public override object Evaluate(Evaluation e) => _inner.Evaluate(e);

            public override void Write(StringBuilder text, Origin origin)
            {
                text.Append('(');
                _inner.Write(text, origin);
                text.Append(')');
            }

            public override Node Retarget(HostWorksheet from, HostWorksheet to) => new ParenthesesNode(_inner.Retarget(from, to));
        }

        /// <summary>Excel's operators on scalars: numbers, text, booleans, errors and empty cells.</summary>
        private static class Operators
        {
            public static object Apply(string op, object left, object right)
            {
                if (left is ExcelError) return left;
                if (right is ExcelError) return right;

                switch (op)
                {
                    case "&":
                        return Text(left) + Text(right);
                    case "=": return Compare(left, right) == 0;
                    case "<>": return Compare(left, right) != 0;
                    case "<": return Compare(left, right) < 0;
                    case ">": return Compare(left, right) > 0;
                    case "<=": return Compare(left, right) <= 0;
                    case ">=": return Compare(left, right) >= 0;
                }

                var l = ToNumber(left);
                var r = ToNumber(right);
                if (!(l is double a)) return l;
                if (!(r is double b)) return r;
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return b == 0 ? (object)CellValues.Div0 : a / b;
                    case "^": return Math.Pow(a, b);
                    default: return CellValues.Value;
                }
            }

            public static object ToNumber(object value)
            {
                switch (value)
                {
                    case null:
                    case ExcelEmpty _:
                    case ExcelMissing _:
                        return 0d;
                    case double d:
                        return d;
                    case bool b:
                        return b ? 1d : 0d;
                    case string s:
                        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed) ? (object)parsed : CellValues.Value;
                    case ExcelError _:
                        return value;
                    default:
                        return CellValues.Value;
                }
            }

            private static string Text(object value) =>
                value is double d ? d.ToString("G15", CultureInfo.InvariantCulture) : value is bool b ? (b ? "TRUE" : "FALSE") : value as string ?? string.Empty;

            private static int Compare(object left, object right)
            {
                int Rank(object v) => v is double ? 0 : v is string ? 1 : 2;

                left = left is ExcelEmpty || left == null ? (right is string ? (object)string.Empty : right is bool ? (object)false : 0d) : left;
                right = right is ExcelEmpty || right == null ? (left is string ? (object)string.Empty : left is bool ? (object)false : 0d) : right;
                if (Rank(left) != Rank(right))
                {
                    return Rank(left).CompareTo(Rank(right));
                }

                switch (left)
                {
                    case double d: return d.CompareTo((double)right);
                    case string s: return string.Compare(s, (string)right, StringComparison.OrdinalIgnoreCase);
                    default: return ((bool)left).CompareTo((bool)right);
                }
            }
        }

        private sealed class Parser
        {
            private static readonly string[] Comparisons = { "<>", "<=", ">=", "=", "<", ">" };

            private readonly string _text;
            private readonly HostWorksheet _sheet;
            private readonly int _row;
            private readonly int _column;
            private readonly bool _qualify;
            private int _position;

            public Parser(string text, HostWorksheet sheet, int row, int column, bool qualify)
            {
                _text = text;
                _sheet = sheet;
                _row = row;
                _column = column;
                _qualify = qualify;
            }

            public Node ParseAll()
            {
                var node = ParseExpression();
                if (Peek() == ',')
                {
                    // A union of references, as a name's RefersTo may hold.
                    var parts = new List<Node> { node };
                    while (Accept(","))
                    {
                        parts.Add(ParseExpression());
                    }

                    node = new UnionNode(parts);
                }

                SkipSpaces();
                if (_position < _text.Length)
                {
                    throw Error("unexpected '" + _text.Substring(_position) + "'");
                }

                return node;
            }

            private Node ParseExpression()
            {
                var left = ParseConcatenation();
                while (true)
                {
                    SkipSpaces();
                    var op = Comparisons.FirstOrDefault(c => string.CompareOrdinal(_text, _position, c, 0, c.Length) == 0);
                    if (op == null)
                    {
                        return left;
                    }

                    _position += op.Length;
                    left = new BinaryNode(op, left, ParseConcatenation());
                }
            }

            private Node ParseConcatenation()
            {
                var left = ParseAdditive();
                while (Accept("&"))
                {
                    left = new BinaryNode("&", left, ParseAdditive());
                }

                return left;
            }

            private Node ParseAdditive()
            {
                var left = ParseMultiplicative();
                while (true)
                {
                    if (Accept("+")) left = new BinaryNode("+", left, ParseMultiplicative());
                    else if (Accept("-")) left = new BinaryNode("-", left, ParseMultiplicative());
                    else return left;
                }
            }

            private Node ParseMultiplicative()
            {
                var left = ParsePower();
                while (true)
                {
                    if (Accept("*")) left = new BinaryNode("*", left, ParsePower());
                    else if (Accept("/")) left = new BinaryNode("/", left, ParsePower());
                    else return left;
                }
            }

            private Node ParsePower()
            {
                var left = ParseUnary();
                while (Accept("^"))
                {
                    left = new BinaryNode("^", left, ParseUnary());
                }

                return left;
            }

            private Node ParseUnary()
            {
                if (Accept("-")) return new UnaryNode('-', ParseUnary());
                if (Accept("+")) return new UnaryNode('+', ParseUnary());
                return ParsePrimary();
            }

            private Node ParsePrimary()
            {
                SkipSpaces();
                if (_position >= _text.Length)
                {
                    throw Error("the formula ends too early");
                }

                var c = _text[_position];
                if (c == '(')
                {
                    _position++;
                    var inner = ParseExpression();
                    Expect(")");
                    return new ParenthesesNode(inner);
                }

                if (c == '"')
                {
                    return new LiteralNode(ReadString());
                }

                if (c == '{')
                {
                    return new LiteralNode(ReadArray());
                }

                if (c == '#')
                {
                    foreach (var text in new[] { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A", "#SPILL!" })
                    {
                        if (string.Compare(_text, _position, text, 0, text.Length, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _position += text.Length;
                            CellValues.TryParseError(text, out var error);
                            return new LiteralNode(error);
                        }
                    }

                    throw Error("unknown error value");
                }

                if (char.IsDigit(c) || c == '.')
                {
                    var start = _position;
                    while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
                    {
                        _position++;
                    }

                    if (_position < _text.Length && (_text[_position] == 'e' || _text[_position] == 'E'))
                    {
                        _position++;
                        if (_position < _text.Length && (_text[_position] == '+' || _text[_position] == '-'))
                        {
                            _position++;
                        }

                        while (_position < _text.Length && char.IsDigit(_text[_position]))
                        {
                            _position++;
                        }
                    }

                    var number = _text.Substring(start, _position - start);
                    if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        throw Error("bad number '" + number + "'");
                    }

                    return new LiteralNode(value);
                }

                if (c == '\'' || c == '[')
                {
                    var (workbookName, sheetName) = ReadQualifier();
                    return ParseAfterSheet(workbookName, sheetName);
                }

                if (char.IsLetter(c) || c == '_' || c == '$' || c == '\\')
                {
                    var word = ReadWord();
                    if (Peek(false) == '(')
                    {
                        _position++;
                        return new CallNode(word.ToUpperInvariant(), ReadArguments());
                    }

                    if (Peek(false) == '!')
                    {
                        _position++;
                        return ParseAfterSheet(null, word);
                    }

                    if (Peek(false) == '[')
                    {
                        return ParseThisRowOfTable(word);
                    }

                    return ParseReferenceOrName(null, word, false);
                }

                throw Error("unexpected '" + c + "'");
            }

            /// <summary>An array constant {1,2;3,4}: its elements are constants.</summary>
            private object[,] ReadArray()
            {
                _position++;
                var rows = new List<List<object>> { new List<object>() };
                while (true)
                {
                    var negative = Accept("-");
                    var element = ParsePrimary();
                    if (!(element is LiteralNode literal) || literal.Evaluate(null) is object[,])
                    {
                        throw Error("an array holds constants only");
                    }

                    var value = literal.Evaluate(null);
                    rows[rows.Count - 1].Add(negative ? (value is double d ? -d : throw Error("only a number takes '-'")) : value);
                    if (Accept("}"))
                    {
                        break;
                    }

                    if (Accept(";"))
                    {
                        rows.Add(new List<object>());
                    }
                    else
                    {
                        Expect(",");
                    }
                }

                if (rows.Any(r => r.Count != rows[0].Count))
                {
                    throw Error("the array's rows differ in length");
                }

                var array = new object[rows.Count, rows[0].Count];
                for (var r = 0; r < rows.Count; r++)
                {
                    for (var c = 0; c < rows[0].Count; c++)
                    {
                        array[r, c] = rows[r][c];
                    }
                }

                return array;
            }

            private List<Node> ReadArguments()
            {
                var arguments = new List<Node>();
                if (Accept(")"))
                {
                    return arguments;
                }

                while (true)
                {
                    SkipSpaces();
                    var next = Peek();
                    arguments.Add(next == ',' || next == ')' ? null : ParseExpression());
                    if (Accept(")"))
                    {
                        return arguments;
                    }

                    Expect(",");
                }
            }

            private (string, string) ReadQualifier()
            {
                string qualifier;
                if (_text[_position] == '\'')
                {
                    var text = new StringBuilder();
                    _position++;
                    while (true)
                    {
                        if (_position >= _text.Length) throw Error("unclosed sheet name");
                        if (_text[_position] == '\'')
                        {
                            if (_position + 1 < _text.Length && _text[_position + 1] == '\'')
                            {
                                text.Append('\'');
                                _position += 2;
                                continue;
                            }

                            _position++;
                            break;
                        }

                        text.Append(_text[_position++]);
                    }

                    qualifier = text.ToString();
                }
                else
                {
                    var end = _text.IndexOf('!', _position);
                    if (end < 0) throw Error("a workbook reference needs a sheet");
                    qualifier = _text.Substring(_position, end - _position);
                    _position = end;
                }

                Expect("!");
                if (qualifier.StartsWith("[", StringComparison.Ordinal) && qualifier.IndexOf(']') > 0)
                {
                    var close = qualifier.IndexOf(']');
                    return (qualifier.Substring(1, close - 1), qualifier.Substring(close + 1));
                }

                return (null, qualifier);
            }

            private Node ParseAfterSheet(string workbookName, string sheetName)
            {
                var workbook = workbookName == null ? _sheet.Workbook : _sheet.Workbook.ApplicationModel.FindWorkbook(workbookName);
                var sheet = workbook?.FindSheet(sheetName);
                var word = ReadWord();
                return ParseReferenceOrName(sheet, word, true, sheet == null ? (workbookName == null ? "" : "[" + workbookName + "]") + sheetName : null);
            }

            private Node ParseReferenceOrName(HostWorksheet sheet, string word, bool qualified, string missingSheet = null)
            {
                var referenceSheet = qualified ? sheet : _qualify ? _sheet : null;
                if (CellAddress.TryParseCell(word, out var row, out var column, out var rowAbsolute, out var columnAbsolute))
                {
                    var row1 = Coord(row, rowAbsolute, _row);
                    var column1 = Coord(column, columnAbsolute, _column);
                    if (Peek(false) == ':')
                    {
                        _position++;
                        var second = ReadWord();
                        if (!CellAddress.TryParseCell(second, out var row2, out var column2, out var rowAbsolute2, out var columnAbsolute2))
                        {
                            throw Error("bad reference '" + word + ":" + second + "'");
                        }

                        return new ReferenceNode(referenceSheet, missingSheet, row1, column1, Coord(row2, rowAbsolute2, _row), Coord(column2, columnAbsolute2, _column), true);
                    }

                    if (Peek(false) == '#')
                    {
                        _position++;
                        return new ReferenceNode(referenceSheet, missingSheet, row1, column1, row1, column1, false, isSpill: true);
                    }

                    return new ReferenceNode(referenceSheet, missingSheet, row1, column1, row1, column1, false);
                }

                if (Peek(false) == ':' && CellAddress.TryParseArea(word + ":" + PeekWordAfterColon(), out var columns) && columns.IsEntireColumns)
                {
                    _position++;
                    var second = ReadWord();
                    return new ReferenceNode(referenceSheet, missingSheet, new Coord(1, true), Coord(columns.Left, word.StartsWith("$", StringComparison.Ordinal), _column),
                        new Coord(CellAddress.MaxRows, true), Coord(columns.Right, second.StartsWith("$", StringComparison.Ordinal), _column), true);
                }

                if (!qualified && (string.Equals(word, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(word, "FALSE", StringComparison.OrdinalIgnoreCase)))
                {
                    return new LiteralNode(string.Equals(word, "TRUE", StringComparison.OrdinalIgnoreCase));
                }

                if (missingSheet != null)
                {
                    return new ReferenceNode(null, missingSheet, default, default, default, default, false);
                }

                return new NameNode(qualified ? sheet : null, word);
            }

            private static Coord Coord(int value, bool absolute, int origin) => new Coord(absolute ? value : value - origin, absolute);

            /// <summary>
            /// A structured reference to this row of a table's columns, Table[@Column] or
            /// Table[@[First]:[Last]]: the cells of the formula's row under those captions.
            /// </summary>
            private Node ParseThisRowOfTable(string tableName)
            {
                var table = _sheet.Workbook.SheetList.SelectMany(s => s.Tables).FirstOrDefault(t => string.Equals(t.Name, tableName, StringComparison.OrdinalIgnoreCase))
                            ?? throw Error("no table " + tableName);
                Expect("[");
                Expect("@");
                var captions = new List<string>();
                do
                {
                    var bracketed = Accept("[");
                    var start = _position;
                    while (_position < _text.Length && _text[_position] != ']')
                    {
                        _position++;
                    }

                    captions.Add(_text.Substring(start, _position - start).Trim());
                    if (bracketed)
                    {
                        Expect("]");
                    }
                }
                while (Accept(":"));
                Expect("]");
                var columns = captions.Select(caption => Enumerable.Range(table.Rect.Left, table.Rect.Right - table.Rect.Left + 1)
                    .FirstOrDefault(c => string.Equals(Convert.ToString(table.Sheet.GetCell(table.Rect.Top, c)?.Value, CultureInfo.InvariantCulture), caption, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                if (columns.Any(c => c == 0))
                {
                    throw Error("table " + tableName + " has no column " + string.Join(" or ", captions));
                }

                return new ReferenceNode(table.Sheet, null, Coord(_row, false, _row), Coord(columns.First(), true, _column), Coord(_row, false, _row), Coord(columns.Last(), true, _column), columns.Count > 1);
            }

            private string PeekWordAfterColon()
            {
                var saved = _position;
                _position++;
                var word = ReadWord();
                _position = saved;
                return word;
            }

            private string ReadWord()
            {
                var start = _position;
                while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || "_.$\\?".IndexOf(_text[_position]) >= 0))
                {
                    _position++;
                }

                if (_position == start)
                {
                    throw Error("a name or reference is expected");
                }

                return _text.Substring(start, _position - start);
            }

            private string ReadString()
            {
                var text = new StringBuilder();
                _position++;
                while (true)
                {
                    if (_position >= _text.Length) throw Error("unclosed string");
                    var c = _text[_position++];
                    if (c == '"')
                    {
                        if (_position < _text.Length && _text[_position] == '"')
                        {
                            text.Append('"');
                            _position++;
                            continue;
                        }

                        return text.ToString();
                    }

                    text.Append(c);
                }
            }

            private char Peek(bool skipSpaces = true)
            {
                if (skipSpaces) SkipSpaces();
                return _position < _text.Length ? _text[_position] : '\0';
            }

            private bool Accept(string token)
            {
                SkipSpaces();
                if (string.CompareOrdinal(_text, _position, token, 0, token.Length) == 0)
                {
                    _position += token.Length;
                    return true;
                }

                return false;
            }

            private void Expect(string token)
            {
                if (!Accept(token))
                {
                    throw Error("'" + token + "' expected");
                }
            }

            private void SkipSpaces()
            {
                while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
                {
                    _position++;
                }
            }

            private FormatException Error(string message) => new FormatException($"Bad formula '={_text}': {message} (at {_position + 1}).");
        }
    }
}
