/*
 * Pairs a category and a current value with a replacement NewValue. Only NewValue raises
 * PropertyChanged, so bound views update when it is edited.
 */
using Ellevex.Attributes;
using System.ComponentModel;

namespace UniversalTools.Models.Matching
{
    public class MatchableItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers must pass the property name explicitly, as the NewValue setter does with nameof.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    private string _newValue;
        public MatchableCategory Category { get; set; }

        /// <summary>
        /// Value Found in Room resource
        /// </summary>
        public string CurrentValue { get; set; }
        /// <summary>
        /// Value that will replace current value
        /// </summary>
        public string NewValue
        {
            get => _newValue;
            set
            {
                // Equal strings are compared by value, and a match skips both the assignment and
                // the notification.
                if (_newValue == value)
                    return;

                _newValue = value;
                RaisePropertyChanged(nameof(NewValue));
            }
        }
    }
}
