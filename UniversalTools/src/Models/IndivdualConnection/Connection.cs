/*
 * Holds one connection's identifiers, building index and applied flag; only ConnectionID notifies
 * bound listeners when it changes, while the other properties are plain auto-properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UniversalTools.Models.IndivdualConnection
{
    public class Connection : INotifyPropertyChanged
    {
        private string _connectionId;
        public string ConnectionID
        {
            get => _connectionId;
            set
            {
                // Assigning the same ID again returns early, so no redundant PropertyChanged event
                // is raised.
                if (_connectionId == value)
                    return;

                _connectionId = value;

                RaisePropertyChanged();
            }
        }
        public string PrimaryID { get; set; }

        public List<string> SecondaryIDs { get; set; }

        public int BuildingIndex { get; set; }

        public bool HasBeenApplied { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the ConnectionID setter raises
        /// the event for "ConnectionID" without passing it.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
