/*
 * Edits a DateTime property with a TimePicker when the entry type is PickerTime and with a
 * DatePicker otherwise, both bound with the attribute's mode. The time picker goes through a
 * private converter that holds the property and the model, so writing a new time back keeps the
 * date already stored on the model.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WinRT.Dialog.Creators
{
    public sealed class DateTimeControlCreator : IDynamicControlCreator
    {
        public bool CanCreate(PropertyInfo property, EntryAttribute attribute)
        {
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

                // TimePicker works with a TimeSpan, so the converter maps between that and the
                // DateTime on the model.
                tpControl.SetBinding(TimePicker.TimeProperty, new Binding()
                {
                    Path = new PropertyPath(property.Name),
                    Source = model,
                    Mode = attribute.BindingMode,
                    Converter = new TimeOfDayConverter(property, model)
                });

                return tpControl;
            }
            else
            {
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

        private sealed class TimeOfDayConverter : IValueConverter
        {
            private readonly PropertyInfo _property;
            private readonly Object _model;

            public TimeOfDayConverter(PropertyInfo property, Object model)
            {
                _property = property;
                _model = model;
            }

            public object Convert(object value, Type targetType, object parameter, string language)
            {
                // Anything that is not a DateTime, such as null, shows as midnight
                // (TimeSpan.Zero).
                return value is DateTime ? ((DateTime)value).TimeOfDay : TimeSpan.Zero;
            }

            public object ConvertBack(object value, Type targetType, object parameter, string language)
            {
                // Reads the model's current value because a TimeSpan carries no date: for a stored
                // date at 08:00 and a picked 14:30, the result is the same date at 14:30. The cast
                // relies on CanCreate admitting only DateTime properties.
                var current = (DateTime)_property.GetValue(_model);
                return current.Date + (TimeSpan)value;
            }
        }
    }
}
