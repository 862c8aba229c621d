using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;

namespace Talbevia.Reports.WinApi
{
    /// <summary>
    /// These characters have special meaning to SendKeys. Wrapping them in braces sends them
    /// literally, e.g. '+' becomes "{+}".
    /// </summary>
    public class SendKeysCharFormatter : ISendKeysCharFormatter
    {
        private static readonly ISet<char> _escapedCharacters = new HashSet<char>() {
            '+',
            '%',
            '~',
            '^',
            '(',
            ')',
            '[',
            ']',
            '{',
            '}'
        };

        public string Format(char character)
        {
            if (_escapedCharacters.Contains(character))
                return string.Format("{{{0}}}", character);

            return string.Format("{0}", character);
        }
    }

    public class SendKeysTextFormatter : ISendKeysTextFormatter
    {
        private readonly ISendKeysCharFormatter _sendKeysCharFormatter;

        public SendKeysTextFormatter(ISendKeysCharFormatter sendKeysCharFormatter)
        {
            _sendKeysCharFormatter = sendKeysCharFormatter;
        }

        /// <summary>
        /// Escapes character by character, e.g. "a+b" becomes "a{+}b". A null text throws.
        /// </summary>
        public string Format(string text)
        {
            var sb = new StringBuilder();
            foreach (var ch in text)
            {
                sb.Append(_sendKeysCharFormatter.Format(ch));
            }

            return sb.ToString();
        }
    }

    public class KeySender : IKeySender
    {
        public void Send(string command)
        {
            // Blocks until the sent keys have been processed.
            SendKeys.SendWait(command);
        }
    }
}
