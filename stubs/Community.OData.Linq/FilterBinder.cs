// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;

namespace Community.OData.Linq
{
    /// <summary>
    /// Turns a parsed $filter into a predicate over <typeparamref name="T"/>. Properties are found
    /// by their model names; a DateTimeOffset literal meets a DateTime property as local clock time;
    /// text compares ordinally. Comparisons with a null operand are false, and with null
    /// propagation a null operand makes a function's result null, so the row does not match.
    /// </summary>
    internal class FilterBinder<T>
    {
        private static readonly Type[] _numericTypesByWidth =
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal)
        };

        private readonly ParameterExpression _it = Expression.Parameter(typeof(T), "$it");
        private readonly bool _handleNullPropagation;
        private readonly int _maxNodeCount;
        private int _nodeCount;

        public FilterBinder(bool handleNullPropagation, int maxNodeCount)
        {
            _handleNullPropagation = handleNullPropagation;
            _maxNodeCount = maxNodeCount;
        }

        public Expression<Func<T, bool>> Bind(FilterClause filterClause)
        {
            var body = Bind(filterClause.Expression);

            if (body.Type == typeof(bool?))
                body = Expression.Equal(body, Expression.Constant(true, typeof(bool?)));
            else if (body.Type != typeof(bool))
                throw new ODataException("The $filter expression must evaluate to a single Boolean value.");

            return Expression.Lambda<Func<T, bool>>(body, _it);
        }

        private Expression Bind(QueryNode node)
        {
            if (++_nodeCount > _maxNodeCount)
                throw new ODataException($"The node count limit of '{_maxNodeCount}' has been exceeded. To increase the limit, set the 'MaxNodeCount' property of the validation settings.");

            switch (node)
            {
                case ConstantNode constantNode:
                    return BindConstant(constantNode.Value);
                case ConvertNode convertNode:
                    return BindConvert(convertNode);
                case BinaryOperatorNode binaryOperatorNode:
                    return BindBinaryOperator(binaryOperatorNode);
                case UnaryOperatorNode unaryOperatorNode:
                    return BindUnaryOperator(unaryOperatorNode);
                case SingleValuePropertyAccessNode propertyAccessNode:
                    return BindPropertyAccess(propertyAccessNode);
                case SingleValueFunctionCallNode functionCallNode:
                    return BindFunctionCall(functionCallNode);
                case InNode inNode:
                    return BindIn(inNode);
                case ResourceRangeVariableReferenceNode _:
                case NonResourceRangeVariableReferenceNode _:
                    return _it;
                default:
                    throw new NotSupportedException($"Filter nodes of kind '{node.Kind}' are not supported.");
            }
        }

        private static Expression BindConstant(object value)
        {
            switch (value)
            {
                case null:
                    return Expression.Constant(null);
                case Date date:
                    return Expression.Constant(new DateTime(date.Year, date.Month, date.Day));
                case ODataEnumValue _:
                    throw new NotSupportedException("Enumeration literals are not supported in filters.");
                default:
                    return Expression.Constant(value);
            }
        }

        private Expression BindConvert(ConvertNode convertNode)
        {
            var source = Bind(convertNode.Source);
            var targetType = GetClrType(convertNode.TypeReference);

            if (targetType == null)
                return source;

            if (IsNullConstant(source))
                return Expression.Constant(null, MakeNullable(targetType));

            var sourceType = Underlying(source.Type);

            // Dates are held as DateTime; the model's DateTimeOffset and Date are met at comparison.
            if (sourceType == typeof(DateTime) && (targetType == typeof(DateTimeOffset) || targetType == typeof(DateTime)))
                return source;

            if (IsNumeric(sourceType) && IsNumeric(targetType) && sourceType != targetType)
                return Expression.Convert(source, IsNullable(source.Type) ? MakeNullable(targetType) : targetType);

            return source;
        }

        private Expression BindPropertyAccess(SingleValuePropertyAccessNode propertyAccessNode)
        {
            var source = Bind(propertyAccessNode.Source);
            var property = source.Type.GetProperty(propertyAccessNode.Property.Name, BindingFlags.Public | BindingFlags.Instance)
                           ?? throw new ODataException($"The type '{source.Type.Name}' has no property '{propertyAccessNode.Property.Name}'.");

            return Expression.Property(source, property);
        }

        private Expression BindUnaryOperator(UnaryOperatorNode unaryOperatorNode)
        {
            var operand = Bind(unaryOperatorNode.Operand);

            switch (unaryOperatorNode.OperatorKind)
            {
                case UnaryOperatorKind.Not:
                    return Expression.Not(operand);
                case UnaryOperatorKind.Negate:
                    return Expression.Negate(operand);
                default:
                    throw new NotSupportedException($"The operator '{unaryOperatorNode.OperatorKind}' is not supported.");
            }
        }

        private Expression BindBinaryOperator(BinaryOperatorNode binaryOperatorNode)
        {
            var left = Bind(binaryOperatorNode.Left);
            var right = Bind(binaryOperatorNode.Right);

            switch (binaryOperatorNode.OperatorKind)
            {
                case BinaryOperatorKind.And:
                case BinaryOperatorKind.Or:
                    // A nullable operand keeps three-valued logic: null and false is false, null or
                    // true is true.
                    if (left.Type == typeof(bool?) || right.Type == typeof(bool?))
                    {
                        left = ToNullable(left);
                        right = ToNullable(right);
                    }

                    return binaryOperatorNode.OperatorKind == BinaryOperatorKind.And
                        ? Expression.AndAlso(left, right)
                        : Expression.OrElse(left, right);

                case BinaryOperatorKind.Equal:
                case BinaryOperatorKind.NotEqual:
                case BinaryOperatorKind.GreaterThan:
                case BinaryOperatorKind.GreaterThanOrEqual:
                case BinaryOperatorKind.LessThan:
                case BinaryOperatorKind.LessThanOrEqual:
                    Promote(ref left, ref right);
                    return Compare(binaryOperatorNode.OperatorKind, left, right);

                case BinaryOperatorKind.Add:
                    Promote(ref left, ref right);
                    return Expression.Add(left, right);
                case BinaryOperatorKind.Subtract:
                    Promote(ref left, ref right);
                    return Expression.Subtract(left, right);
                case BinaryOperatorKind.Multiply:
                    Promote(ref left, ref right);
                    return Expression.Multiply(left, right);
                case BinaryOperatorKind.Divide:
                    Promote(ref left, ref right);
                    return Expression.Divide(left, right);
                case BinaryOperatorKind.Modulo:
                    Promote(ref left, ref right);
                    return Expression.Modulo(left, right);

                default:
                    throw new NotSupportedException($"The operator '{binaryOperatorNode.OperatorKind}' is not supported.");
            }
        }

        private static Expression Compare(BinaryOperatorKind operatorKind, Expression left, Expression right)
        {
            if (left.Type == typeof(string) && right.Type == typeof(string)
                && operatorKind != BinaryOperatorKind.Equal && operatorKind != BinaryOperatorKind.NotEqual)
            {
                // Text is ordered ordinally, and a null on either side never matches.
                var comparison = Expression.Call(typeof(string).GetMethod(nameof(string.CompareOrdinal), new[] { typeof(string), typeof(string) }), left, right);
                var zero = Expression.Constant(0);

                return Expression.AndAlso(
                    Expression.AndAlso(Expression.NotEqual(left, Expression.Constant(null, typeof(string))), Expression.NotEqual(right, Expression.Constant(null, typeof(string)))),
                    CompareValues(operatorKind, comparison, zero));
            }

            return CompareValues(operatorKind, left, right);
        }

        private static Expression CompareValues(BinaryOperatorKind operatorKind, Expression left, Expression right)
        {
            switch (operatorKind)
            {
                case BinaryOperatorKind.Equal:
                    return Expression.Equal(left, right);
                case BinaryOperatorKind.NotEqual:
                    return Expression.NotEqual(left, right);
                case BinaryOperatorKind.GreaterThan:
                    return Expression.GreaterThan(left, right);
                case BinaryOperatorKind.GreaterThanOrEqual:
                    return Expression.GreaterThanOrEqual(left, right);
                case BinaryOperatorKind.LessThan:
                    return Expression.LessThan(left, right);
                default:
                    return Expression.LessThanOrEqual(left, right);
            }
        }

        private Expression BindIn(InNode inNode)
        {
            var left = Bind(inNode.Left);

            if (!(inNode.Right is CollectionConstantNode collectionConstantNode))
                throw new NotSupportedException("Only a list of literals may follow 'in'.");

            Expression result = null;

            foreach (var item in collectionConstantNode.Collection)
            {
                var itemLeft = left;
                var itemRight = Bind(item);
                Promote(ref itemLeft, ref itemRight);

                var equal = Compare(BinaryOperatorKind.Equal, itemLeft, itemRight);
                result = result == null ? equal : Expression.OrElse(result, equal);
            }

            return result ?? Expression.Constant(false);
        }

        private Expression BindFunctionCall(SingleValueFunctionCallNode functionCallNode)
        {
            var arguments = functionCallNode.Parameters.Select(Bind).ToArray();

            switch (functionCallNode.Name.ToLowerInvariant())
            {
                case "contains":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.Contains), new[] { typeof(string) }), a[1]));
                case "startswith":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.StartsWith), new[] { typeof(string), typeof(StringComparison) }), a[1], Expression.Constant(StringComparison.Ordinal)));
                case "endswith":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.EndsWith), new[] { typeof(string), typeof(StringComparison) }), a[1], Expression.Constant(StringComparison.Ordinal)));
                case "indexof":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.IndexOf), new[] { typeof(string), typeof(StringComparison) }), a[1], Expression.Constant(StringComparison.Ordinal)));
                case "length":
                    return CallNullSafe(arguments, a => Expression.Property(a[0], nameof(string.Length)));
                case "substring":
                    return arguments.Length == 2
                        ? CallNullSafe(arguments, a => Expression.Call(typeof(FilterFunctions).GetMethod(nameof(FilterFunctions.Substring), new[] { typeof(string), typeof(int) }), a[0], ToType(a[1], typeof(int))))
                        : CallNullSafe(arguments, a => Expression.Call(typeof(FilterFunctions).GetMethod(nameof(FilterFunctions.Substring), new[] { typeof(string), typeof(int), typeof(int) }), a[0], ToType(a[1], typeof(int)), ToType(a[2], typeof(int))));
                case "tolower":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.ToLowerInvariant), Type.EmptyTypes)));
                case "toupper":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.ToUpperInvariant), Type.EmptyTypes)));
                case "trim":
                    return CallNullSafe(arguments, a => Expression.Call(a[0], typeof(string).GetMethod(nameof(string.Trim), Type.EmptyTypes)));
                case "concat":
                    return CallNullSafe(arguments, a => Expression.Call(typeof(string).GetMethod(nameof(string.Concat), new[] { typeof(string), typeof(string) }), a[0], a[1]));
                case "year":
                case "month":
                case "day":
                case "hour":
                case "minute":
                case "second":
                    var part = char.ToUpperInvariant(functionCallNode.Name[0]) + functionCallNode.Name.Substring(1).ToLowerInvariant();
                    return CallNullSafe(arguments, a => Expression.Property(a[0], part));
                case "date":
                    return CallNullSafe(arguments, a => Expression.Property(ToDateTime(a[0]), nameof(DateTime.Date)));
                case "round":
                    return CallNullSafe(arguments, a => Expression.Call(typeof(Math).GetMethod(nameof(Math.Round), new[] { a[0].Type }), a[0]));
                case "floor":
                    return CallNullSafe(arguments, a => Expression.Call(typeof(Math).GetMethod(nameof(Math.Floor), new[] { a[0].Type }), a[0]));
                case "ceiling":
                    return CallNullSafe(arguments, a => Expression.Call(typeof(Math).GetMethod(nameof(Math.Ceiling), new[] { a[0].Type }), a[0]));
                case "now":
                    return Expression.Constant(DateTimeOffset.Now);
                case "mindatetime":
                    return Expression.Constant(DateTimeOffset.MinValue);
                case "maxdatetime":
                    return Expression.Constant(DateTimeOffset.MaxValue);
                default:
                    throw new NotSupportedException($"The function '{functionCallNode.Name}' is not supported in filters.");
            }
        }

        /// <summary>
        /// Builds the call on the arguments' values. With null propagation a null argument gives a
        /// null result instead of the call; without it a null argument makes the call throw.
        /// </summary>
        private Expression CallNullSafe(Expression[] arguments, Func<Expression[], Expression> buildCall)
        {
            var values = arguments.Select(argument => IsNullable(argument.Type) ? Expression.Property(argument, "Value") : argument).ToArray();
            var call = buildCall(values);

            if (!_handleNullPropagation)
                return call;

            Expression anyNull = null;
            foreach (var argument in arguments)
            {
                if (argument.Type.IsValueType && !IsNullable(argument.Type))
                    continue;

                if (argument is ConstantExpression constant && constant.Value != null)
                    continue;

                var isNull = Expression.Equal(argument, Expression.Constant(null, argument.Type));
                anyNull = anyNull == null ? isNull : Expression.OrElse(anyNull, isNull);
            }

            if (anyNull == null)
                return call;

            var resultType = MakeNullable(call.Type);

            return Expression.Condition(anyNull, Expression.Constant(null, resultType), ToType(call, resultType));
        }

        /// <summary>
        /// Brings two operands to one type: a null literal takes the other side's type, a
        /// DateTimeOffset meets a DateTime as local clock time, a number widens to the other's type,
        /// and both become nullable when one is.
        /// </summary>
        private static void Promote(ref Expression left, ref Expression right)
        {
            if (IsNullConstant(left) && IsNullConstant(right))
                return;

            if (IsNullConstant(left))
            {
                right = ToNullable(right);
                left = Expression.Constant(null, right.Type);
                return;
            }

            if (IsNullConstant(right))
            {
                left = ToNullable(left);
                right = Expression.Constant(null, left.Type);
                return;
            }

            var leftType = Underlying(left.Type);
            var rightType = Underlying(right.Type);

            if (leftType == typeof(DateTimeOffset) && rightType == typeof(DateTime))
                left = ToDateTime(left);
            else if (leftType == typeof(DateTime) && rightType == typeof(DateTimeOffset))
                right = ToDateTime(right);
            else if (IsNumeric(leftType) && IsNumeric(rightType) && leftType != rightType)
            {
                var widerType = Array.IndexOf(_numericTypesByWidth, leftType) > Array.IndexOf(_numericTypesByWidth, rightType) ? leftType : rightType;
                left = ToType(left, IsNullable(left.Type) ? MakeNullable(widerType) : widerType);
                right = ToType(right, IsNullable(right.Type) ? MakeNullable(widerType) : widerType);
            }

            if (IsNullable(left.Type) || IsNullable(right.Type))
            {
                left = ToNullable(left);
                right = ToNullable(right);
            }
        }

        /// <summary>
        /// A DateTimeOffset value as the local clock time it stands for.
        /// </summary>
        private static Expression ToDateTime(Expression expression)
        {
            if (Underlying(expression.Type) != typeof(DateTimeOffset))
                return expression;

            if (expression is ConstantExpression constant)
            {
                return constant.Value is DateTimeOffset value
                    ? Expression.Constant(TimeZoneInfo.ConvertTime(value, TimeZoneInfo.Local).DateTime)
                    : Expression.Constant(null, typeof(DateTime?));
            }

            var convertTime = typeof(TimeZoneInfo).GetMethod(nameof(TimeZoneInfo.ConvertTime), new[] { typeof(DateTimeOffset), typeof(TimeZoneInfo) });
            if (!IsNullable(expression.Type))
                return Expression.Property(Expression.Call(convertTime, expression, Expression.Constant(TimeZoneInfo.Local)), nameof(DateTimeOffset.DateTime));

            return Expression.Condition(
                Expression.Property(expression, "HasValue"),
                Expression.Convert(Expression.Property(Expression.Call(convertTime, Expression.Property(expression, "Value"), Expression.Constant(TimeZoneInfo.Local)), nameof(DateTimeOffset.DateTime)), typeof(DateTime?)),
                Expression.Constant(null, typeof(DateTime?)));
        }

        private static Expression ToNullable(Expression expression) =>
            expression.Type.IsValueType && !IsNullable(expression.Type) ? Expression.Convert(expression, MakeNullable(expression.Type)) : expression;

        private static Expression ToType(Expression expression, Type type) =>
            expression.Type == type ? expression : Expression.Convert(expression, type);

        private static bool IsNullConstant(Expression expression) =>
            expression is ConstantExpression constant && constant.Value == null && constant.Type == typeof(object);

        private static bool IsNullable(Type type) => Nullable.GetUnderlyingType(type) != null;

        private static Type Underlying(Type type) => Nullable.GetUnderlyingType(type) ?? type;

        private static Type MakeNullable(Type type) => type.IsValueType && !IsNullable(type) ? typeof(Nullable<>).MakeGenericType(type) : type;

        private static bool IsNumeric(Type type) => Array.IndexOf(_numericTypesByWidth, type) >= 0;

        private static Type GetClrType(IEdmTypeReference typeReference)
        {
            if (typeReference == null || !typeReference.IsPrimitive())
                return null;

            switch (typeReference.PrimitiveKind())
            {
                case EdmPrimitiveTypeKind.Boolean: return typeof(bool);
                case EdmPrimitiveTypeKind.Byte: return typeof(byte);
                case EdmPrimitiveTypeKind.SByte: return typeof(sbyte);
                case EdmPrimitiveTypeKind.Int16: return typeof(short);
                case EdmPrimitiveTypeKind.Int32: return typeof(int);
                case EdmPrimitiveTypeKind.Int64: return typeof(long);
                case EdmPrimitiveTypeKind.Single: return typeof(float);
                case EdmPrimitiveTypeKind.Double: return typeof(double);
                case EdmPrimitiveTypeKind.Decimal: return typeof(decimal);
                case EdmPrimitiveTypeKind.String: return typeof(string);
                case EdmPrimitiveTypeKind.Guid: return typeof(Guid);
                case EdmPrimitiveTypeKind.DateTimeOffset: return typeof(DateTimeOffset);
                case EdmPrimitiveTypeKind.Date: return typeof(DateTime);
                default: return null;
            }
        }
    }

    /// <summary>
    /// OData's substring: a start past the end gives empty text, a length past the end stops there.
    /// </summary>
    internal static class FilterFunctions
    {
        public static string Substring(string text, int startIndex)
        {
            if (startIndex < 0)
                startIndex = 0;

            return startIndex >= text.Length ? string.Empty : text.Substring(startIndex);
        }

        public static string Substring(string text, int startIndex, int length)
        {
            if (startIndex < 0)
                startIndex = 0;

            if (length < 0)
                length = 0;

            if (startIndex >= text.Length)
                return string.Empty;

            return text.Substring(startIndex, Math.Min(length, text.Length - startIndex));
        }
    }
}
