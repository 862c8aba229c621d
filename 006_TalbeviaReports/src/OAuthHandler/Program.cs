/*
 * Runs as a helper started with exactly one argument, which it forwards over the session's named
 * pipe to a process waiting in NamedPipe.ReceiveAsync. It then reads a window handle stored under
 * the Authorization subkey, using the same session identifier as the value name, and brings that
 * window to the front. A wrong argument count, pipe timeouts and other failures are shown in
 * message boxes on the default desktop instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.NamedPipe;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.OAuthHandler.Properties;

namespace Talbevia.Reports.OAuthHandler
{
    static class Program
    {
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void Main(string[] args)
        {
            if (args == null || args.Length != 1)
            {
                MessageBox.Show(
                    Messages.InvalidArguments,
                    Messages.MessageTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
                // Nothing is sent when the argument count is not exactly one.
                return;
            }

            try
            {
                // Sends Ctrl+F4 to whichever window is active; any failure is swallowed so
                // forwarding still goes ahead.
                SendKeys.SendWait("^{F4}");
            }
            catch { }

            try
            {
                var uniqueIdByUserSession = new GetUniqueIdByUserSession();
                new NamedPipe(uniqueIdByUserSession).Send(args[0]);

                // The value name is the same string as the pipe name; a missing key or value gives
                // null, so the focus step is skipped.
                int? mainWindowFormHandle = new RegistryKeyStorage("Authorization").FindInt(uniqueIdByUserSession.GetUniqueIdPerUserSession());

                if (mainWindowFormHandle.HasValue)
                {
                    // The stored int is treated as a window handle, and the call's result is not
                    // checked.
                    SetForegroundWindow(new IntPtr(mainWindowFormHandle.Value));
                }
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is TimeoutException)
            {
                // TimeoutException arises when Send finds no waiting receiver within its 1000 ms
                // connect limit.
                MessageBox.Show(
                    Messages.AuthorisationProbablyAlreadyCompleted,
                    Messages.MessageTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception exception)
            {
                // The full exception text, including its stack trace, is formatted into the
                // message.
                MessageBox.Show(
                    string.Format(Messages.UnexpectedErrorP0, exception),
                    Messages.MessageTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
    }
}
