/*
 * Holds the look of a title card (background brush or image, font size, font family and text
 * brush) as observable state. Each setter stores its value, then raises PropertyChanged with the
 * property's name so bound views refresh. The constructor calls Reset, which sets defaults through
 * those setters.
 */
using System.ComponentModel;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace MovieMaker.Models
{
    public class TitleModel : INotifyPropertyChanged
    {
        public Brush BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                // The event fires even when the new value equals the old one, and the name string
                // must match the property exactly.
                OnPropertyChanged("BackgroundColor");
            }
        }
        public ImageSource BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                backgroundImage = value;
                OnPropertyChanged("BackgroundImage");
            }
        }
        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }
        public FontFamily FontFamily
        {
            get { return fontFamily; }
            set
            {
                fontFamily = value;
                OnPropertyChanged("FontFamily");
            }
        }
        public Brush Foreground
        {
            get { return foreground; }
            set
            {
                foreground = value;
                OnPropertyChanged("Foreground");
            }
        }
        private Brush backgroundColor;
        private ImageSource backgroundImage;
        private double fontSize;
        private FontFamily fontFamily;
        private Brush foreground;

        public TitleModel()
        {
            Reset();
        }

        /// <summary>
        /// Defaults are a black background, no image, and size 100 white Segoe UI text; each
        /// assignment raises its own event, five in all.
        /// </summary>
        public void Reset()
        {
            BackgroundColor = new SolidColorBrush(Colors.Black);
            BackgroundImage = null;
            FontSize = 100d;
            FontFamily = new FontFamily("Segoe UI");
            Foreground = new SolidColorBrush(Colors.White);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from leaving a null to invoke.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
