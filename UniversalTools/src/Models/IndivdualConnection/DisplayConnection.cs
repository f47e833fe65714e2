/*
 * Groups a list of Connection objects under one ID for display and keeps Count equal to how many
 * of them are not yet applied. Setting Connections raises its own change notice and then
 * recomputes Count, which raises a second notice only if the number differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace UniversalTools.Models.IndivdualConnection
{
    public class DisplayConnection : INotifyPropertyChanged
    {
        private int _count;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ID { get; set; }

        public int Count
        {
            get => _count;
            set
            {
                if (_count == value)
                    return;

                _count = value;
                RaisePropertyChanged(nameof(Count));
            }
        }

        private List<Connection> _connections;
        public List<Connection> Connections
        {
            get => _connections;
            set
            {
                if (_connections == value)
                    return;
                
                _connections = value;
                RaisePropertyChanged(nameof(Connections));
                // A null list leaves Count at its previous value. Three connections with one
                // applied give a Count of 2. Count is recomputed only when a different list
                // reference is assigned.
                if(value != null)
                    Count = value.Count(x => !x.HasBeenApplied);
            }
        }

        public string PrimaryProfile { get; set; }

        public List<Shape> Secondaries { get; set; }
    }
}
