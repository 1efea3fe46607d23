/*
 * Describes one way to pay for content as a bindable model, and converts a payment type into an
 * icon for XAML bindings. PaymentModel raises PropertyChanged with the property name on every set.
 * PaymentTypeToImageConverter maps each of the four PaymentType values to a bundled asset image.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace MovieMaker.Models
{
    public class PaymentModel : INotifyPropertyChanged
    {
        #region Properties

        public enum PaymentType { Store, Fortumo, UnlockCode, SlotMachine};

        private PaymentType type;
        public PaymentType Type
        {
            get { return type; }
            set { type = value; RaisePropertyChanged("Type"); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; RaisePropertyChanged("Description"); }
        }

        #endregion

        public PaymentModel(PaymentModel.PaymentType type, string title, string description = "")
        {
            Type = type;
            Title = title;
            // An empty description is skipped, so Description stays null rather than empty, and no
            // change event is raised for it.
            if (description != String.Empty)
                Description = description;
        }

        #region Implemintation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local first, so one unsubscribing between the check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }

    /// <summary>
    /// Each call creates a new BitmapImage from an ms-appx asset URI, so items of the same type do
    /// not share one image instance.
    /// </summary>
    class PaymentTypeToImageConverter : Windows.UI.Xaml.Data.IValueConverter
    {
        object Windows.UI.Xaml.Data.IValueConverter.Convert(object value, Type targetType, object parameter, string language)
        {
            // The value is expected to be a boxed PaymentType; a null value throws on this
            // unboxing cast.
            PaymentModel.PaymentType type = (PaymentModel.PaymentType)value;
            switch (type)
            {
                case PaymentModel.PaymentType.Store:
                    return new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/Store_icon.png"));
                case PaymentModel.PaymentType.Fortumo:
                    return new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/fortumo_logo.png"));
                case PaymentModel.PaymentType.UnlockCode:
                    return new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/Unlock Code.png"));
                case PaymentModel.PaymentType.SlotMachine:
                    return new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/slot.png"));
            }
            // This is reached only for values outside the four named members, such as
            // (PaymentType)7, and leaves the bound image empty.
            return null;
        }

        object Windows.UI.Xaml.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
