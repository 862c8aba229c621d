/*
 * Replaces the argument text being typed with the top-ranked suggestion, wrapped in quotes, when
 * the insert-best-match event fires. It does this by sending keystrokes: backspaces to erase the
 * current text, then the quoted value passed through the send-keys formatter. It subscribes to the
 * event source in its constructor and unsubscribes in OnDispose. The event is marked handled only
 * when keys were actually sent, so in every other case the key press stays unclaimed.
 */
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    using System;
    using System.Linq;
    using System.Text;
    using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
    using Talbevia.Reports.Util;
    using Talbevia.Reports.Util.ResourceManagement;
    using Talbevia.Reports.WinApi;
    using Talbevia.Reports.Core.Util;

    public class BestMatchReplacer : ManagedDisposableBase, IBestMatchReplacer
    {
        private readonly IArgumentContext _argumentContext;
        private readonly IArgumentIntelliSenseProvider _argumentIntelliSenseProvider;
        private readonly IInsertBestMatchKeyCombinationPressedEventSource _insertBestMatchKeyCombinationPressedEventSource;
        private readonly ISendKeysTextFormatter _sendKeysTextFormatter;
        private readonly IKeySender _keySender;

        public BestMatchReplacer(
            IArgumentContext argumentContext,
            IArgumentIntelliSenseProvider argumentIntelliSenseProvider,
            IInsertBestMatchKeyCombinationPressedEventSource insertBestMatchKeyCombinationPressedEventSource,
            ISendKeysTextFormatter sendKeysTextFormatter,
            IKeySender keySender)
        {
            _insertBestMatchKeyCombinationPressedEventSource = insertBestMatchKeyCombinationPressedEventSource;
            // The subscription lives as long as this object; disposing it removes the handler.
            _insertBestMatchKeyCombinationPressedEventSource.OnInsertBestMatchKeyCombinationPressed += ReplaceCurrentArgumentValueWithBestSuggestedMatchIfNeeded;

            _sendKeysTextFormatter = sendKeysTextFormatter;
            _keySender = keySender;
            _argumentContext = argumentContext;
            _argumentIntelliSenseProvider = argumentIntelliSenseProvider;
        }

        public void ReplaceCurrentArgumentValueWithBestSuggestedMatchIfNeeded(object sender, IHandledEventArgs e)
        {
            var sortedPotentialArgumentValues = _argumentIntelliSenseProvider.FindBestMatches();

            // A null sequence (a source still loading) or an empty ranking both end here without
            // sending keys.
            var bestMatch = sortedPotentialArgumentValues?.FirstOrDefault();
            if(bestMatch is null)
            {
                return;
            }

            var currentRawArgumentValue = _argumentContext.CurrentRawArgumentValue;
            var trimmedRawArgumentValue = currentRawArgumentValue?.Trim();

            // Replacement is skipped only when the text is already exactly the best match in
            // quotes. For example, raw ` "Main" ` trims to `"Main"`; with sanitized value Main and
            // best match Main, nothing is sent. Equals is ordinal and case-sensitive, so `"main"`
            // is still replaced by `"Main"`.
            var shouldReplaceStringWithQuotes = trimmedRawArgumentValue != null
                                                && (!bestMatch.Value.Equals(_argumentContext.CurrentArgumentValue)
                                                || !trimmedRawArgumentValue.StartsWith("\"") || !trimmedRawArgumentValue.EndsWith("\""));

            if(!shouldReplaceStringWithQuotes)
            {
                return;
            }

            var command = new StringBuilder();

            // The count given to Times is the length after removing only leading whitespace, so
            // trailing spaces are counted. Raw `  "ab ` yields 4.
            currentRawArgumentValue.TrimStart().Length.Times(() => command.Append("{BACKSPACE}"));

            // The backspace tokens are appended unformatted so they stay key commands. The quotes
            // and the value go through the formatter.
            command.Append(_sendKeysTextFormatter.Format("\""));
            command.Append(_sendKeysTextFormatter.Format(bestMatch.Value));
            command.Append(_sendKeysTextFormatter.Format("\""));

            _keySender.Send(command.ToString());

            // This flag is what the event source reports back to the keyboard hook.
            e.OnHandled();
        }

        protected override void OnDispose()
        {
            _insertBestMatchKeyCombinationPressedEventSource.OnInsertBestMatchKeyCombinationPressed -= ReplaceCurrentArgumentValueWithBestSuggestedMatchIfNeeded;
        }
    }
}
