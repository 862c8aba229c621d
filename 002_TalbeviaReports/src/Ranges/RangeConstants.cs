namespace Talbevia.Reports.Ranges
{
    /// <summary>
    /// Characters of a range expression: "A,-B" joins A with B subtracted.
    /// </summary>
    public static class RangeConstants
    {
        /// <summary>
        /// Separates the parts of a range whose matches are joined.
        /// </summary>
        public const char RangeUnionChar = ',';

        /// <summary>
        /// Put in front of a part whose matches are subtracted; the same "-" marks subtracted
        /// items in expanded ranges.
        /// </summary>
        public const char RangeSubstractionChar = '-';
    }
}
