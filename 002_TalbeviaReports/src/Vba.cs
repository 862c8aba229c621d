/*
 * Exposes add-in operations to VBA macros through a COM-visible class with an AutoDual interface:
 * hiding zero rows and columns, registering auto-hide ranges, unhiding, refreshing, copying the
 * workbook, importing writeback sheets, running distribution lists and summarizing GL drilldowns.
 * Most methods resolve an IVbaExecutionScope from Common.Container, hand an async operation to
 * scope.Run, and dispose the scope when the using block ends. Services are resolved from the
 * container on each call, except the two hide services, which are resolved lazily once per Vba
 * instance. GetGLDrilldownSummary returns its lines as an ArrayList of GLDrilldownSummary, a
 * COM-visible type with value equality.
 */
using Autofac;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.Tracking;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Writeback.GLBudgetWriteback;
using Talbevia.Reports.Writeback.GLWriteback;
using Application = Microsoft.Office.Interop.Excel.Application;
using Range = Microsoft.Office.Interop.Excel.Range;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace Talbevia.Reports
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Vba
    {
        /// <summary>
        /// Gets the row and column hiding service instance
        /// </summary>
        private IHideZeroRanges HideZeroRanges => _hideZeroRanges.Value;

        /// <summary>
        /// Lazy defers container resolution until the first hide call, so creating a Vba object
        /// does not touch the container, and the resolved service is reused by every later call on
        /// this instance.
        /// </summary>
        private readonly Lazy<IHideZeroRanges> _hideZeroRanges = new Lazy<IHideZeroRanges>(() => Common.Container.Resolve<IHideZeroRanges>());

        /// <summary>
        /// Gets the row and column auto-hiding service instance.
        /// </summary>
        private IAutoHideZeroRanges AutoHideZeroRanges => _autoHideZeroRanges.Value;
        /// <summary>
        /// Resolved lazily on first use and then shared by the register, process and forget methods
        /// of this instance.
        /// </summary>
        private readonly Lazy<IAutoHideZeroRanges> _autoHideZeroRanges = new Lazy<IAutoHideZeroRanges>(() => Common.Container.Resolve<IAutoHideZeroRanges>());

        /// <summary>
        /// Determines which rows in the given range need to be hidden and hides them.
        /// </summary>
        /// <param name="range">Range to hide rows for</param>
        public void HideZeroRows(Range range)
        {
            // The scope is disposed as soon as the call returns, so nothing started by the macro
            // is meant to outlive it.
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // Same service as HideZeroColumns; only the orientation argument differs.
                scope.Run(() => HideZeroRanges.ProcessAsync(range, RowsOrColumnsOrientation.Rows));
            }
        }

        /// <summary>
        /// Determines which columns in the given range need to be hidden and hides them.
        /// </summary>
        /// <param name="range">Range to hide columns for</param>
        public void HideZeroColumns(Range range)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                scope.Run(() => HideZeroRanges.ProcessAsync(range, RowsOrColumnsOrientation.Columns));
            }
        }
        public void AddToAutoHideUnhideRows(Range range)
        {
            // Registration is a plain synchronous call, so no execution scope is created.
            AutoHideZeroRanges.AddToAutoHideUnhide(range, RowsOrColumnsOrientation.Rows);
        }

        public void AddToAutoHideUnhideColumns(Range range)
        {
            AutoHideZeroRanges.AddToAutoHideUnhide(range, RowsOrColumnsOrientation.Columns);
        }

        public void ProcessAllAutoHideRanges()
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // Processes every registered range in the active workbook, passing Allow so a
                // range that was already processed may be processed again.
                scope.Run(() => AutoHideZeroRanges.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow));
            }
        }

        public void ForgetAutoHideRangesOnWorksheet(Worksheet worksheet)
        {
            AutoHideZeroRanges.ForgetAutoHideRangesOnWorksheet(worksheet);
        }

        public void UnhideAll()
        {
            // The active sheet is read once, so the forget step and the unhide act on the same
            // sheet even if activation changes later.
            Worksheet activeWorksheet = Common.ExcelApplication.ActiveSheet;
            // The sheet's auto-hide registrations are dropped before its rows and columns are
            // unhidden.
            ForgetAutoHideRangesOnWorksheet(activeWorksheet);
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                scope.Run(() => Common.Container.Resolve<IUnhideAllRowsAndColumnsOnWorksheet>()
                    .UnhideAllOnWorksheetAsync(activeWorksheet));
            }
        }

        /// <summary>
        /// Refresh the active workbook
        /// </summary>
        public void Refresh(bool AsyncRefresh = false)
        {
            // The parameter keeps its capitalized name because VBA callers may pass it by name;
            // this overload keeps the cache, RefreshFull clears it.
            Refresh(asyncRefresh: AsyncRefresh, clearCache: false);
        }

        public void RefreshFull(bool AsyncRefresh = false)
        {
            Refresh(asyncRefresh: AsyncRefresh, clearCache: true);
        }

        private void Refresh(bool asyncRefresh, bool clearCache)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // FunctionsHelper.AsyncCalculations is shared state, so it is overridden only for
                // this refresh and restored afterwards. Example: if it is false and the macro
                // passes true, it is true during the refresh and false again afterwards.
                var original = FunctionsHelper.AsyncCalculations;
                FunctionsHelper.AsyncCalculations = asyncRefresh;
                try
                {
                    scope.Run(() => Common.Container.Resolve<IRefreshActiveWorkbookService>()
                        .RefreshActiveWorkbookAsync(clearCache
                            ? CacheClearingBehavior.ClearCache
                            : CacheClearingBehavior.KeepCache));
                }
                finally
                {
                    // Restored in finally so a failing refresh does not leave the overridden mode
                    // for later calculations.
                    FunctionsHelper.AsyncCalculations = original;
                }
            }
        }

        /// <summary>
        /// Gets the number of currently executing formulas.
        /// </summary>
        public int ActiveFunctionsCount()
        {
            // Reads the current count without a scope, since no async work is involved.
            return Common.Container.Resolve<IActiveFunctionsCountObservable>().CurrentActiveFunctionsCount;
        }

        public void CopyWorkbookWithoutFormulas(string TargetPath)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // Copies the active workbook to TargetPath with the add-in's formulas removed and
                // activates the copy.
                scope.Run(() => Common.Container.Resolve<ICopyWorkbook>().CopyToWorkbookAndActivateAsync(Common.ExcelApplication.ActiveWorkbook, CopyWorkbookFormulasMode.RemoveTalbeviaFormulas, TargetPath));
            }
        }
        public void ImportGLWritebackSheet(Worksheet Worksheet)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                scope.Run(() => GLWritebackHelper.ImportGLWritebackAsync(Worksheet));
            }
        }
        public void ImportBudgetWritebackSheet(Worksheet Worksheet)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // The second argument is passed as null.
                scope.Run(() => GLBudgetWritebackHelper.ImportTemplateAsync(Worksheet, null));
            }
        }
        public void ImportProjectForecastSheet(Worksheet Worksheet)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // Only the sheet's used range is imported, not the whole worksheet.
                scope.Run(() => Common.Container.Resolve<ProjectForecastWritebackHelper>().ImportAsync(Worksheet.UsedRange));
            }
        }
        public void RunDistributionList(Worksheet Worksheet)
        {
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                scope.Run(() => Common.Container.Resolve<IDistributionTemplateManager>().ProcessAllOnWorksheetAsync(Worksheet));
            }
        }

        public ArrayList GetGLDrilldownSummary(Range Cell)
        {
            ArrayList ret;
            using (var scope = Common.Container.Resolve<IVbaExecutionScope>())
            {
                // The list is filled from inside the delegate and returned after the scope is
                // disposed.
                ret = new ArrayList();
                // The drilldown reads the cell's precedents from Excel, so it runs on the macro's
                // (Excel's) thread; scope.Run pumps its continuations there.
                scope.Run(async () =>
                {
                    // Only the drilldown entries are used; the second tuple element is discarded.
                    var (drilldownDataCollection, _) =
                        await Common.Container.Resolve<IDrilldownBusiness>().GetDrilldownDataForCell(Cell);
                    var summary = new HashSet<GLDrilldownSummary>();
                    foreach (var dataEntry in drilldownDataCollection)
                    {
                        // The property pattern keeps only GLHistoryDrilldownRow entries and binds
                        // their History record; entries of any other entity type add no line.
                        if (dataEntry.Entity is GLHistoryDrilldownRow { History: var glHist })
                        {
                            // Each entry may come from a different connection, so the caches come
                            // from that connection's own scope.
                            var connectionScope = Common.GetConnectionScope((AcumaticaConnection)dataEntry.Connection);

                            var ledgerCache = connectionScope.Context.Resolve<ICache<string, Ledger>>();
                            var accountCache = connectionScope.Context.Resolve<ICache<string, Account>>();
                            var subaccountCache = connectionScope.Context.Resolve<ICache<string, Subaccount>>();
                            var branchCache = connectionScope.Context.Resolve<ICache<string, Branch>>();
                            // The four lookups are awaited one after another, turning history IDs
                            // into the displayed ledger, account, subaccount and branch codes.
                            var ledger = await ledgerCache.GetAsync(glHist.LedgerID);
                            var account = await accountCache.GetAsync(glHist.AccountID);
                            var subaccount = await subaccountCache.GetAsync(glHist.SubaccountID);
                            var branch = await branchCache.GetAsync(glHist.BranchID);
                            // The HashSet drops duplicates through GLDrilldownSummary's value
                            // equality. For example, two entries with the same connection, source
                            // address and four codes produce one line.
                            summary.Add(new GLDrilldownSummary
                            {
                                Connection = dataEntry.Connection.Name,
                                SourceAddress = dataEntry.SourceAddress,
                                Branch = branch.BranchCD,
                                Ledger = ledger.LedgerCD,
                                Account = account.AccountCD,
                                Subaccount = subaccount.SubaccountCD
                            });
                        }
                    }

                    // Ordered by connection, then account, subaccount and branch; ledger and
                    // source address do not affect the order.
                    foreach (var summaryLine in summary.OrderBy(e => e.Connection).ThenBy(e => e.Account)
                        .ThenBy(e => e.Subaccount).ThenBy(e => e.Branch))
                    {
                        ret.Add(summaryLine);
                    }
                });
            }

            return ret;
        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class GLDrilldownSummary
    {
        /// <summary>
        /// Public fields, rather than properties, are what VBA reads from each returned summary
        /// line.
        /// </summary>
        public string Connection;
        public string SourceAddress;
        public string Branch;
        public string Ledger;
        public string Account;
        public string Subaccount;

        public override bool Equals(object obj)
        {
            // Two lines are equal only when all six fields match, with strings compared ordinally.
            return obj is GLDrilldownSummary other
                && Connection == other.Connection
                && SourceAddress == other.SourceAddress
                && Branch == other.Branch
                && Ledger == other.Ledger
                && Account == other.Account
                && Subaccount == other.Subaccount;
        }

        public override int GetHashCode()
        {
            // Hashes the same six fields that Equals compares, so equal lines share a hash code
            // and the HashSet in GetGLDrilldownSummary deduplicates them.
            return HashCode.Combine(Connection, SourceAddress, Branch, Ledger, Account, Subaccount);
        }
    }
}
