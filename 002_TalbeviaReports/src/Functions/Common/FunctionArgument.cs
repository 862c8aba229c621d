namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Wraps a worksheet argument with its (localized) name, so that checks and coercions can say
    /// which argument failed.
    /// </summary>
    public static class FunctionArgument
    {
        public static IFunctionArgument<TValue> Create<TValue>(TValue value, string name)
        {
            return new Argument<TValue>(value, name);
        }

        /// <summary>
        /// The same argument name with another value, e.g. after normalizing the value.
        /// </summary>
        public static IFunctionArgument<TValue> WithNewValue<TValue>(this IFunctionArgument<TValue> argument, TValue value)
        {
            return new Argument<TValue>(value, argument.Name);
        }

        private class Argument<TValue> : IFunctionArgument<TValue>
        {
            public Argument(TValue value, string name)
            {
                Value = value;
                Name = name;
            }

            public TValue Value { get; }

            object IFunctionArgument.Value => Value;

            public string Name { get; }
        }
    }
}
