/*
 * Holds one named value for the settings form, together with its category and data storage, and
 * tells bindings when the value changes.
 */
using System.ComponentModel;
using Ellevex.Attributes;

namespace UniversalTools.Models.Configuration
{
    /// <summary>
    /// One configurable schedule value; a Category other than None picks it from the library in
    /// DataStorage.
    /// </summary>
    public class ConfigItem : INotifyPropertyChanged
    {
        private object _value;

        public string Name { get; set; }
        public MatchableCategory Category { get; set; }
        public DataStorage DataStorage { get; set; }

        public object Value
        {
            get => _value;
            set
            {
                // Equals handles null and boxed values, so setting the same value again, or null
                // over null, raises no PropertyChanged.
                if (Equals(_value, value))
                    return;

                _value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        public ConfigItem(string name, object value, MatchableCategory category, DataStorage dataStorage)
        {
            Name = name;
            // The constructor writes the field rather than Value, so it raises no PropertyChanged.
            _value = value;
            Category = category;
            DataStorage = dataStorage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
