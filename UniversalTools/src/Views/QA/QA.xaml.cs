/*
 * Runs a round-trip QA check and shows the result as a list of connections grouped by building.
 * The analyze button scans the model for connections and merges them into the project. It then
 * saves the project, uploads the XML file for comparison and sorts each connection's differences.
 * Assigning the comparison result to RoundTripResult turns it into the bindable Items list, giving
 * every connection a sequential ID. Notes edited in the grid are found by that ID and written back
 * to the project file, and the expander handlers toggle the row details so the row height updates.
 */
using RoundTripApiWrapper;
using RoundTripApiWrapper.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UniversalTools.Models;

namespace UniversalTools.Views.QA
{
    /// <summary>
    /// Interaction logic for QA.xaml
    /// </summary>
    public partial class QA : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Sends the XML file for comparison; built once per control with fixed credentials and
        /// address constants.
        /// </summary>
        private RoundTripApiManager _manager;
        /// <summary>
        /// Owns the loaded project and writes it back to the file; both the analyze run and note
        /// edits go through it.
        /// </summary>
        private SolriVanProjectHandler _projHandler;
        private string _xmlFilePath;
        private ModelConnectionScanner _scanner;

        /// <summary>
        /// Display model bound by the view; rebuilt completely each time RoundTripResult changes.
        /// </summary>
        private Models.QA.RoundTripResult _items;

