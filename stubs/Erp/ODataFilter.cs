// Stand-in for the ERP server's OData $filter evaluation, written from the filters the add-in sends: comparisons
// (eq ne gt ge lt le) joined with and/or/not and parentheses, the literals of OData v3 (datetime'...') or v4 (bare
// dates), binary'...', strings, numbers, true/false/null, and startswith/endswith/substringof/contains.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Talbevia.Stubs.Erp
{
    class ODataException : Exception
    {
        public ODataException(string message) : base(message) { }
    }

    class ODataFilter
    {
        static readonly Regex _token = new Regex(
            @"\G\s*(?:(?<str>'(?:[^']|'')*')|(?<typed>(?:datetimeoffset|datetime|binary|X)'[^']*')" +
            @"|(?<date>\d{4}-\d{2}-\d{2}(?:T\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?(?:Z|[+-]\d{2}:\d{2})?)?)" +
            @"|(?<num>-?\d+(?:\.\d+)?[mMdDlL]?)|(?<name>[A-Za-z_][A-Za-z0-9_]*)|(?<punct>[(),]))\s*");
        static readonly string[] _groups = { "str", "typed", "date", "num", "name", "punct" };
        static readonly string[] _comparisons = { "eq", "ne", "gt", "ge", "lt", "le" };

        readonly List<(string kind, string text)> _tokens = new List<(string, string)>();
        readonly InquiryDef _inquiry;
        readonly bool _v4;
        int _position;

        ODataFilter(string filter, InquiryDef inquiry, bool v4)
        {
            _inquiry = inquiry;
            _v4 = v4;
            for (var match = _token.Match(filter); match.Success && match.Length > 0; match = match.NextMatch())
            {
                var group = _groups.First(g => match.Groups[g].Success);
                _tokens.Add((group, match.Groups[group].Value));
                if (match.Index + match.Length == filter.Length)
                    return;
            }
            throw new ODataException($"Syntax error in '{filter}'.");
        }

        /// <summary>The predicate of a $filter on the rows of an inquiry.</summary>
        public static Func<Row, bool> Parse(string filter, InquiryDef inquiry, bool v4)
        {
            var parser = new ODataFilter(filter, inquiry, v4);
            var expression = parser.Binary(0);
            if (parser._position != parser._tokens.Count)
                throw new ODataException($"Syntax error: unexpected '{parser._tokens[parser._position].text}' in '{filter}'.");
            return row => expression(row) is true;
        }

        bool Accept(string word)
        {
            if (_position >= _tokens.Count || _tokens[_position].text != word)
                return false;
            _position++;
            return true;
        }

        /// <summary>Level 0: or; level 1: and; then not and comparisons.</summary>
        Func<Row, object> Binary(int level)
        {
            if (level == 2)
                return Comparison();
            var left = Binary(level + 1);
            while (Accept(level == 0 ? "or" : "and"))
            {
                var (l, r) = (left, Binary(level + 1));
                left = level == 0 ? (Func<Row, object>)(row => l(row) is true || r(row) is true) : row => l(row) is true && r(row) is true;
            }
            return left;
        }

        Func<Row, object> Comparison()
        {
            if (Accept("not"))
            {
                var operand = Comparison();
                return row => !(operand(row) is true);
            }
            var left = Primary();
            var op = _comparisons.FirstOrDefault(Accept);
            if (op == null)
                return left;
            var right = Primary();
            return row => Compare(op, left(row), right(row));
        }

        Func<Row, object> Primary()
        {
            if (_position >= _tokens.Count)
                throw new ODataException("Syntax error: unexpected end of filter.");
            var (kind, text) = _tokens[_position++];
            object constant;
            switch (kind)
            {
                case "str":
                    constant = text.Substring(1, text.Length - 2).Replace("''", "'");
                    break;
                case "typed":
                    constant = TypedLiteral(text);
                    break;
                case "date" when _v4:
                    constant = ParseDate(text);
                    break;
                case "num":
                    constant = decimal.Parse(text.TrimEnd('m', 'M', 'd', 'D', 'l', 'L'), NumberStyles.Float, CultureInfo.InvariantCulture);
                    break;
                case "punct" when text == "(":
                    var inner = Binary(0);
                    return Accept(")") ? inner : throw new ODataException("Syntax error: ')' expected.");
                case "name" when text == "true" || text == "false" || text == "null":
                    constant = text == "null" ? null : (object)(text == "true");
                    break;
                case "name" when Accept("("):
                    return Function(text);
                case "name":
                    var field = _inquiry.Field(text) ?? throw new ODataException($"Property '{text}' is not defined on '{_inquiry.Name}'.");
                    return row => row[field.Name];
                default:
                    throw new ODataException($"Syntax error: unexpected '{text}'" + (kind == "date" ? $" (OData v3 wants datetime'{text}')." : "."));
            }
            return _ => constant;
        }

        Func<Row, object> Function(string name)
        {
            var args = new List<Func<Row, object>>();
            do
                args.Add(Binary(0));
            while (Accept(","));
            if (!Accept(")") || args.Count != 2)
                throw new ODataException($"Function {name} takes two arguments.");
            // substringof (v3) takes the needle first; the others take the text first.
            var (text, part) = name == "substringof" ? (args[1], args[0]) : (args[0], args[1]);
            Func<string, string, bool> test;
            switch (name)
            {
                case "startswith": test = (t, p) => t.StartsWith(p, StringComparison.OrdinalIgnoreCase); break;
                case "endswith": test = (t, p) => t.EndsWith(p, StringComparison.OrdinalIgnoreCase); break;
                case "contains":
                case "substringof": test = (t, p) => t.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0; break;
                default: throw new ODataException($"Unknown function '{name}'.");
            }
            return row => text(row) is string t && part(row) is string p && test(t, p);
        }

        object TypedLiteral(string text)
        {
            var quote = text.IndexOf('\'');
            var body = text.Substring(quote + 1, text.Length - quote - 2);
            switch (text.Substring(0, quote))
            {
                case "datetime" when _v4:
                    throw new ODataException($"Unrecognized literal {text}: OData v4 has no datetime'...' literal.");
                case "datetime":
                case "datetimeoffset":
                    return ParseDate(body);
                default:
                    // Binary: hexadecimal as in v3 (and as the add-in sends to v4 too), else v4's base64url.
                    if (body.Length % 2 == 0 && body.All(Uri.IsHexDigit))
                        return ErpData.HexToBytes(body);
                    return Convert.FromBase64String(body.Replace('-', '+').Replace('_', '/').PadRight((body.Length + 3) / 4 * 4, '='));
            }
        }

        static DateTime ParseDate(string text) =>
            DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        static bool Compare(string op, object left, object right)
        {
            object Normalize(object value) => value is short || value is int || value is long || value is double ? Convert.ToDecimal(value) : value;
            left = Normalize(left);
            right = Normalize(right);
            int c;
            if (left == null || right == null)
                return op == "eq" ? left == right : op == "ne" && left != right;
            if (left is string ls && right is string rs)
                c = string.Compare(ls.TrimEnd(), rs.TrimEnd(), StringComparison.OrdinalIgnoreCase); // inquiries run on a case-insensitive collation
            else if (left is byte[] lb && right is byte[] rb)
            {
                var n = Math.Max(lb.Length, rb.Length); // as numbers: the shorter one padded with leading zero bytes
                c = string.CompareOrdinal(BitConverter.ToString(new byte[n - lb.Length].Concat(lb).ToArray()), BitConverter.ToString(new byte[n - rb.Length].Concat(rb).ToArray()));
            }
            else if (left.GetType() == right.GetType() && left is IComparable comparable)
                c = comparable.CompareTo(right);
            else
                throw new ODataException($"Cannot compare {left.GetType().Name} with {right.GetType().Name}.");
            return op == "eq" ? c == 0 : op == "ne" ? c != 0 : op == "gt" ? c > 0 : op == "ge" ? c >= 0 : op == "lt" ? c < 0 : c <= 0;
        }
    }
}
