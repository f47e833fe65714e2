using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Windows;

namespace ProgressUpdaterViaPipes {

  public partial class MainWindow : Window, INotifyPropertyChanged {

    string _appDataFolder;
    string _modelFolder;

    string _message;
    public string Message {
      get {
        return _message;
      }
      set {
        if (_message == value) {
          return;
        }

        _message = value;
        RaisePropertyChanged(nameof(Message));
      }
    }

    double _progressPercent;
    public double ProgressPercent {
      get {
        return _progressPercent;
      }
      set {
        if (_progressPercent == value) {
          return;
        }

        _progressPercent = value;
        RaisePropertyChanged(nameof(ProgressPercent));
      }
    }

    public MainWindow() {
      InitializeComponent();

#if !DEBUG
      Topmost = true;
#endif

      Run();
    }

    async void Run() {

      await Task.Run(() => {

        try {
          using (var pipeServer = new NamedPipeServerStream("SolriVanUniversalToolsUpdater")) {

            pipeServer.WaitForConnection();

            using (var sr = new BinaryReader(pipeServer)) {
              while (true) {
                uint messageLength = sr.ReadUInt32();
                var messageChars = sr.ReadChars((int)messageLength);
                
                var message = new string(messageChars);

                if (message.ToLower().Trim() == "exit") {
                  break;
                }

                ProgressItem progressItem = JsonConvert.DeserializeObject<ProgressItem>(message);

                var progressMessage   = progressItem.Message;
                var progressPercent = progressItem.ProgressPercent;

                Application.Current.Dispatcher.Invoke(() => {
                  Message       = progressMessage;
                  ProgressPercent = progressPercent;
                });
              }
            }
          }
            
          Application.Current.Dispatcher.Invoke(() => { Close(); }); ;

        } catch (Exception) {
          Application.Current.Dispatcher.Invoke(() => { Close(); });
        }
      });
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void RaisePropertyChanged(string prop) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
  }
}
