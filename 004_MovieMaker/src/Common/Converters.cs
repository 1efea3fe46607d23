/*
 * XAML binding converters that turn view-model values into display values: a flag into bold or
 * normal font weight, a string or flag into Visibility, and a TimeSpan into seconds or a
 * minutes:seconds.milliseconds label. The seconds converter also converts back, rebuilding the
 * TimeSpan from a double.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.ApplicationModel.Resources.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
namespace MovieMaker.Common
{
    public sealed class BooleanToToolboxItemFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Anything that is not a boxed true, including null, yields Normal.
            return value is Boolean && (Boolean)value ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
        
    }
    public sealed class StringToVisibilityConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, string language)
        {
            var str = (string)value;
            // Null and empty both collapse; a value that is not a string fails the cast before
            // this check.
            if (str != string.Empty && str != null)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
    public sealed class ReverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Inverts the flag: true hides the element, while false, null or a non-Boolean shows
            // it.
            return value is Boolean && (Boolean)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
        
    }
    public sealed class TimeSpanToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var val = (TimeSpan)value;
            // Fractional seconds are kept, so 1.5 minutes gives 90.0, which suits a slider
            // position; ConvertBack turns the double back with FromSeconds.
            return val.TotalSeconds;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var val = (double)value;
            return System.TimeSpan.FromSeconds(val);
        }
        
    }
    public sealed class TimeSpanToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var span = (TimeSpan)value;
            // Each part is zero-padded, so 83.5 seconds becomes "01:23.500".
            var valore = string.Format("{0:00}", span.Minutes);
            valore += ":" + string.Format("{0:00}", span.Seconds);
            valore += "." + string.Format("{0:000}", span.Milliseconds);
            return valore;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
