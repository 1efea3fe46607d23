/*
 * Shows a ComboBox for any property whose entry names an associated collection, whatever the
 * property's type: the items come from that collection on the model, and the selection is bound
 * two-way to the property.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    public sealed class EnumerableControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            return attribute.AssociatedCollection != null;
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            var control = new ComboBox()
            {
                Header = attribute.Content ?? property.Name,
                DisplayMemberPath = attribute.DisplayMemberPath
            };
         
            // AssociatedCollection is a property path evaluated against the model, bound with the
            // attribute's mode, while the selection binding below is always two-way.
            control.SetBinding(ComboBox.ItemsSourceProperty, new Binding()
            {
                Path = new PropertyPath(attribute.AssociatedCollection),
                Source = model,
                Mode = attribute.BindingMode
            });

            control.SetBinding(ComboBox.SelectedItemProperty, new Binding()
            {
                Path = new PropertyPath(property.Name),
                Source = model,
                Mode = BindingMode.TwoWay
            });

            return control;
        }
    }
}
