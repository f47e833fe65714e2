/*
 * Hosts the connection page in a topmost navigation window, using the shapes in the export
 * folder's data.json as its content. The window and the page share one TextInteraction, so the
 * connection edits the page sends to it are the ones exported when the window closes or the page
 * raises Close. The shapes are given to the page only once it raises Loaded, and it is then made
 * non-interactable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using UniversalTools.Models.IndivdualConnection;
using System.IO;
using Newtonsoft.Json;
using IndividualConnection.Models;
using UniversalTools.Views.IndividualConnection;
using Ellevex.Common.IO;

namespace IndividualConnection
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        private TextInteraction _goBetween;
        private IncommingData _data;
        private UniversalTools.Views.IndividualConnection.IndividualConnection _page;

        public MainWindow(string xmlFilePath, string exportLocation, string baseFilePath)
        {
            this.InitializeComponent();
            this.Topmost = true;
            this._goBetween = new TextInteraction(exportLocation);
            var design = DesignCriteria.GetDesignCriteria(xmlFilePath);
            _page = new UniversalTools.Views.IndividualConnection.IndividualConnection(design.Item2, xmlFilePath, this._goBetween, baseFilePath);
            // The JSON is read here in the constructor, so a missing or malformed data.json throws
            // before the window navigates to the page.
            this._data = JsonConvert.DeserializeObject<IncommingData>(File.ReadAllText(exportLocation + "\\data.json"));
            this.Navigate(_page);
            this.Closing += this.MainWindow_Closing;
            this._page.Loaded += this.Page_Loaded;
            this._page.Close += Page_Close;
        }

        private void Page_Close()
        {
            // Calls the closing handler directly so the recorded actions are written before
            // Environment.Exit ends the process with code 0.
            MainWindow_Closing(null, null);
            Environment.Exit(0);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs each time the page raises Loaded and hands it the same deserialized shapes
            // again.
            this._page.Primary = _data.Primary;
            this._page.Secondaries = _data.Secondaries;
            this._page.IsInteractable = false;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Each call rewrites data.out with every action recorded so far.
            this._goBetween.ExportFile();
        }
    }
}
