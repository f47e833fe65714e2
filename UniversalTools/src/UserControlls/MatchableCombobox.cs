/*
 * A combo box whose items are the names a DataStorage holds under the current category's string
 * key. Setting either Category or DataStorage refills it. It also subscribes to the storage's
 * Reday event, so a later load of the storage refills it as well.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ellevex.Attributes;
using UniversalTools.Models;

namespace UniversalTools.UserControlls
{
    /// <summary>
    /// Offers the names that the data storage holds for Category, filled again when the storage
    /// raises Reday.
    /// </summary>
    public class MatchableCombobox : ComboBox
    {
        public static readonly DependencyProperty CategoryProperty = DependencyProperty.Register(
            nameof(Category), typeof(MatchableCategory), typeof(MatchableCombobox), new PropertyMetadata(MatchableCategory.None, (d, e) => ((MatchableCombobox)d).Fill()));

        public static readonly DependencyProperty DataStorageProperty = DependencyProperty.Register(
            nameof(DataStorage), typeof(DataStorage), typeof(MatchableCombobox), new PropertyMetadata(null, DataStorageChanged));

        public MatchableCategory Category
        {
            get => (MatchableCategory)GetValue(CategoryProperty);
            set => SetValue(CategoryProperty, value);
        }

        public DataStorage DataStorage
        {
            get => (DataStorage)GetValue(DataStorageProperty);
            set => SetValue(DataStorageProperty, value);
        }

        private static void DataStorageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (MatchableCombobox)d;
            // Detaching from the previous storage stops that storage's Reday from refilling this
            // box after it has been replaced.
            if (e.OldValue is DataStorage old)
                old.Reday -= box.Fill;
            if (e.NewValue is DataStorage storage)
                storage.Reday += box.Fill;
            box.Fill();
        }

        private void Fill()
        {
            // The refill runs on the control's dispatcher thread, so Fill can also be called from
            // a Reday raised on another thread.
            Dispatcher.Invoke(() =>
            {
                List<(MatchableCategory, string)> items = null;
                // When DataStorage is null or has no entry for the category key, items stays null
                // and the box gets an empty list. Otherwise only the name part of each pair is
                // offered.
                DataStorage?.Data.TryGetValue(Category.ToStringValue(), out items);
                ItemsSource = items?.Select(x => x.Item2).ToList() ?? new List<string>();
            });
        }
    }
}
