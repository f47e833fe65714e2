/*
 * Builds each cell of a data grid column according to its row: a configuration row with a
 * matchable category gets a combo box whose selected item uses the column's binding, and any other
 * row gets a text box whose text uses that binding.
 */
namespace UniversalTools.UserControlls;

using global::UniversalTools.Models.Configuration;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

public class CustomDataGridColumn : DataGridBoundColumn, INotifyPropertyChanged
{
    public CustomDataGridColumn() { }

    protected override System.Windows.FrameworkElement GenerateElement(DataGridCell cell, Object dataItem)
    {
        if (dataItem is ConfigItem item && item.Category != Ellevex.Attributes.MatchableCategory.None)
        {
            var comboBox = new MatchableCombobox { Category = item.Category, DataStorage = item.DataStorage };
            comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, Binding);
            return comboBox;
        }
        else
        {
            var textBox = new TextBox();
            textBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, Binding);
            return textBox;
        }
    }

    protected override System.Windows.FrameworkElement GenerateEditingElement(DataGridCell cell, Object dataItem)
    {
        // Editing reuses the element already shown in the cell instead of building a new one.
        return (System.Windows.FrameworkElement)cell.Content;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void RaisePropertyChanged(string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
