using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    /// <summary>
    /// Builds a time picker for PickerTime entries and a date picker for every other DateTime
    /// entry.
    /// </summary>
    public sealed class DateTimeControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
            // Only exact DateTime matches; a nullable DateTime property is not accepted.
            if (property.PropertyType != typeof(DateTime)) return false;

            return true;
        }

        public UIElement Create(PropertyInfo property, EntryAttribute attribute, Object model)
        {
            if (attribute.Type == EntryType.PickerTime)
            {
                var tpControl = new TimePicker()
                {
                    Header = attribute.Content ?? property.Name
                };

                // The binding mode comes from the attribute, so it defaults to the first
                // BindingMode value unless the entry sets one.
                tpControl.SetBinding(TimePicker.TimeProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = attribute.BindingMode
                });

                return tpControl;
            }
            else
            {
                // Any entry type other than PickerTime, including Auto, falls through to a date
                // picker.
                var dpControl = new DatePicker()
                {
                    Header = attribute.Content ?? property.Name
                };

                dpControl.SetBinding(DatePicker.DateProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = attribute.BindingMode
                });

                return dpControl;
            }
        }
    }
}
