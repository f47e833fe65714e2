/*
 * Asks the user to agree, rescans the model's connections into the SolriVan project, then uploads
 * the XML file to SolriVan. The constructor builds an API manager and a project handler for the
 * XML path. Submit_Click runs scan, project update and upload in that order, and reports each
 * stage through IsWorking and Text, which raise PropertyChanged for bindings. The upload runs on a
 * worker thread and retries only when an exception is thrown, up to 200 attempts.
 */
using RoundTripApiWrapper;
using UniversalTools.Models;
using NaturalSort.Extension;
using System;
using System.IO;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UniversalTools.UserControlls;

namespace UniversalTools.Views.SendToSolriVan {
    /// <summary>
    /// Interaction logic for SendToSolriVan.xaml
    /// </summary>
    public partial class SendToSolriVan : UserControl, INotifyPropertyChanged
    {
        RoundTripApiManager _manager;
        SolriVanProjectHandler _projHandler;
        string _xmlFilePath;
        private readonly SynchronizationContext _synchronizationContext;
        private ModelConnectionScanner _scanner;
        private bool _isWorking;
        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                if (_isWorking == value) return;
                _isWorking = value;
                RaisePropertyChanged(nameof(IsWorking));
            }
        }

        private string _text;
        /// <summary>
        /// Status message set at each stage of Submit_Click and reset to empty when the work ends.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text == value) return;
                _text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// The project handler and the upload loop are both given xmlFilePath.
        /// </summary>
        public SendToSolriVan(string schedualVersion, string xmlFilePath, ModelConnectionScanner scanner, string baseFilePath)
        {
            _manager = new RoundTripApiManager(UriContainer.RoundTrippingPass, UriContainer.PROD_RoundTrippingURI);
            _projHandler = new SolriVanProjectHandler( xmlFilePath, baseFilePath);
            _scanner = scanner;
            _xmlFilePath = xmlFilePath;
            IsWorking = false;
            Text = "";
            InitializeComponent();
            _synchronizationContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Work goes ahead only if the dialog returns true and its input, trimmed and lower-cased,
        /// is exactly "yes". For example, " YES " passes, while "y" ends the handler with no
        /// message.
        /// </summary>
        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new InputPopUp("SolriVan Message", "By typing yes you agree to not change the SolriVan connections.");
            dlg.Owner = Window.GetWindow(this);
            var result = dlg.ShowDialog();
            if (result == true)
            {
                if (dlg.Input.Trim().ToLower() == "yes")
                {
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        IsWorking = true;
                        Text = "Scanning the model for changes";
                    });
                    // Declared outside the try because the upload loop also reads
                    // proj.MetaData.ProjectNumber, which, being dynamic, is resolved at run time.
                    dynamic proj;
                    try
                    {
                        proj = _projHandler.SolriVanProject;
                        // The connection scan finishes before its result is merged into the
                        // current project, and the merged project goes to UpdateFile before the
                        // upload opens the XML file.
                        proj = await this._scanner.UpdateSolriVanProject(await this._scanner.ScanForConnections(), proj);
                        _projHandler.UpdateFile(proj);
                    }
                    catch (Exception)
                    {
                        // Any exception while scanning or updating restores the idle state and
                        // returns, so nothing is uploaded.
                        MessageBox.Show("An Error has occured with submitting the XML to SolriVan.", "SolriVan Message");
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            IsWorking = false;
                            Text = "";
                        });
                        return;
                    }
                    // Counts attempts that threw; the local function below captures it.
                    int tryCount = 0;
                    // Submit file in background
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        Text = "Uploading file to SolriVan";
                    });
                    // Runs on a thread-pool thread, so UI property changes inside it go through
                    // the dispatcher.
                    await Task.Run(ProgressPopUp);
                    void ProgressPopUp()
                    {
                        string error;
                        // Stops after one attempt that completes or after 200 that throw, with no
                        // delay between attempts.
                        while (tryCount < 200)
                        {
                            try
                            {
                                using (var fs = File.OpenRead(this._xmlFilePath))
                                {
                                    // A false result still counts as a completed attempt: the
                                    // error goes to the event log and the loop exits without
                                    // retrying.
                                    if (!this._manager.SubmitToSolriVan(fs, proj.MetaData.ProjectNumber, out error))
                                    {
                                        System.Diagnostics.EventLog.WriteEntry("SolriVan Tekla Component", error);
                                        MessageBox.Show("An Error has occured with submitting the XML to SolriVan.", "SolriVan Message");
                                    }
                                    else
                                    {
                                        MessageBox.Show("The XML was successfully sent to SolriVan", "SolriVan Message");
                                    }
                                }
                                Application.Current.Dispatcher.Invoke((Action)delegate
                                {
                                    IsWorking = false;
                                    Text = "";
                                });
                            }
                            catch
                            {
                                // Only exceptions, such as the file failing to open, lead to
                                // another attempt. On the 200th, the user is told and the state is
                                // reset, and the while condition then ends the loop.
                                tryCount += 1;
                                if (tryCount == 200)
                                {
                                    MessageBox.Show("Could not upload the XML file to SolriVan.", "SolriVan Message");
                                    Application.Current.Dispatcher.Invoke((Action)delegate
                                    {
                                        IsWorking = false;
                                        Text = "";
                                    });
                                }
                                continue;
                            }
                            // Passed
                            break;
                        }
                    }
                }
            }
            else
            {
                // Reached only when the dialog is not confirmed.
                MessageBox.Show("You must agree to not change the SolriVan Connections", "SolriVan Message");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
