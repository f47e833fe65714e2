/*
 * Builds the project setup window's tabs from the paths given at startup. InitWindow must be
 * called after construction and before the window is shown. It reads the schedule number, parses
 * the schedule into a project object, and fills the unsupported-connections and matching tabs. The
 * configuration tab is created and enabled only once matching is complete. That happens at once if
 * the project metadata says it was already matched, or otherwise when the matching view raises
 * MatchingComplete.
 */
using System.Windows;
using System.Windows.Controls;
using UniversalTools.Models;
using UniversalTools.Models.Utils;
using UniversalTools.Views;
using UniversalTools.Views.Configuration;
using UniversalTools.Views.Matching;

namespace SDS2ProjectSetUp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private string _schedNumber;
        private string _xmlFilePath;
        private string _modelFolder;
        private FileDataStorage _fds;
        private string _dataFolder;
        /// <summary>
        /// Declared dynamic, so members such as MetaData.HasBeenMatched are resolved at run time,
        /// and a missing member throws at that point.
        /// </summary>
        private dynamic _solriVanProject;

        private XmlFilePathHelper _xmlHelper;
        private Ellevex.Common.Models.FilePaths _filePathHelper;


        public MainWindow(string modelFolder, string dataFolder, XmlFilePathHelper xmlHelper, Ellevex.Common.Models.FilePaths filePaths)
        {
            InitializeComponent();

            _xmlHelper = xmlHelper;
            _filePathHelper = filePaths;

            _dataFolder = dataFolder;
            _modelFolder = modelFolder;


        }

        public void InitWindow()
        {
            var schedNumber = Ellevex.Common.IO.DesignCriteria.GetDesignCriteria(_xmlHelper.XmlFilePath).Item2;
            _solriVanProject = new Ellevex.Common.IO.SchdualHandler(schedNumber, _filePathHelper.AppDataFilePath).ParseSched(_xmlHelper.XmlFilePath);
            unsuporttedConnections.Content = new UnsupportedConnectionsWindow(_solriVanProject);


            // These fields, like _fds below, must be set before Matching_MatchingComplete can run,
            // because it reads them and may run synchronously within InitWindow.
            _schedNumber = schedNumber;
            _xmlFilePath = _xmlHelper.XmlFilePath;
            // The storage is a singleton, so the shapes library path given on the first call is
            // the one used.
            _fds = FileDataStorage.GetInstance($@"{_modelFolder}\SolriVanXML\ShapesLibrary.xml");
            var matchWin = new Matching(schedNumber, _xmlHelper.XmlFilePath, _fds, _modelFolder);


            if (_solriVanProject.MetaData.HasBeenMatched)
            {
                Matching_MatchingComplete();
            }
            else
            {
                matchWin.MatchingComplete += Matching_MatchingComplete;
            }
            MatchingTab.Content = matchWin;
        }

        private void Matching_MatchingComplete()
        {
            // Creating FileConfigInteraction writes "False" to output.json in the data folder each
            // time this tab is built.
            var configWin = new Config(_schedNumber, _xmlFilePath, _fds, _modelFolder, new FileConfigInteraction(_dataFolder));
            ConfigurationTab.Content = configWin;
            ConfigurationTab.IsEnabled = true;
        }
    }
}
