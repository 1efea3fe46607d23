/*
 * Lists every value of an enum-typed property in a ComboBox and binds the selected value two-way
 * to the property.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    public sealed class EnumerationControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            return property.PropertyType.GetTypeInfo().IsEnum;
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            // Enum.GetValues supplies the items as boxed enum values, so the selected item can be
            // written straight back to the property; a missing DisplayMemberPath becomes an empty
            // path rather than null.
            var control = new ComboBox()
            {
                Header = attribute.Content ?? property.Name,
                DisplayMemberPath = attribute.DisplayMemberPath ?? String.Empty,
                ItemsSource = Enum.GetValues(property.PropertyType)
            };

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
