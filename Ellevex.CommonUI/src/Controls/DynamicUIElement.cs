/*
 * Shows Value in a text box 150 units wide. The box's Text is bound two-way to this control, so
 * typing in it updates Value and any binding that a host has on Value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ellevex.CommonUI.Controls
{
    /// <summary>
    /// Edits a host's platform-specific Value in a text box.
    /// </summary>
    public class DynamicUIElement : ContentControl
    {
        /// <summary>
        /// Two-way by default, so a host binding on Value takes the box's edits without setting
        /// Mode.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(DynamicUIElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object? Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DynamicUIElement()
        {
            var box = new TextBox { Width = 150 };
            // Source = this binds to the control's own Value rather than to its DataContext.
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
            Content = box;
        }
    }
}
