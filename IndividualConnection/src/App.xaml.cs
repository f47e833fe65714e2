/*
 * Parses the start-up arguments into the xml, export and base-folder strings, then shows the main
 * window modally with them; any name not given stays an empty string.
 */
using System;
using System.Windows;

namespace IndividualConnection
{
    /// <summary>
    /// Started by the host with -xml?X -export?E -base?A.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string xml = "", export = "", baseFolder = "";
            foreach (var arg in e.Args)
            {
                // Splits each argument at ? or ! and drops empty parts, so -xml?C:\p\a.xml gives
                // [-xml, C:\p\a.xml]; names other than the three cases are ignored.
                var pair = arg.Split(new[] { '?', '!' }, StringSplitOptions.RemoveEmptyEntries);
                switch (pair[0])
                {
                    case "-xml":
                        xml = pair[1];
                        break;
                    case "-export":
                        export = pair[1];
                        break;
                    case "-base":
                        baseFolder = pair[1];
                        break;
                }
            }
            var mainWindow = new MainWindow(xml, export, baseFolder);
            mainWindow.ShowDialog();
        }
    }
}
