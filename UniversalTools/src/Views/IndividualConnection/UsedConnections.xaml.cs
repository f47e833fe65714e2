/*
 * A page that lists the used connections of a group and passes the user's actions to the GoBetween
 * host: deleting ticked rows, zooming to the selected row, and going back. IsInteractable raises
 * PropertyChanged so that bindings can follow it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UniversalTools.Models;
using UniversalTools.Models.IndivdualConnection;

namespace UniversalTools.Views.IndividualConnection
{
    /// <summary>
    /// The connections of a group that are in use; ticked rows are deleted through the host.
    /// </summary>
    public partial class UsedConnections : Page, INotifyPropertyChanged
    {
        private readonly GoBetween _interaction;
        private readonly SolriVanProjectHandler _projHandler;
        private bool _isInteractable;

        public List<UsedConnection> Connections { get; }

        public UsedConnection SelectedConnection { get; set; }

        public bool IsInteractable
        {
            get => _isInteractable;
            set
            {
                // Setting the same value again raises no PropertyChanged.
                if (_isInteractable == value) return;
                _isInteractable = value;
                RaisePropertyChanged(nameof(IsInteractable));
            }
        }

        public UsedConnections(List<UsedConnection> connections, GoBetween interaction, SolriVanProjectHandler projHandler)
        {
            Connections = connections;
            _interaction = interaction;
            _projHandler = projHandler;
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Each row whose Delete flag is ticked goes to the host by its ConnectionID, one call
            // per row. The Connections list itself is not changed here, so deleted rows stay
            // listed.
            foreach (var connection in Connections.Where(x => x.Delete))
            {
                _interaction.DeleteConnection(connection.ConnectionID);
            }
        }

        private void Zoom_Click(object sender, RoutedEventArgs e)
        {
            // Zoom is skipped while no row is selected.
            if (SelectedConnection != null)
                _interaction.Zoom(SelectedConnection);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
