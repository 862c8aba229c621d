using System;
using System.Collections.Generic;
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Cache
{
	/// <summary>
	/// The cached history of one ledger, branch, account and subaccount: the period rows keyed by
	/// history key ("YYYYPP", e.g. "202401"), and the activity by financial period and transaction
	/// date. ByDate stays null until the by-date history is loaded.
	/// </summary>
	public class GLHistoryValues
	{
		public IDictionary<string, GLHistory> ByPeriod { get; set; }

		public IDictionary<(string finPeriod, DateTime date), GLTranByDatePosted> ByDate { get; set; }
	}
}
