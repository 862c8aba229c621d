/*
 * Validates and prepares a distribution sheet in an Excel workbook. It reads the header and detail
 * data of the selected rows and checks that each configured delivery has a usable email, file
 * name, folder path, worksheet selection and attachments. When the template is written, it fills
 * in default option values and a merged disclaimer cell. Injected collaborators classify paths,
 * parse worksheet selections, look up named ranges and test file existence, while the attachment
 * check resolves its path classifier from the service container. Validation also sets
 * ShouldRefreshWorkbook from the header as a side effect.
 */
using Autofac;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionTemplate
      : Template<DistributionTemplateHeader, DistributionTemplateDetail>, IDistributionTemplate
    {
        /// <summary>
        /// The worksheet goes to the base template; the selected rows are kept so that validation
        /// reads only those rows.
        /// </summary>
        public DistributionTemplate
        (
            IIsWebDavOrSharePointPath isWebDavOrSharePointPath,
            IParseWorksheetSelection parseWorksheetSelection,
            IFindNamedRange findNamedRange,
            IDoesFileExist doesFileExist,
            Worksheet worksheet,
            IReadOnlyCollection<int> selectedRows
        ) : base(worksheet)
        {
            _isWebDavOrSharePointPath = isWebDavOrSharePointPath;
            _parseWorksheetSelection = parseWorksheetSelection;
            _findNamedRange = findNamedRange;
            _doesFileExist = doesFileExist;
            _selectedRows = selectedRows;
        }

        public override string Title => Resources.DistributionListTitle;

        /// <summary>
        /// Validation runs synchronously and the result is wrapped in an already-completed task;
        /// the token is not consulted.
        /// </summary>
        protected override Task<IReadOnlyCollection<TemplateValidationError>> GetValidationErrorsAsync
        (
            CancellationToken token
        )
        {
            return Task.FromResult(GetValidationErrors());
        }

        //The arrangement of validation checks is deliberate.
        //This is because the checks are progressive in nature,
        //some rely on prior checks passing.
        //Revise this code well before rearranging.

        private IReadOnlyCollection<TemplateValidationError> GetValidationErrors()
        {
            var errors = new List<TemplateValidationError>();

            var templateData = ReadData(_selectedRows);

            var isEmptyDetail = templateData.Detail.Count == 0;
            // A missing refresh flag counts as false. A refresh-only run (flag set, no detail
            // rows) passes, because the later loops over Detail then do nothing.
            ShouldRefreshWorkbook = templateData.Header.ShouldRefreshWorkbook ?? false;
            if (!ShouldRefreshWorkbook && isEmptyDetail)
            {
                errors.AddValidationError(Resources.DistributionEmpty);
                return errors;
            }

            //resolve custom column name for workbook scoped range
            if (!isEmptyDetail)
            {
                // Only the first detail row's custom columns are resolved. Each key needs a
                // workbook-scoped name unless a blueprint in that row's tab selection declares the
                // column, compared case-insensitively; for example, key "Region" is skipped when a
                // blueprint lists "region".
                foreach (var item in templateData.Detail[0].CustomColumns)
                {
                    var customColumnRange = _findNamedRange.FindSingleWorkbookScoped(Worksheet.Parent, item.Key);

                    if (customColumnRange == null &&
                        _parseWorksheetSelection
                            .Parse(templateData.Detail[0].TabSelection)
                            .OfType<Blueprint>()
                                .Any
                                (
                                    (Blueprint blueprint) =>
                                        blueprint.CustomColumnNames.Any
                                        (
                                            blueprintCustomColumnName =>
                                                blueprintCustomColumnName.Equals(item.Key, StringComparison.OrdinalIgnoreCase)
                                        )
                                )
                        )
                    {
                        continue;
                    }

                    if (customColumnRange == null)
                    {
                        errors.AddValidationError
                        (
                            Resources.NoWorkbookScopedRangeNameP0Found.Format(item.Key)
                        );
                    }
                }
            }

            // Returns here so that only the range-name errors are reported and the per-row checks
            // below never run against unresolved columns.
            if (errors.Count > 0)
            {
                return errors;
            }

            foreach (var detail in templateData.Detail)
            {
                // Rows with a blank Format are skipped entirely, including their email, path, tab
                // and attachment checks.
                if (!string.IsNullOrWhiteSpace(detail.Format))
                {
                    // The "none" format means email-only delivery, which needs recipients and a
                    // body. Any other format produces a file, which needs a name and at least one
                    // destination.
                    if (detail.Format == Resources.DistributionFormatNone)
                    {
                        if (string.IsNullOrWhiteSpace(detail.EmailTo))
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionNoEmail
                            );
                        }

                        if (string.IsNullOrWhiteSpace(detail.EmailBody))
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionNoEmailBody
                            );
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(detail.FileName))
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionFileNameEmpty
                            );
                        }

                        // The comparison is ordinal and case-sensitive; with a workbook named
                        // "Sales.xlsm", a file name of "Sales" is rejected but "sales" is not.
                        if
                        (
                            detail.FileName ==
                                Path.GetFileNameWithoutExtension(((Workbook)Worksheet.Parent).Name)
                        )
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionFileNameCannotBeSameAsCurrentWorkbookName
                            );
                        }

                        if (string.IsNullOrWhiteSpace(detail.EmailTo) &&
                            string.IsNullOrWhiteSpace(detail.Path))
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionNoPathOrEmail
                            );
                        }
                    }

                    //email
                    if (!string.IsNullOrWhiteSpace(detail.EmailTo) &&
                        !IsValidEmailSemicolonSeparatedString(detail.EmailTo))
                    {
                        errors.AddValidationError
                        (
                            Resources.DistributionInvalidEmail,
                            detail.EmailTo
                        );
                    }

                    //path
                    if (!string.IsNullOrWhiteSpace(detail.Path))
                    {
                        // A WebDav or SharePoint destination must be an absolute, well-formed URI,
                        // and a PDF password cannot be combined with it.
                        if (_isWebDavOrSharePointPath.IsWebDavOrSharePointPath(detail.Path))
                        {
                            if (!Uri.IsWellFormedUriString(detail.Path, UriKind.Absolute))
                            {
                                errors.AddValidationError
                                (
                                    Resources.DistributionInvalidPath,
                                    detail.Path
                                );
                            }

                            //passwords are not supported when the path is a WebDav URL
                            if (detail.Format == Resources.DistributionFormatPDF &&
                                !string.IsNullOrWhiteSpace(detail.Password))
                            {
                                errors.AddValidationError
                                (
                                    Resources.DistributionPdfPasswordWebDavUnsupported
                                );
                            }
                        }
                        else
                        {
                            bool rooted = false;
                            // Any exception from IsPathRooted is treated as an unrooted path, so
                            // the row gets the invalid-path error instead of stopping validation.
                            try
                            {
                                rooted = Path.IsPathRooted(detail.Path);
                            }
                            catch (Exception)
                            {
                                rooted = false;
                            }

                            if (rooted)
                            {
                                // A rooted path with an extension is read as a file name unless
                                // that folder exists. For example, "C:\Out\report.pdf" is
                                // reported, while "C:\Out\v1.2" passes only if it is an existing
                                // directory; relative paths such as "Out\Reports" fall to the
                                // invalid-path error.
                                if (!string.IsNullOrWhiteSpace(Path.GetExtension(detail.Path)) &&
                                    !Directory.Exists(detail.Path)
                                   )
                                {
                                    errors.AddValidationError
                                    (
                                        Resources.DistributionFolderPathIsFileName,
                                        detail.Path, Resources.DistributionFileName
                                    );
                                }
                            }
                            else
                            {
                                errors.AddValidationError
                                (
                                    Resources.DistributionInvalidPath,
                                    detail.Path
                                );
                            }
                        }
                    }

                    //worksheet names
                    foreach (var blueprintOrWorksheet in
                        _parseWorksheetSelection.Parse(detail.TabSelection))
                    {
                        // The continue keeps a missing plain worksheet from being reported twice
                        // for the same selection item.
                        if (blueprintOrWorksheet is NonBlueprintWorksheetSelectionItem worksheet)
                        {
                            if (!WorkbookHelper.DoesTabExist(worksheet.WorksheetName))
                            {
                                errors.AddValidationError
                                (
                                    Resources.DistributionInvalidTab,
                                    worksheet.WorksheetName
                                );
                                continue;
                            }
                        }

                        // A blueprint is checked through the worksheet it is built from, not
                        // through its own name.
                        if (blueprintOrWorksheet is IBlueprint blueprint &&
                            !WorkbookHelper.DoesTabExist(blueprint.SourceWorksheetName)
                           )
                        {
                            errors.AddValidationError
                            (
                                Resources.DistributionInvalidTab,
                                blueprint.SourceWorksheetName
                            );
                        }
                    }

                    //attachment
                    if (!string.IsNullOrWhiteSpace(detail.EmailAttachments))
                    {
                        // Segments are not trimmed, so a space after a semicolon stays part of the
                        // attachment path that gets checked.
                        foreach (var path in detail.EmailAttachments.Split(';'))
                        {
                            // WebDav or SharePoint attachments are accepted without an existence
                            // check; only other paths go through the file-existence collaborator.
                            if (!ServiceLocator.Container
                                .Resolve<IIsWebDavOrSharePointPath>()
                                    .IsWebDavOrSharePointPath(path) &&
                                !_doesFileExist.DoesExist(path)
                               )
                            {
                                errors.AddValidationError
                                (
                                    Resources.DistributionAttachmentPathDoesNotExists,
                                    path
                                );
                            }
                        }
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// Each named range must exist on the worksheet. The defaults are saving email as a draft,
        /// no overwrite, workbook refresh on and pivot refresh off.
        /// </summary>
        protected override void WriteTemplateInternal()
        {
            Worksheet.Range["EmailSendingOptions"].Value2 = Resources.DistributionDeliverySaveDraft;
            Worksheet.Range["Overwrite"].Value2 = Resources.TemplateBoolNo;
            Worksheet.Range["ShouldRefreshWorkbook"].Value2 = Resources.TemplateBoolYes;
            Worksheet.Range["ShouldRefreshPivotTables"].Value2 = Resources.TemplateBoolNo;

            WriteUnsafePasswordDisclaimer();
        }

        private void WriteUnsafePasswordDisclaimer()
        {
            // Cells D3:I4 (rows 3–4, columns 4–9) become one merged, wrapped cell that holds the
            // password disclaimer text.
            Range range = Worksheet.Range[Worksheet.Cells[3, 4], Worksheet.Cells[4, 9]];
            range.Merge();
            range.WrapText = true;
            range.Value2 = Resources.DistributionUnsafePasswordDisclaimer;
        }

        /// <summary>
        /// Each non-blank semicolon-separated entry must parse as a MailAddress whose Address
        /// equals the trimmed entry. A display-name form with the address in angle brackets
        /// therefore fails, because the parsed Address drops the name. Blank entries are ignored,
        /// so a string of only semicolons returns true, and any parse exception returns false.
        /// </summary>
        private static bool IsValidEmailSemicolonSeparatedString(string emailList)
        {
            try
            {
                bool success = true;

                foreach (var email in emailList.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(email))
                    {
                        var address = new MailAddress(email.Trim());
                        // The &= keeps parsing the later entries, and the result stays false once
                        // any entry mismatches.
                        success &= address.Address == email.Trim();
                    }
                }

                return success;
            }
            catch
            {
                return false;
            }
        }
    }
}
