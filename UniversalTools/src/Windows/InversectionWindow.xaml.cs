/*
 * Topmost window that shows four text values for a connection: an identifier, two grid line names
 * and an elevation. Each value sits in a property that raises change notification only when the
 * new value differs, so bindings refresh only on real changes. The constructor assigns all four
 * before loading the content, and the close button just closes the window.
 */
namespace UniversalTools.Windows;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for InversectionWindow.xaml
/// </summary>
public partial class InversectionWindow : Window, INotifyPropertyChanged
{
    #region props
    private string _connectionId;
    public string ConnectionID { get { return _connectionId; } set { if (_connectionId == value) { return; } _connectionId = value; RaisePropertyChanged(nameof(ConnectionID)); } }

    private string _gridLine1;
    public string GridLine1 { get { return _gridLine1; } set { if (_gridLine1 == value) { return; } _gridLine1 = value; RaisePropertyChanged(nameof(GridLine1)); } }

    private string _gridLine2;
    public string GridLine2 { get { return _gridLine2; } set { if (_gridLine2 == value) { return; } _gridLine2 = value; RaisePropertyChanged(nameof(GridLine2)); } }

    private string _elevation;
    public string Elevation { get { return _elevation; } set { if (_elevation == value) { return; } _elevation = value; RaisePropertyChanged(nameof(Elevation)); } }
    #endregion


    public InversectionWindow(string connectionId, string gridLine1, string gridLine2, string elevation)
    {
        ConnectionID = connectionId;
        GridLine1 = gridLine1;
        GridLine2 = gridLine2;
        Elevation = elevation;
        // Keeps this window above non-topmost windows while it is open.
        this.Topmost = true;
        InitializeComponent();
    }

    private void CloseBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged(string prop)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