        public Models.QA.RoundTripResult Items
        {
            get { return _items; }
            set
            {
                // Reference comparison, so assigning the same instance raises no notification.
                if (_items == value)
                    return;
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        public QA(string schedualVersion, string xmlFilePath, ModelConnectionScanner scanner, string baseFilePath)
        {
            _manager = new RoundTripApiManager(UriContainer.RoundTrippingPass, UriContainer.PROD_RoundTrippingURI);
            _projHandler = new SolriVanProjectHandler(xmlFilePath, baseFilePath);
            _xmlFilePath = xmlFilePath;
            _scanner = scanner;
            InitializeComponent();
        }

        private bool _isWokring;

        public bool IsWorking
        {
            get { return _isWokring; }
            set
            {
                if (_isWokring == value)
                    return;
                _isWokring = value;
                RaisePropertyChanged("IsWorking");
            }
        }

        private RoundTripApiWrapper.Models.RoundTripResult _roundTripResult;

        public RoundTripApiWrapper.Models.RoundTripResult RoundTripResult
        {
            get { return _roundTripResult; }
            set
            {
                if (_roundTripResult == value)
                    return;
                _roundTripResult = value;

                Models.QA.RoundTripResult items = new Models.QA.RoundTripResult();

                // The counter is shared by all buildings, so IDs are unique across the whole
                // result, not just per building. For example, with 3 connections in the first
                // building and 2 in the second, the IDs are 1 to 3 and then 4 to 5.
                int num = 1;

                // The connection list is replaced with a sorted copy. Descending order on a bool
                // puts true first, so connections with errors come before those with only
                // warnings, then those with only differences.
                foreach (var building in _roundTripResult.Buildings)
                {
                    // sort the cononections by errors first, then warnings and lastly the ones with
                    // changes
                    building.Connections = building.Connections
                        .OrderByDescending((c) => c.HasErrors)
                        .ThenByDescending((c) => c.HasWarnings)
                        .ThenByDescending((c) => c.Differences.Count > 0)
                        .ToList();
                    items.Buildings.Add(new Models.QA.RoundTripBuilding()
                    {
                        Name = building.Name,
                        Items = building.Connections
                            .Select((x) =>
                            {
                                // ToList runs this projection right away, so IDs follow the sorted
                                // connection order.
                                Models.QA.RoundTripItem item = new Models.QA.RoundTripItem();
                                item.ID = num++;
                                item.ConnectionID = x.ConnectionID;
                                item.DetailerNotes = x.DetailerNotes;
                                item.Differences = x.Differences;
                                item.HasBeenApplied = x.IsApplied;
                                // Stored inverted, so true means the connection was not
                                // duplicated.
                                item.HasNotBeenDuplicated = !x.HasBeenDuplicated;
                                item.HasStandardAlignment = x.HasStandardAlignment;
                                item.ModelLocationFloor = x.ModelLocationFloor;
                                item.XmlLocationFloor = x.XmlLocationFloor;
                                item.HasErrors = x.HasErrors;
                                item.HasWarnings = x.HasWarnings;
                                return item;
                            }).ToList()
                    });
                }
                // Items is replaced before the RoundTripResult notification, so bindings to either
                // see the new data.
                Items = items;
                RaisePropertyChanged("RoundTripResult");

                if (value != null)
                {
                    // Results with no buildings hide the changes panel.
                    ShowChanges = value.Buildings.Count > 0;
                }
            }
        }

        private bool _showChanges;

        public bool ShowChanges
        {
            get { return _showChanges; }
            set
            {
                if (_showChanges == value)
                    return;
                _showChanges = value;
                RaisePropertyChanged("ShowChanges");
            }
        }

        private string _progressTxt;

        public string ProgressTxt
        {
            get { return _progressTxt; }
            set
            {
                if (_progressTxt == value)
                    return;
                _progressTxt = value;
                RaisePropertyChanged("ProgressTxt");
            }
        }

        private async void AnalyzeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hides old results and marks the control busy for the whole run; both are reset at
            // the end.
            ShowChanges = false;
            IsWorking = true;

            try
            {
                // Dynamic typing: members such as MetaData.ProjectNumber are only resolved at run
                // time.
                dynamic proj = _projHandler.SolriVanProject;

                // Dispatcher.Invoke runs the progress update on the UI thread and blocks until it
                // is done.
                Application.Current.Dispatcher.Invoke(() => ProgressTxt = "Scanning the model for changes");

                // the scanner does not have a way from the api to gain access to the solrivan project
                // save the updated project
                proj = await _scanner.UpdateSolriVanProject(await _scanner.ScanForConnections(), proj);

                // The merged project must be on disk before the XML file is opened below, because
                // the comparison reads that file.
                _projHandler.UpdateFile(proj);

                RoundTripApiWrapper.Models.RoundTripResult results = null;

                // update the file stream after the model has been updated above
                using (var fs = File.OpenRead(_xmlFilePath))
                {
                    Application.Current.Dispatcher.Invoke(() => ProgressTxt = "Uploading the XML to SolriVan");

                    // Task.Run keeps the blocking compare call off the UI thread. The stream is
                    // only disposed after the await finishes, so the call must stay inside the
                    // using block.
                    results = await Task.Run(() => _manager.CompareFiles(fs, proj.MetaData.ProjectNumber));
                }
                if (results.Success)
                {
                    // Differences are sorted highest SeverityWeight first before conversion. The
                    // display items take these same lists, so the grid shows that order.
                    foreach (var building in results.Buildings)
                        foreach(var connection in building.Connections)
                            connection.Differences = connection.Differences.OrderByDescending(x =>
                                x.SeverityWeight
                            ).ToList();
                    // Assigning through the property builds Items and updates ShowChanges.
                    RoundTripResult = results;
                }
                else
                {
                    // An unsuccessful result gets the same message as an exception, and the
                    // previous results stay hidden.
                    MessageBox.Show("An error has occured with round tripping.", "SolriVan Message");
                }
            }
            catch (Exception)
            {
                // A failed scan, write or compare call is reported like a failed result.
                MessageBox.Show("An error has occured with round tripping.", "SolriVan Message");
            }

            // Reached after success, failure or a caught exception, so the busy state and progress
            // text are always cleared.
            Application.Current.Dispatcher.Invoke(() => ProgressTxt = "");
            IsWorking = false;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string prop)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null) { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop)); }
        }

        private void legendBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new, non-modal legend window on every click.
            Legend lg = new Legend();
            lg.Show();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // The text box Tag carries the display item ID assigned in the RoundTripResult setter;
            // it is unboxed directly as an int.
            int id = (int)tb.Tag;

            // find the connection id
            int buildingIndex = -1;
            // Stays -1 until a match is found, which is also how the outer loop knows to stop.
            string conID = "";
            for(int b = 0; b < Items.Buildings.Count; b++)
            {
                for (int i = 0; i < Items.Buildings[b].Items.Count; i++)
                {
                    var item = Items.Buildings[b].Items[i];
                    if (item.ID == id)
                    {
                        buildingIndex = b;
                        conID = item.ConnectionID;
                        // This only leaves the inner loop; the check below ends the outer one.
                        break;
                    }
                }
                if (buildingIndex > -1)
                    break;
            }

            // Uses the display building index as the index into the project's buildings, so both
            // lists are expected to be in the same order. The connection inside that building is
            // then matched by ID.
            foreach (var cn in _projHandler.SolriVanProject.Buildings[buildingIndex].Connections)
            {
                if (cn.MetaData.ConnectionID == conID)
                {
                    cn.MetaData.DetailerNotes = tb.Text;
                    break;
                }
            }

            // Saves the file on every focus loss, even if the text did not change, passing null
            // rather than a project.
            _projHandler.UpdateFile(null);
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // expanding is a C# only change, so find instance of the datagrid row
            // need this as the notes sections are at the bottom of the list
            // and the navigate to function does not go to the bottom if
            // the details are not expanded
            // once expanded or collasped, the row does not update it height
            // force the update
            DependencyObject dep = sender as DependencyObject;
            // Climbs the visual tree from the expander until it reaches the row that contains it,
            // or an element that is not a Visual.
            while (dep is Visual)
            {
                if (dep is DataGridRow)
                {
                    DataGridRow dgr = (DataGridRow)dep;
                    // Toggles instead of setting a fixed value, so this handler and the collapse
                    // handler use the same code. Each event flips the row details once, forcing
                    // the row to measure its height again.
                    dgr.DetailsVisibility = dgr.DetailsVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    break;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }      
        }
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Same parent walk and toggle as the expand handler, so collapsing flips the details
            // back.
            DependencyObject dep = sender as DependencyObject;
            while (dep is Visual)
            {
                if (dep is DataGridRow)
                {
                    DataGridRow dgr = (DataGridRow)dep;
                    dgr.DetailsVisibility = dgr.DetailsVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    break;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
        }
    }
}
