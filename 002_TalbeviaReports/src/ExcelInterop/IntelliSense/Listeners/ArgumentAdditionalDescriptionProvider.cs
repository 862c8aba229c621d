/*
 * Adds suggestion lines to the argument tooltip that ExcelDna IntelliSense shows while a function
 * argument is edited. The constructor subscribes to OnCollectingAdditionalArgumentDescription and
 * OnDispose unsubscribes, so the handler runs only while the instance is alive. For each event it
 * asks the argument provider for its best matches. A null result adds one italic "preparing" line,
 * and an empty result adds nothing. Otherwise it adds a best-match line and, when there are more
 * values, a second line listing up to nine of them, with a count of any values left over appended
 * to it.
 */
using ExcelDna.IntelliSense;
using System.Drawing;
using System.Linq;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class ArgumentAdditionalDescriptionProvider : ManagedDisposableBase, IArgumentAdditionalDescriptionProvider
    {
        /// <summary>
        /// At most ten values appear in all. With 25 matches, the best match and nine others are
        /// shown, followed by a count of 15 more.
        /// </summary>
        private const int ValuesToDisplayBesidesBestMatch = 9;
        private readonly IArgumentIntelliSenseProvider _argumentIntelliSenseProvider;
        private readonly IIntelliSenseEvents _intelliSenseEvents;

        public ArgumentAdditionalDescriptionProvider(
            IIntelliSenseEvents intelliSenseEvents,
            IArgumentIntelliSenseProvider argumentIntelliSenseProvider)
        {
            _argumentIntelliSenseProvider = argumentIntelliSenseProvider;
            _intelliSenseEvents = intelliSenseEvents;

            _intelliSenseEvents.OnCollectingAdditionalArgumentDescription += OnGetArgumentDescription;
        }

        private void OnGetArgumentDescription(object sender, CollectingArgumentDescriptionEventArgs e)
        {
            // The Provider needs to be first initialized with an inquiry open (so that the available columns are known),
            // then the user needs to change a value in the inquiry (so that the column names can be parsed),
            // and only after that will they be able to return something...
            var matches = _argumentIntelliSenseProvider.FindBestMatches()?.ToArray();
            // The result is materialized once with ToArray because the steps below read Length,
            // First and Skip on it several times. A null result means the provider is not ready
            // yet, which is different from ready with no matches.
            if (matches == null)
            {
                AppendPreparingBestMatch(e, matches);
                return;
            }
            if (matches.Length == 0) return;

            // The order matters: AppendEllipsisTextIfNeeded writes onto Last(), which must be the
            // other-values line that the previous call has just added.
            AppendBestMatch(e, matches);
            AppendOtherPossibleValuesIfNeeded(e, matches);
            AppendEllipsisTextIfNeeded(e, matches);
        }

        private void AppendPreparingBestMatch(CollectingArgumentDescriptionEventArgs e, IPotentialArgumentValue[] matches)
        {
            // Each new TextLine is added first, and the following runs go onto it through Last().
            e.AdditionalDescriptionLines.Add(new TextLine());
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic,
                Text = Properties.Resources.PreparingBestMatchAndPossibleParameterValues,
            });
        }

        private static void AppendBestMatch(CollectingArgumentDescriptionEventArgs e, IPotentialArgumentValue[] matches)
        {
            e.AdditionalDescriptionLines.Add(new TextLine());
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic | FontStyle.Underline,
                Text = Properties.Resources.BestMatch
            });
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic,
                Text = ": "
            });
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Bold | FontStyle.Italic,
                Text = matches.First().Value,
            });
            // The description is shown in brackets only when it is not null, giving for example
            // "1000 (Cash)".
            if (matches.First().AdditionalDescription != null)
            {
                e.AdditionalDescriptionLines.Last().Add(new TextRun
                {
                    Style = FontStyle.Italic,
                    Text = " (" + matches.First().AdditionalDescription + ")"
                });
            }
        }


        private static void AppendOtherPossibleValuesIfNeeded(CollectingArgumentDescriptionEventArgs e, IPotentialArgumentValue[] matches)
        {
            // With a single match there is nothing besides the best match, so no second line is
            // added.
            if (matches.Length <= 1) return;

            e.AdditionalDescriptionLines.Add(new TextLine());
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic | FontStyle.Underline,
                Text = Properties.Resources.OtherPossibleValues,
            });
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic,
                Text = ": ",
            });
            // Skip(1) drops the best match and Take caps the list at nine. Each value gets "
            // (description)" appended when it has one, and the values are joined with ", ", for
            // example "2000 (Payables), 3000".
            e.AdditionalDescriptionLines.Last().Add(new TextRun
            {
                Style = FontStyle.Italic,
                Text = matches.Skip(1).Take(ValuesToDisplayBesidesBestMatch).Select(v => v.Value.AppendIf(v.AdditionalDescription != null, " (" + v.AdditionalDescription + ")")).JoinBy(", "),
            });
        }


        private static void AppendEllipsisTextIfNeeded(CollectingArgumentDescriptionEventArgs e, IPotentialArgumentValue[] matches)
        {
            // With 12 matches, 12 - 9 - 1 = 2 values are hidden; with 10 or fewer the result is
            // zero or less and nothing is added. A positive count implies more than one match, so
            // Last() is the other-values line.
            int itemsNotBeingDisplayedCount = matches.Length - ValuesToDisplayBesidesBestMatch - 1;
            if (itemsNotBeingDisplayedCount <= 0) return;
            // The text's {0} stands before the comma; the count is its {1}.
            string text = Properties.Resources.CommaEllipsisP0More.Format(string.Empty, itemsNotBeingDisplayedCount);
            e.AdditionalDescriptionLines.Last().Add(new TextRun { Style = FontStyle.Italic, Text = text });
        }

        protected override void OnDispose()
        {
            // Removing the handler stops a disposed instance from adding lines and releases the
            // event source's reference to it.
            _intelliSenseEvents.OnCollectingAdditionalArgumentDescription -= OnGetArgumentDescription;
        }
    }
}
