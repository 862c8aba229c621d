/*
 * Registers the add-in using the folder that holds the running executable, and reports any
 * exception in an error message box rather than letting it escape Main.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Talbevia.Reports.ActiveSetup.Properties;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.ActiveSetup
{
    static class Program
    {
        public static void Main(string[] args)
        {
            try
            {
                // The add-in file paths are built from this directory.
                var installationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Registration.RegisterAddIn(installationPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Messages.UnexpectedErrorP0, ex), Messages.MessageTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
    }
}
