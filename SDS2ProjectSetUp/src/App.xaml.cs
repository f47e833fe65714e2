/*
 * Reads the launch arguments, checks that the required ones are present, and builds the shared
 * path objects and the main window. It then runs the update check and licence dialogs in that
 * order, and shows the main window as a modal dialog only if the licence was not cancelled. Any
 * exception along the way ends in a message box and a process exit.
 */
using System;
using System.Windows;
using EllevexApiWrapper;
using UniversalTools.Models.Utils;

namespace SDS2ProjectSetUp
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string modelFolder = "";
            string appDataFolder = "";
            string dataFolder = "";
            string componentVersion = "";
            Ellevex.Common.Models.FilePaths filePaths = null;

                try
                {
                    // Used unless an -environment argument overrides it, so that argument is
                    // optional.
                    var env = EllevexApiEnvironment.Prod;

                    foreach (var arg in e.Args)
                    {
                        // Each argument is a key and value joined by '?' or '!', e.g.
                        // "-modelFolder?C:\Model" gives ["-modelFolder", "C:\Model"]. Only the
                        // first piece after the key is used, so a value containing those
                        // characters is cut short. A key with no value leaves one element, so
                        // pair[1] throws and control goes to the catch block. Unknown keys are
                        // ignored.
                        var pair = arg.Split(new[] { '?', '!' }, StringSplitOptions.RemoveEmptyEntries);
                        switch (pair[0])
                        {
                            case "-modelFolder":
                                modelFolder = pair[1];
                                break;
                            case "-appDataFolder":
                                appDataFolder = pair[1];
                                break;
                            case "-environment":
                                // The match is case-insensitive, and an unrecognised name throws,
                                // which is handled by the catch below.
                                env = (EllevexApiEnvironment)Enum.Parse(typeof(EllevexApiEnvironment), pair[1], true);
                                break;
                            case "-dataFolder":
                                dataFolder = pair[1];
                                break;
                            case "-componentVersion":
                                componentVersion = pair[1];
                                break;
                        }
                    }

                // Four arguments are required, and the first one missing throws before any window
                // or path object is built.
                if (string.IsNullOrWhiteSpace(modelFolder))
                    throw new ArgumentException("Missing argument: model folder");
                if(string.IsNullOrWhiteSpace(appDataFolder))
                    throw new ArgumentException("Missing argument: app data folder");
                if(string.IsNullOrWhiteSpace(dataFolder))
                    throw new ArgumentException("Missing argument: data folder");
                if(string.IsNullOrWhiteSpace(componentVersion))
                    throw new ArgumentException("Missing argument: Component Version");

                // Once filePaths is set, a later failure is logged through ErrorLogger rather than
                // only shown on screen.
                filePaths = Ellevex.Common.Models.FilePaths.GetInstance(appDataFolder);
                var filePathHelper = XmlFilePathHelper.GetInstance(modelFolder, filePaths);
                var win = new MainWindow(modelFolder, dataFolder, filePathHelper, filePaths); 
                    this.MainWindow = win;

                    //Check for Updates
                    var updateChecker = new UniversalTools.Windows.UpdateChecker(modelFolder, filePaths.AppDataFilePath, filePathHelper.XmlFilePath, env, "SDS2", componentVersion);
                    // ShowDialog blocks, so the update check finishes before the licence step
                    // starts.
                    updateChecker.ShowDialog();

                    //Show EULA
                    var eula = new UniversalTools.Windows.EULA(filePathHelper.XmlFilePath, appDataFolder);
                    // If the licence window did not initialise it is never shown, but its
                    // Cancelled flag is still read below.
                    if (eula.IsInitialized)
                    {
                        eula.ShowDialog();
                    }
                
                    if(!eula.Cancelled)
                    {
                        // InitWindow fills the tabs, so it must run before the window is shown.
                        win.InitWindow();
                        this.MainWindow.ShowDialog();
                    }
                    else
                        this.MainWindow.Close();
                

                }
                catch (Exception ex)
                {
                    // A null filePaths means the failure came before logging was possible. The
                    // innermost exception's message is shown instead, since outer wrappers usually
                    // carry less detail.
                    if (filePaths == null)
                    {
                        while (ex.InnerException != null)
                            ex = ex.InnerException;
                        MessageBox.Show($"An exception has occored, please contact SolriVan Systems with the following message: {ex.Message}", "SolriVan Systems Inc.");
                    }
                    else
                    {
                        MessageBox.Show("An exception has occored, please contact SolriVan Systems", "SolriVan Systems Inc.");
                        ErrorLogger.GetInstance(modelFolder, filePaths).LogError(ex, "Project Setup");
                    }
                    // The exit code is 0 on this failure path as well.
                    Environment.Exit(0);
                }

        }
    }

}
