/*
 * Once loaded, the window starts the Urho scene in its surface and routes the scene's status
 * messages into Message. It then reads the building from data.json in the given folder and
 * initializes the scene with it, the project file path and the application-data folder.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using Newtonsoft.Json;
using Urho;
using UniversalTools.Models.GridMatching;

namespace UniversalGridMatching
{
    /// <summary>
    /// Hosts the grid matching scene; folder\data.json holds the detailing building.
    /// </summary>
    public partial class GridMatchingWindow : Window, INotifyPropertyChanged
    {
        private readonly string _xmlFilePath, _appDataFolder, _folder;
        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                // Equal text raises no PropertyChanged.
                if (_message == value) return;
                _message = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        public GridMatchingWindow(string xmlFilePath, string appDataFolder, string folder)
        {
            _xmlFilePath = xmlFilePath;
            _appDataFolder = appDataFolder;
            _folder = folder;
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var app = await surface.Show<UniversalTools.Models.GridMatching.UniversalGridMatching>(new ApplicationOptions("Data"));
            // Dispatcher.Invoke sets Message on the window's thread, whatever thread the scene
            // calls from.
            app.UpdateMessage = message => Dispatcher.Invoke(() => Message = message);
            // Read after the scene has started; the folder is joined with a backslash, so C:\Jobs
            // gives C:\Jobs\data.json.
            var building = JsonConvert.DeserializeObject<Building>(File.ReadAllText(_folder + "\\data.json"));
            app.Init(new TextInteraction(_folder), _xmlFilePath, _appDataFolder, building, Key.LeftShift);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
