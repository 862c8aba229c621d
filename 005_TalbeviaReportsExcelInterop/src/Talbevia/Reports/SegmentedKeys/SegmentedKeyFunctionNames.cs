/*
 * Holds two upper-case function-name constants and exposes both through All, a read-only list in
 * declaration order.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.SegmentedKeys
{
	public static class SegmentedKeyFunctionNames
	{
		public const string ExpandSegmentValueRange = "EXPANDSEGMENTVALUERANGE";
		public const string SegmentDescription = "SEGMENTDESCRIPTION";

		public static readonly IReadOnlyList<string> All = new[]
		{
			ExpandSegmentValueRange,
			SegmentDescription
		};
	}
}
