/*
 * Builds and exposes two tables of connection rows for a WPF user control from a project object
 * accessed through dynamic binding. The constructor walks every building twice: first it copies
 * its unsupported connections, then it copies those regular connections whose metadata carries a
 * non-empty MiscID. Each list is assigned through its property, and the setter turns the list's
 * size into a visibility flag. DisplayLbl is true only when both lists are empty. Property setters
 * skip unchanged values and notify listeners by name, so XAML bindings can follow them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UniversalTools.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Dynamic;

namespace UniversalTools.Views
{
    /// <summary>
    /// Interaction logic for UnsupportedConnectionsWindow.xaml
    /// </summary>
    public partial class UnsupportedConnectionsWindow : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<UnsupportedConnection> _unsupportedConnections;
        private ObservableCollection<UnsupportedConnection> _misConnections;
        private bool _displayConnections;
        private bool _displayLbl;
        private bool _displayMiscConnections;

        /// <summary>
        /// Replacing the collection recomputes DisplayConnections, but later Add or Remove calls on
        /// the same instance leave the flag unchanged. The new value must be non-null because its
        /// Count is read.
        /// </summary>
        public ObservableCollection<UnsupportedConnection> UnsupportedConnections
        {
            get
            {
                return _unsupportedConnections;
            }
            set
            {
                if (_unsupportedConnections == value)
                {
                    return;
                }
                _unsupportedConnections = value;
                RaisePropertyChanged(nameof(UnsupportedConnections));
                this.DisplayConnections = value.Count > 0;
            }
        }
        /// <summary>
        /// Works the same way as UnsupportedConnections: the DisplayMiscConnections flag follows
        /// Count only when a new collection is assigned.
        /// </summary>
        public ObservableCollection<UnsupportedConnection> MiscConnections
        {
            get
            {
                return _misConnections;
            }
            set
            {
                if (_misConnections == value)
                {
                    return;
                }
                _misConnections = value;
                this.DisplayMiscConnections = value.Count > 0;
                RaisePropertyChanged(nameof(MiscConnections));
            }
        }

        public bool DisplayConnections
        {
            get
            {
                return _displayConnections;
            }
            set
            {
                if (_displayConnections == value)
                {
                    return;
                }
                _displayConnections = value;
                RaisePropertyChanged(nameof(DisplayConnections));
            }
        }
        /// <summary>
        /// DisplayLbl is assigned only in the constructor, after both lists have been filled.
        /// </summary>
        public bool DisplayLbl
        {
            get
            {
                return _displayLbl;
            }
            set
            {
                if (_displayLbl == value)
                {
                    return;
                }
                _displayLbl = value;
                RaisePropertyChanged(nameof(DisplayLbl));
            }
        }
        public bool DisplayMiscConnections
        {
            get
            {
                return _displayMiscConnections;
            }
            set
            {
                if (_displayMiscConnections == value)
                {
                    return;
                }
                _displayMiscConnections = value;
                RaisePropertyChanged(nameof(DisplayMiscConnections));
            }
        }

        /// <summary>
        /// Member names such as Buildings, Location and MetaData are resolved at run time, so a
        /// missing member throws a RuntimeBinderException rather than failing at compile time. Each
        /// row takes its building name from the enclosing building.
        /// </summary>
        public UnsupportedConnectionsWindow(dynamic solriVanProj)
        {
            List<UnsupportedConnection> rows = new List<UnsupportedConnection>();
            foreach (var building in solriVanProj.Buildings)
                foreach (var us in building.UnsupportedConnections)
                    rows.Add(new UnsupportedConnection()
                    {
                        Building = building.Name,
                        GridLine1 = us.Location.GridLine1,
                        GridLine2 = us.Location.GridLine2,
                        Elevation = us.Location.Elevation,
                        Reason = us.UnsupportedReason
                    });
            UnsupportedConnections = new ObservableCollection<UnsupportedConnection>(rows);

            // A fresh list is used here because the ObservableCollection constructor has already
            // copied the first list's items. A building with three connections where only one has
            // MiscID set produces one row, and that MiscID becomes the row's Reason.
            rows = new List<UnsupportedConnection>();
            foreach (var building in solriVanProj.Buildings)
                foreach (var connection in building.Connections)
                    if (!String.IsNullOrEmpty(connection.MetaData.MiscID))
                        rows.Add(new UnsupportedConnection()
                        {
                            Building = building.Name,
                            GridLine1 = connection.MetaData.Location.GridLine1,
                            GridLine2 = connection.MetaData.Location.GridLine2,
                            Elevation = connection.MetaData.Location.Elevation,
                            Reason = connection.MetaData.MiscID
                        });
            MiscConnections = new ObservableCollection<UnsupportedConnection>(rows);

            // For example, zero unsupported rows and two misc rows give false, so the label stays
            // hidden.
            this.DisplayLbl = (UnsupportedConnections.Count == 0) && (MiscConnections.Count == 0);

            // The properties are filled before the XAML loads, so bindings read the finished lists
            // when they first evaluate.
            this.InitializeComponent();
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed in must match the public property exactly, which is why callers use
        /// nameof.
        /// </summary>
        protected void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
