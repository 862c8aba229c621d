/*
 * Turns general-ledger history drilldown data into rows of an Excel range. Reduce merges the
 * incoming rows into one row per connection and ledger, branch, account and subaccount, and
 * returns those merged rows. FillHeader, FillRowAsync and FillFooter then write the header, each
 * row's cells and a totals row. Reduce also sets _hasUnpostedDataInDrilldown, which both
 * FillHeader and FillRowAsync read to decide whether to write the post-status column. The header
 * and rows therefore match the result of the last Reduce call on the same instance. FillRowAsync
 * looks up codes and descriptions through caches held by each row's connection scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Drilldown
{
	/// <summary>
	/// Implements the drilldown formatter for GLHistoryDrilldownRow entities, working on one sheet
	/// row (a Range) per call.
	/// </summary>
	internal class GLHistoryDrilldown : IDrilldownFormatter<GLHistoryDrilldownRow>
	{
		#region Fields

		/// <summary>
		/// Accounting-style Excel number format with sections for positive values, negative values
		/// in parentheses, zero and text; used by all four amount columns and their footer sums.
		/// </summary>
		private const string AmountFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";

		private readonly IDrilldownHelper _helper;
		private readonly IDrilldownUrlService _urlService;
		private readonly IConnectionScopeResolver _connectionScopeResolver;
		private readonly IFinancialPeriodFormatter _financialPeriodFormatter;
		/// <summary>
		/// Written only by Reduce; when true, the PostStatus column gets a header and a value in
		/// each row.
		/// </summary>
		private bool _hasUnpostedDataInDrilldown;

		#endregion

		#region Constructor

		/// <summary>
		/// Dependencies are only stored here; no work happens until Reduce or the fill methods are
		/// called.
		/// </summary>
		public GLHistoryDrilldown(IDrilldownHelper helper, IDrilldownUrlService urlService, IConnectionScopeResolver connectionScopeResolver,
            IFinancialPeriodFormatter financialPeriodFormatter)
		{
			_helper = helper;
			_urlService = urlService;
			_connectionScopeResolver = connectionScopeResolver;
			_financialPeriodFormatter = financialPeriodFormatter;
		}

		#endregion

		#region IDrilldownFormatter<GLHistoryDrilldownRow> Members

		public IEnumerable<DrilldownData> Reduce(IEnumerable<DrilldownData> data)
		{
			// The connection identifier is part of the key, so the same account coming from two
			// connections stays as two separate rows.
			var dictionary = new Dictionary<(string, GLHistoryKey), DrilldownData>();

			// FinPeriodID is ordinal first ("032024"); its year-first form ("202403") orders by year,
			// then period.
			string yearFirst(string finPeriodID) => _financialPeriodFormatter.Reformat(finPeriodID, FinancialPeriodFormat.OrdinalYear, FinancialPeriodFormat.YearOrdinal);

			// Rows are merged in ascending period order, so the first row stored for a key is
			// its earliest period and later rows only extend it. Rows whose Entity is not a
			// GLHistoryDrilldownRow are dropped from the result entirely.
			foreach (var dataRow in data.Where(d => d.Entity is GLHistoryDrilldownRow).OrderBy(d => yearFirst(((GLHistoryDrilldownRow)d.Entity).History.FinPeriodID)))
			{
				// The Where filter already guarantees this match; it only provides the typed row.
				if (dataRow.Entity is GLHistoryDrilldownRow row)
				{
					var key = (dataRow.Connection.Identifier, new GLHistoryKey(row.History.LedgerID, row.History.BranchID, row.History.AccountID, row.History.SubaccountID));

					// Merge case: period-to-date debits and credits are added up in base and
					// currency amounts, for both posted and unposted values.
					if (dictionary.TryGetValue(key, out DrilldownData storedData))
					{
						var storedRow = (GLHistoryDrilldownRow) storedData.Entity;
						var newRow = (GLHistoryDrilldownRow) storedRow.Clone();

						newRow.History.FinPtdDebit += row.History.FinPtdDebit;
						newRow.History.FinPtdDebitUnposted += row.History.FinPtdDebitUnposted;
						newRow.History.CuryFinPtdDebit += row.History.CuryFinPtdDebit;
						newRow.History.CuryFinPtdDebitUnposted += row.History.CuryFinPtdDebitUnposted;

						newRow.History.FinPtdCredit += row.History.FinPtdCredit;
						newRow.History.FinPtdCreditUnposted += row.History.FinPtdCreditUnposted;
						newRow.History.CuryFinPtdCredit += row.History.CuryFinPtdCredit;
						newRow.History.CuryFinPtdCreditUnposted += row.History.CuryFinPtdCreditUnposted;

						// The year-to-date balance is a running figure, so only the latest
						// period's balance is kept. Example: stored 012024 ("202401"), incoming
						// 032024 ("202403") compares greater, so the balances, FinPeriodID and
						// ToDate come from March. A repeated equal period keeps the first row's
						// balances.
						if (string.CompareOrdinal(yearFirst(row.History.FinPeriodID), yearFirst(storedRow.History.FinPeriodID)) > 0)
						{
							newRow.History.FinYtdBalance = row.History.FinYtdBalance;
							newRow.History.FinYtdBalanceUnposted = row.History.FinYtdBalanceUnposted;
							newRow.History.CuryFinYtdBalance = row.History.CuryFinYtdBalance;
							newRow.History.CuryFinYtdBalanceUnposted = row.History.CuryFinYtdBalanceUnposted;

							newRow.History.FinPeriodID = row.History.FinPeriodID;
							newRow.ToDate = row.ToDate;
						}

						// The merged row is stored in a new DrilldownData that keeps the first
						// row's connection, options and source address.
						dictionary[key] = new DrilldownData(storedData.Connection, storedData.Options, storedData.SourceAddress, newRow);
					}
					else
					{
						// The first row seen for a key is stored unchanged and becomes the base
						// for later merges.
						dictionary.Add(key, dataRow);
					}
				}
			}

			var values = dictionary.Values;

			// Reset on every call, so the flag reflects only this result and not earlier Reduce
			// calls.
			_hasUnpostedDataInDrilldown = false;

			foreach (var item in values)
			{
				var row = item.Entity as GLHistoryDrilldownRow;
				// Any merged row whose PostStatus includes the Unposted flag turns the flag on.
				_hasUnpostedDataInDrilldown = _hasUnpostedDataInDrilldown || row.PostStatus.HasFlag(PostStatus.Unposted);

				// When the row's latest period, in year-first form, sorts before
				// FromPeriod.HistoryKey, both period bounds are replaced by that row's own period.
				// Example: "202403" < "202405" sets FromPeriod and ToPeriod to 032024.
				if (string.CompareOrdinal(
							_financialPeriodFormatter.Reformat(row.History.FinPeriodID, FinancialPeriodFormat.OrdinalYear, FinancialPeriodFormat.YearOrdinal),
				            row.FromPeriod.HistoryKey) < 0)
				{
					// Single throws unless the connection's period cache holds exactly one period
					// with this FinPeriodID.
					var finPeriod = _connectionScopeResolver
							.Resolve<ICache<string, FinPeriod>>(item.Connection).Values
							.Where(x => x.FinPeriodID == row.History.FinPeriodID).Single();

                    row.FromPeriod = finPeriod;
                    row.ToPeriod = finPeriod;
				}
			}

			// Row order follows the dictionary's enumeration; callers sort using SortColumns.
			return values;
		}

		/// <inheritdoc />
		public void FillHeader(Range row)
		{
			// Maps an enum column to the matching cell of the header row.
			void setHeader(DrilldownColumns column, string text, bool alignRight)
			{
				_helper.SetHeader(row.Columns[column], text, alignRight);
			}

			setHeader(DrilldownColumns.SourceCell, Resources.SourceCell, false);
			setHeader(DrilldownColumns.Transactions, Resources.Transactions, false);
			setHeader(DrilldownColumns.Connection, Resources.Connection, false);
			setHeader(DrilldownColumns.Ledger, Resources.Ledger, false);
			setHeader(DrilldownColumns.Account, Resources.Account, false);
			setHeader(DrilldownColumns.Subaccount, Resources.Subaccount, false);
			setHeader(DrilldownColumns.SubaccountName, Resources.Subaccountname, false);
			setHeader(DrilldownColumns.FromPeriod, Resources.FromPeriod, false);
			setHeader(DrilldownColumns.ToPeriod, Resources.ToPeriod, false);
			setHeader(DrilldownColumns.FromDate, Resources.FromDate, false);
			setHeader(DrilldownColumns.ToDate, Resources.ToDate, false);
			setHeader(DrilldownColumns.Branch, Resources.Branch, false);
			setHeader(DrilldownColumns.Description, Resources.Description, false);
			// The four amount headers are right-aligned to sit above the numbers.
			setHeader(DrilldownColumns.BegBalance, Resources.BegBalance, true);
			setHeader(DrilldownColumns.Debit, Resources.Debit, true);
			setHeader(DrilldownColumns.Credit, Resources.Credit, true);
			setHeader(DrilldownColumns.EndingBalance, Resources.EndingBalance, true);

			// Without unposted data the PostStatus header cell is left empty.
			if (_hasUnpostedDataInDrilldown)
			{
				setHeader(DrilldownColumns.PostStatus, Resources.PostStatusHeader, false);
			}

        }

		/// <inheritdoc />
		public async Task FillRowAsync(Range row, DrilldownData data)
		{
			var entity = (GLHistoryDrilldownRow)data.Entity;

			// The cast throws if the connection is not of the concrete connection type named here.
			var connectionScope = Common.GetConnectionScope((AcumaticaConnection)data.Connection);

			var ledgerCache = connectionScope.Context.Resolve<ICache<string, Ledger>>();
			var accountCache = connectionScope.Context.Resolve<ICache<string, Account>>();
			var subaccountCache = connectionScope.Context.Resolve<ICache<string, Subaccount>>();
			var branchCache = connectionScope.Context.Resolve<ICache<string, Branch>>();

			// The four lookups run one after another, using the IDs held in the merged history
			// record.
			var ledger = await ledgerCache.GetAsync(entity.History.LedgerID);
			var account = await accountCache.GetAsync(entity.History.AccountID);
			var subaccount = await subaccountCache.GetAsync(entity.History.SubaccountID);
			var branch = await branchCache.GetAsync(entity.History.BranchID);

            // An internal link (empty address, SubAddress only) that jumps back to the workbook
            // cell that started the drilldown.
            row.Hyperlinks.Add(row.Columns[DrilldownColumns.SourceCell],
                               string.Empty,
                               SubAddress: data.SourceAddress,
                               TextToDisplay: _helper.GetDisplayAddress(data.SourceAddress));

			// An external link to the transactions behind this history row, filtered by the row's
			// post status.
			row.Hyperlinks.Add(row.Columns[DrilldownColumns.Transactions],
                                _urlService.GetTransactionsUrlByGLHistory(data, branch, ledger, account, subaccount, entity.PostStatus),
			                    TextToDisplay: Resources.ViewTransactions);

            SetValue(DrilldownColumns.Connection, "@", data.Connection.Name);
			SetValue(DrilldownColumns.Ledger, "@", ledger.LedgerCD);
			SetValue(DrilldownColumns.Account, "@", account.AccountCD);
			SetValue(DrilldownColumns.Subaccount, "@", subaccount.SubaccountCD);
			SetValue(DrilldownColumns.SubaccountName, "@", subaccount.Description);

			// FinPeriodID is ordinal-first, so "032024" is written as "03-2024"; this expects at
			// least six characters.
			SetValue(DrilldownColumns.FromPeriod, "mm-yyyy", $"{entity.FromPeriod.FinPeriodID.Substring(0, 2)}-{entity.FromPeriod.FinPeriodID.Substring(2, 4)}");
			SetValue(DrilldownColumns.ToPeriod, "mm-yyyy", $"{entity.ToPeriod.FinPeriodID.Substring(0, 2)}-{entity.ToPeriod.FinPeriodID.Substring(2, 4)}");

            // If FromDate is not set, the period's StartDate is used. If ToDate is not set, the
            // day before ToPeriod.EndDate is used, so EndDate is treated as exclusive. ToOADate
            // turns each date into an Excel date serial.
            SetValue(DrilldownColumns.FromDate, "m/d/yyyy", (entity.FromDate ?? entity.FromPeriod.StartDate).ToOADate());
			SetValue(DrilldownColumns.ToDate, "m/d/yyyy", (entity.ToDate ?? entity.ToPeriod.EndDate.AddDays(-1)).ToOADate());

			SetValue(DrilldownColumns.Branch, "@", branch.BranchCD);
			SetValue(DrilldownColumns.Description, "@", account?.Description);

			// Subtract negates every amount written for this row.
			var sign = entity.Subtract ? -1 : 1;

			SetValue(DrilldownColumns.Debit, AmountFormat,
				sign * entity.History.GetFinPtdDebitForPostStatus(entity.PostStatus));

			SetValue(DrilldownColumns.Credit, AmountFormat,
				sign * entity.History.GetFinPtdCreditForPostStatus(entity.PostStatus));

			// The balances are also flipped when the workbook option reverses the balance sign;
			// debit and credit are not. Example: with Subtract true and Reversed, -1 × -1 leaves
			// the balance unchanged.
			SetValue(DrilldownColumns.BegBalance, AmountFormat,
				sign * entity.History.GetFinBegBalanceForPostStatus(entity.PostStatus) *
				(data.Options.AccountBalanceSign == ExcelInterop.WorkbookSettings.BalanceSign.Reversed ? -1 : 1));

			SetValue(DrilldownColumns.EndingBalance, AmountFormat,
				sign * entity.History.GetFinYtdBalanceForPostStatus(entity.PostStatus) *
				(data.Options.AccountBalanceSign == ExcelInterop.WorkbookSettings.BalanceSign.Reversed ? -1 : 1));

			// Any PostStatus value other than the three cases leaves the cell empty.
			if (_hasUnpostedDataInDrilldown)
			{
				switch (entity.PostStatus)
				{
					case PostStatus.Posted:
						SetValue(DrilldownColumns.PostStatus, "@", Resources.PostStatusPostedOnly);
						break;

					case PostStatus.Unposted:
						SetValue(DrilldownColumns.PostStatus, "@", Resources.PostStatusUnpostedOnly);
						break;

					case PostStatus.PostedAndUnposted:
						SetValue(DrilldownColumns.PostStatus, "@", Resources.PostStatusPostedAndUnposted);
						break;
				}
			}

			// The format is set before the value, so text format "@" keeps codes such as
			// leading-zero accounts as text.
			void SetValue(DrilldownColumns column, object numberFormat, object value)
			{
				((Range)row.Columns[column]).NumberFormat = numberFormat;
				((Range)row.Columns[column]).Value = value;
			}
		}

		/// <inheritdoc />
		public void FillFooter(Range row)
		{
			((Range)row.Columns[DrilldownColumns.Description]).Value = "Total:";
			((Range)row.Columns[DrilldownColumns.Description]).Font.Bold = true;
			((Range)row.Columns[DrilldownColumns.Description]).HorizontalAlignment = XlConstants.xlRight;
			// The footer sums cover only the four amount columns and use the same format as the
			// row cells.
			_helper.SetFooterAutoSum(row.Columns[DrilldownColumns.BegBalance], AmountFormat);
			_helper.SetFooterAutoSum(row.Columns[DrilldownColumns.Debit], AmountFormat);
			_helper.SetFooterAutoSum(row.Columns[DrilldownColumns.Credit], AmountFormat);
			_helper.SetFooterAutoSum(row.Columns[DrilldownColumns.EndingBalance], AmountFormat);
		}

		/// <inheritdoc />
		public IEnumerable<int> SortColumns
		{
			// Columns are yielded as 1-based indices from DrilldownColumns, in priority order.
			get
			{
				yield return (int)DrilldownColumns.Connection;
				yield return (int)DrilldownColumns.Account;
				yield return (int)DrilldownColumns.Subaccount;
				yield return (int)DrilldownColumns.FromPeriod;
				yield return (int)DrilldownColumns.Branch;
			}
		}

		#endregion

		#region Declaration

		/// <summary>
		/// Each value is the sheet column index; None takes 0 so that SourceCell lands in column 1.
		/// </summary>
		private enum DrilldownColumns
		{
			None = 0,
			SourceCell,
			Transactions,
			Connection,
			Ledger,
			Account,
			Subaccount,
			SubaccountName,
			FromPeriod,
			ToPeriod,
			FromDate,
			ToDate,
			Branch,
			Description,
			BegBalance,
			Debit,
			Credit,
			EndingBalance,
			/// <summary>
			/// Last column; filled only when Reduce found unposted data.
			/// </summary>
			PostStatus,
		}

		#endregion
	}
}
