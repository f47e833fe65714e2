/*
 * Records a used connection, holding the same identifiers as Connection plus a third-party ID, a
 * location, a delete flag and a building index. Setting ConnectionID also derives UiID from it, so
 * one assignment can notify listeners of both properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UniversalTools.Models.IndivdualConnection
{
    public class UsedConnection : INotifyPropertyChanged
    {
        private string _connectionId;
        public string ConnectionID
        {
            get => _connectionId;
            set
            {
                if (_connectionId == value)
                    return;
                
                // The field is stored and notified before UiID is derived, so listeners see the
                // ConnectionID change first.
                _connectionId = value;
                RaisePropertyChanged();
                // Only IDs containing an underscore update UiID, which takes the text before the
                // first underscore: "12_abc_3" gives "12". Any other ID leaves UiID holding its
                // earlier value.
                if (value != null && value.Contains("_"))
                {
                    UiID = value.Split(new char[] { '_' })[0];
                }
            }
        }

        private string _uiId;

        public string UiID
        {
            get => _uiId;
            set
            {
                if (_uiId == value)
                    return;

                _uiId = value;
                RaisePropertyChanged();
            }
        }

        public string PrimaryID { get; set; }

        public List<string> SecondaryIDs { get; set; }

        public bool HasBeenApplied { get; set; }

        public string ThirdPartyConnectionID { get; set; }

        public object Location { get; set; }

        public bool Delete { get; set; }

        public int BuildingIndex { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
