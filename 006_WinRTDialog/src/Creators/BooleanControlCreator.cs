/*
 * Builds the control for a Boolean property: a ToggleSwitch, RadioButton or CheckBox chosen by
 * entry type, bound two-way to the model property so user changes write back.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    public sealed class BooleanControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            if (property.PropertyType != typeof(Boolean)) return false;

            return true;
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            // SelectableToggle gives a ToggleSwitch labelled by its header; SelectableRadio gives
            // a RadioButton; every other type, Auto included, gives a CheckBox. The label falls
            // back to the property name.
            var control = attribute.Type == EntryType.SelectableToggle ?
                (Control)new ToggleSwitch() { Header = attribute.Content ?? property.Name } :
                (attribute.Type == EntryType.SelectableRadio ? (Control)new RadioButton() { Content = attribute.Content ?? property.Name } :
                (Control)new CheckBox() { Content = attribute.Content ?? property.Name });
            // RadioButton and CheckBox share ToggleButton's IsChecked, so only the switch needs
            // IsOn; the attribute's BindingMode is not used here.
            control.SetBinding(attribute.Type == EntryType.SelectableToggle ? ToggleSwitch.IsOnProperty : Windows.UI.Xaml.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding()
            {
                Path = new PropertyPath(property.Name),
                Source = model,
                Mode = BindingMode.TwoWay
            });

            return control;
        }
    }
}
