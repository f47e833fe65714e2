/*
 * Lets a user pick a primary member and its secondary members, lists the stored connection types
 * whose profiles match them, and applies one of them. Connections are loaded from the project
 * handler into a flat list tagged with their building index, then grouped for display by the part
 * of the connection ID before the first underscore. The property setters form a chain: new
 * Secondaries trigger filtering, a non-empty filtered list selects its first group, and the
 * selection sets the apply and used-connections flags. Applying passes one unapplied connection to
 * GoBetween, clears the selection, raises Close when the page is not interactable, and reloads the
 * connections.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using UniversalTools.Models;
using UniversalTools.Models.IndivdualConnection;
using UniversalTools.Utils;
using Order = Ellevex.Common.Models.Order;

namespace UniversalTools.Views.IndividualConnection
{
    public partial class IndividualConnection : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Captured in the Loaded handler, because NavigationService is only available once the
        /// page is hosted; the used-connections button navigates through it.
        /// </summary>
        private NavigationService _nav;
        private SolriVanProjectHandler _projHandler;
        /// <summary>
        /// Holds one wrapper for every connection of every building in the project, paired with
        /// that building's index; Reset rebuilds it from the project handler.
        /// </summary>
        private List<SolriVanConnectionWrapper> _masterListOfConnections;
        private GoBetween _interaction;
        private string _xmlFilePath;
        private Shape _primary;
        private List<Shape> _secondaries;
        private bool _isInteractable;
        private ObservableCollection<DisplayConnection> _filteredConnections;
        private DisplayConnection _selectedConnection;
        private bool _canApplyConnection;
        private bool _showUsedConnectionsButton;

        public event Action Close;
        
        public Shape Primary
        {
            get => _primary;
            set
            {
                if (_primary == value) return;
                _primary = value;
                RaisePropertyChanged(nameof(Primary));
            }
        }

        /// <summary>
        /// Filtering runs from this setter, so callers must set Primary before Secondaries, as
        /// SelectMembersBtn_Click does, or the old primary is used.
        /// </summary>
        public List<Shape> Secondaries
        {
            get => _secondaries;
            set
            {
                if (_secondaries == value) return;
                _secondaries = value;
                RaisePropertyChanged(nameof(Secondaries));


                // An empty or null list does not filter, so the constructor's empty list and the
                // nulls set after an apply leave FilteredConnections unchanged.
                if (value != null && Secondaries != null && Secondaries.Count > 0)
                {
                    FilteredConnections = new ObservableCollection<DisplayConnection>(FilterConnections(Primary, value, _masterListOfConnections));
                }
            }
        }

        public bool IsInteractable
        {
            get => _isInteractable;
            set
            {
                if (_isInteractable == value) return;
                _isInteractable = value;
                RaisePropertyChanged(nameof(IsInteractable));
            }
        }

        public ObservableCollection<DisplayConnection> FilteredConnections
        {
            get => _filteredConnections;
            set 
            {
                if (_filteredConnections == value) return;
                _filteredConnections = value;
                RaisePropertyChanged(nameof(FilteredConnections));

                // The message appears only when members have been chosen and nothing matched; an
                // empty list with no secondaries, as set after an apply, shows nothing.
                if (value != null && Primary != null && Secondaries != null && value.Count == 0 && Secondaries.Count > 0)
                {
                    MessageBox.Show($"No connections match a primary of {Primary.Profile} and secondaries of {string.Join(", ", Secondaries.Select(x => x.Profile))}", "SolriVan Messgae");
                }
                else if (value.Count > 0)
                {
                    // Selects the first group so the apply and used-connections flags are set
                    // without a click.
                    SelectedConnection = value[0];
                }
            }
        }

        public DisplayConnection SelectedConnection
        {
            get => _selectedConnection;
            set
            {
                if (_selectedConnection == value) return;
                _selectedConnection = value;
                RaisePropertyChanged(nameof(SelectedConnection));

                if (value != null)
                {
                    // Count holds the group's unapplied connections, so a group whose connections
                    // are all applied can only show the used connections, not apply one.
                    CanApplyConnection = value.Count > 0;
                    ShowUsedConnectionsButton = value.Count == 0;
                }
                else
                {
                    CanApplyConnection = false;
                    ShowUsedConnectionsButton = false;
                }
            }
        }

        public bool CanApplyConnection
        {
            get => _canApplyConnection;
            set
            {
                if (_canApplyConnection == value) return;
                _canApplyConnection = value;
                RaisePropertyChanged(nameof(CanApplyConnection));
            }
        }

        public bool ShowUsedConnectionsButton
        {
            get => _showUsedConnectionsButton;
            set
            {
                if (_showUsedConnectionsButton == value) return;
                _showUsedConnectionsButton = value;
                RaisePropertyChanged(nameof(ShowUsedConnectionsButton));
            }
        }

        /// <summary>
        /// Used for stand alone
        /// </summary>
        /// <param name="xmlFilePath">The file path that the solrivan data its stored.</param>
        public IndividualConnection(string assemblyName, string xmlFilePath, GoBetween interaction, string baseFilePath)
        {
            // The handler must exist before Reset runs at the end of the constructor, since Reset
            // reads its project buildings.
            _projHandler = new SolriVanProjectHandler(xmlFilePath, baseFilePath);
            _xmlFilePath = xmlFilePath;
            InitializeComponent();
            Loaded += IndividualConnection_Loaded;
            _masterListOfConnections = new List<SolriVanConnectionWrapper>();
            Primary = new Shape();
            // An empty list does not start filtering, because the Secondaries setter needs at
            // least one shape.
            Secondaries = new List<Shape>();

            _interaction = interaction;
            Reset();
        }

        /// <summary>
        /// Filters the possible connection types based of a given primary and secondaries.
        /// </summary>
        private List<DisplayConnection> FilterConnections(Shape primary, List<Shape> secondaries, List<SolriVanConnectionWrapper> masterList)
        {
            List<DisplayConnection> toBeDisplayed = new List<DisplayConnection>();

            foreach (var wrapper in masterList)
            {
                dynamic connection = wrapper.SolriVanConnection;
                // Profiles match when equal after trimming and lowercasing, and the connection
                // must need exactly as many secondaries as were selected; for example, one
                // selected W8 never matches a connection that expects two.
                if (connection.MetaData.Primary.Profile.Trim().ToLower() == primary.Profile.Trim().ToLower() && connection.MetaData.Secondaries.Count == secondaries.Count)
                {
                    bool allMatched = true;
                    // Records the Order of each selected secondary already paired, so two
                    // connection secondaries with the same profile pair with two different
                    // selected shapes.
                    List<Order> alreadyChecked = new List<Order>();

                    foreach (var shape in connection.MetaData.Secondaries)
                    {
                        // Takes the first unpaired selected shape with the same profile; the loop
                        // keeps going after a failure, so shapes paired earlier keep the written
                        // ID.
                        var s = secondaries.FirstOrDefault(x => x.Profile.ToLower().Trim() == shape.Profile.ToLower().Trim() && !alreadyChecked.Contains(x.Order));

                        if (s == null)
                        {
                            allMatched = false;
                        }
                        else
                        {
                            // Writes the selected member's ID onto the stored connection's own
                            // secondary shape, which is what SecondaryIDs is read from below.
                            shape.ThirdPartyMemberID = s.ID;
                            alreadyChecked.Add(s.Order);
                        }
                    }

                    if (allMatched)
                    {
                        // Connections are grouped by the ID text before the first underscore; for
                        // example "A12_3" and "A12_7" both join the group "A12".
                        var preExisting = toBeDisplayed.FirstOrDefault(x => x.ID == connection.MetaData.ConnectionID.Split('_')[0]);
                        if (preExisting != null) //we need to add the it to the index.
                        {
                            var newConnection = new Connection();
                            newConnection.ConnectionID = connection.MetaData.ConnectionID;
                            newConnection.PrimaryID = connection.MetaData.Primary.ThirdPartyMemberID;
                            // This cast throws if the dynamic Secondaries is not a List of
                            // Ellevex.Common.Models.Shape at runtime.
                            newConnection.SecondaryIDs = ((List<Ellevex.Common.Models.Shape>)connection.MetaData.Secondaries).OrderBy(x => x.Order).Select(x => x.ThirdPartyMemberID).ToList();
                            newConnection.HasBeenApplied = connection.MetaData.IsApplied;
                            newConnection.BuildingIndex = wrapper.BuildingIndex;
                            preExisting.Connections.Add(newConnection);
                            // Recomputed after every addition so the group's Count is its number
                            // of unapplied connections.
                            preExisting.Count = preExisting.Connections.Count(x => !x.HasBeenApplied);
                        }
                        else //we need to add the whole thing.
                        {
                            var dc = new DisplayConnection();
                            dc.ID = connection.MetaData.ConnectionID.Split('_')[0];
                            var newConnection = new Connection();
                            newConnection.ConnectionID = connection.MetaData.ConnectionID;
                            // The first connection of a group takes the page's current Primary ID,
                            // while later members of the group take the ID stored on the
                            // connection's primary.
                            newConnection.PrimaryID = Primary.ID;
                            newConnection.SecondaryIDs = ((List<Ellevex.Common.Models.Shape>)connection.MetaData.Secondaries).OrderBy(x => x.Order).Select(x => x.ThirdPartyMemberID).ToList();
                            newConnection.HasBeenApplied = connection.MetaData.IsApplied;
                            newConnection.BuildingIndex = wrapper.BuildingIndex;
                            dc.Connections = new List<Connection>() { newConnection };
                            dc.Count = dc.Connections.Count(x => !x.HasBeenApplied);
                            dc.PrimaryProfile = connection.MetaData.Primary.Profile;
                            var newShapes = new List<Shape>();

                            // The group's secondaries are copied from the first matching
                            // connection, carrying the IDs written during pairing.
                            foreach (var shape in connection.MetaData.Secondaries)
                            {
                                newShapes.Add(new Shape()
                                {
                                    ID = shape.ThirdPartyMemberID,
                                    Order = shape.Order,
                                    Profile = shape.Profile
                                });
                            }

                            dc.Secondaries = newShapes;

                            toBeDisplayed.Add(dc);
                        }
                    }
                }
            }

            return toBeDisplayed;
        }

        void IndividualConnection_Loaded(object sender, RoutedEventArgs e)
        {
            _nav = NavigationService;
            // Reloads the connections each time the page loads, so counts reflect connections
            // applied elsewhere, then filters again if members are already chosen.
            Reset();
            if (Secondaries != null && Primary != null && Secondaries.Count > 0)
            {
                FilteredConnections = new ObservableCollection<DisplayConnection>(FilterConnections(Primary, Secondaries, _masterListOfConnections));
            }
        }

        private void SelectMembersBtn_Click(object sender, RoutedEventArgs e)
        {
            // A null result means nothing was picked, and the current selection is kept.
            var possibleMembers = _interaction.RetrieveMembers();
            if (possibleMembers == null) return;

            Primary = possibleMembers.Primary;
            Secondaries = possibleMembers.Secondaries;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void applyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Takes the first unapplied connection in the selected group and relies on one
            // existing, which is what CanApplyConnection reports.
            var connection = SelectedConnection.Connections.FirstOrDefault(x => !x.HasBeenApplied);
            connection.PrimaryID = Primary.ID;
            
            // Replaces the IDs stored during filtering with those of the current selection, in the
            // order given by UtilMethods.GetSortedSecondaries.
            List<string> newShapes = UtilMethods.GetSortedSecondaries(Secondaries).Select(x => x.ID).ToList();
            connection.SecondaryIDs = newShapes;
            _interaction.ApplyConnection(connection);

            //Seeing as this is applyed the display of connections we will need to reset what is displayed.
            Primary = null;
            // Null secondaries do not trigger filtering, and the empty list below shows no message
            // because Primary is already null.
            Secondaries = null;
            FilteredConnections = new ObservableCollection<DisplayConnection>();
            SelectedConnection = null;

            if (!IsInteractable)
            {
                Close?.Invoke();
            }

            // Rebuilds the master list so the next filter uses the project's current state.
            Reset();
        }

        /// <summary>
        /// Resets all the connections to have the right count for what is in the Connection files.
        /// </summary>
        private void Reset()
        {
            _masterListOfConnections = new List<SolriVanConnectionWrapper>();

            // The loop index is kept as the building index of every wrapper, and later copied onto
            // Connection and UsedConnection objects.
            for (int i = 0; i < _projHandler.SolriVanProject.Buildings.Count; i++)
            {
                foreach (var connection in _projHandler.SolriVanProject.Buildings[i].Connections)
                {
                    _masterListOfConnections.Add(new SolriVanConnectionWrapper(i, connection));
                }
            }
        }

        private void ShowUsedConnections_Click(object sender, RoutedEventArgs e)
        {
            // Maps each connection in the selected group back to its wrapper by its full
            // connection ID, to read the location, third-party ID and applied state that the
            // display group does not carry.
            var fixedList = SelectedConnection.Connections.Select(x =>
            {
                var wrapper = _masterListOfConnections.FirstOrDefault(y => y.SolriVanConnection.MetaData.ConnectionID == x.ConnectionID);
                dynamic connection = wrapper.SolriVanConnection;

                var newConnection = new UsedConnection();
                newConnection.ConnectionID = x.ConnectionID;
                newConnection.Location = connection.MetaData.ActualLocation;
                newConnection.ThirdPartyConnectionID = connection.MetaData.ThirdPartyConnectionID;
                newConnection.HasBeenApplied = connection.MetaData.IsApplied;
                newConnection.BuildingIndex = wrapper.BuildingIndex;
                return newConnection;
            });

            // Uses the NavigationService captured on Loaded and passes IsInteractable on to the
            // next page.
            _nav.Navigate(new UsedConnections(fixedList.ToList(), _interaction, _projHandler) { IsInteractable = IsInteractable});
        }
    }
}
