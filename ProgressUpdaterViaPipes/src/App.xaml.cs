using System.Windows;

namespace ProgressUpdaterViaPipes {
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application {
    private void Application_Startup(object sender, StartupEventArgs e) {
      var mainWindow = new MainWindow();
      // ShowDialog blocks until the window closes on an exit message or a pipe failure.
      mainWindow.ShowDialog();
    }
  }
}
