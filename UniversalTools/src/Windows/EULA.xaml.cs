/*
 * Shows an agreement window only to users who have not accepted it yet, keeping acceptance per
 * user name in a project file. The constructor loads the project through a handler and scans the
 * stored agreements; if the current user name is found, Cancelled is false and the window closes
 * without loading its content. Otherwise Cancelled starts true, so closing any way other than
 * accepting shows a warning. Accepting appends a record with the user name and UTC time, writes
 * the file, clears Cancelled, then closes.
 */
namespace UniversalTools.Windows;

using global::Ellevex.Common.Models;
using global::UniversalTools.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for EULA.xaml
/// </summary>
public partial class EULA : Window, INotifyPropertyChanged
{
    private SolriVanProjectHandler _handler;

    #region props
    public bool Cancelled { get; set; }
    private bool _accepted;
    public bool Accepted { get { return _accepted; } set { if (_accepted == value) { return; } _accepted = value; RaisePropertyChanged(nameof(Accepted)); } }
    #endregion

    public EULA(string xmlFilePath, string appDataFolder)
    {
        _handler = new SolriVanProjectHandler(xmlFilePath, appDataFolder);

        var foundAgreement = false;
        foreach (var agreement in _handler.SolriVanProject.MetaData.UserAgreements)
        {
            if (agreement.Username == System.Environment.UserName)
            {
                foundAgreement = true;
                break;
            }
        }
        if (foundAgreement)
        {
            Cancelled = false;
            this.Close();
        }
        else
        {
            Cancelled = true;
            InitializeComponent();
            this.Closing += EULA_Closing;
        }
    }

    private void EULA_Closing(object sender, CancelEventArgs e)
    {
        if (this.Cancelled)
        {
            MessageBox.Show("In order to use the SolriVan Custom Component you must agree to the eula.", "Lormenix Message");
        }
    }

    private void CloseWindow(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void CloseWindowAccept(object sender, RoutedEventArgs e)
    {
        _handler.SolriVanProject.MetaData.UserAgreements.Add(new UserAgreement
        {
            Username = System.Environment.UserName,
            AgreementDate = DateTime.UtcNow
        });
        _handler.UpdateFile();
        // Cancelled must be cleared before Close so the Closing handler skips the warning.
        this.Cancelled = false;
        this.Close();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void RaisePropertyChanged(string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
