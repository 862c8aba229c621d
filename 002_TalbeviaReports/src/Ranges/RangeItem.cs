using System.Collections.Generic;

namespace Talbevia.Reports.Ranges
{
    /// <summary>
    /// One entity matched by a range expression, and whether the range subtracts it rather than
    /// adds it. Two items are equal when their values are equal and both add or both subtract.
    /// </summary>
    public class RangeItem<T>
    {
        public RangeItem(T value, bool shouldSubtract)
        {
            Value = value;
            ShouldSubtract = shouldSubtract;
        }

        public T Value { get; }

        public bool ShouldSubtract { get; }

        public override bool Equals(object obj)
        {
            return obj is RangeItem<T> other
                && ShouldSubtract == other.ShouldSubtract
                && EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (EqualityComparer<T>.Default.GetHashCode(Value) * 397) ^ ShouldSubtract.GetHashCode();
            }
        }
    }
}
