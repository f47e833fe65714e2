/*
 * Reads the xml, appData and folder values from the start-up arguments and shows the grid matching
 * window modally with them.
 */
using System;
using System.Windows;

namespace UniversalGridMatching
{
    /// <summary>
    /// Started by the host with -xml?X -appData?A -folder?F.
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string xml = "", appData = "", folder = "";
            foreach (var arg in e.Args)
            {
                // Splits at ? or ! and drops empty parts, so -folder?D:\Jobs gives [-folder,
                // D:\Jobs]; unlisted names fall through unused, and missing ones stay empty.
                var pair = arg.Split(new[] { '?', '!' }, StringSplitOptions.RemoveEmptyEntries);
                switch (pair[0])
                {
                    case "-xml":
                        xml = pair[1];
                        break;
                    case "-appData":
                        appData = pair[1];
                        break;
                    case "-folder":
                        folder = pair[1];
                        break;
                }
            }
            new GridMatchingWindow(xml, appData, folder).ShowDialog();
        }
    }
}
