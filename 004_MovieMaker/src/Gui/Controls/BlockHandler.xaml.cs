using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace MovieMaker.Gui.Controls
{
    /// <summary>
    /// One block of the timeline: a clip on the clip bar or a background track on the track bar.
    /// Its colour tells the media type, a border marks it selected, a bar under it marks it as
    /// the current one. Tag holds the composition index of the clip or track it stands for.
    /// </summary>
    public sealed partial class BlockHandler : UserControl
    {
        public static readonly DependencyProperty WaveformProperty =
            DependencyProperty.Register("Waveform", typeof(ImageSource), typeof(BlockHandler), new PropertyMetadata(null, OnWaveformChanged));

        /// <summary>
        /// The waveform image drawn over the block (track blocks); it can be bound.
        /// </summary>
        public ImageSource Waveform
        {
            get { return (ImageSource)GetValue(WaveformProperty); }
            set { SetValue(WaveformProperty, value); }
        }

        private static void OnWaveformChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BlockHandler)d).ImageWaveform.Source = (ImageSource)e.NewValue;
        }

        private MediaTypeEnum clipType = MediaTypeEnum.Undefined;
        public MediaTypeEnum ClipType
        {
            get { return clipType; }
            set
            {
                clipType = value;
                BorderBlock.Background = new SolidColorBrush(GetTypeColor(value));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                BorderBlock.BorderBrush = new SolidColorBrush(value ? Colors.White : Colors.Transparent);
            }
        }

        private bool isCurrent;
        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                isCurrent = value;
                RectangleCurrent.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public BlockHandler()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows or hides the progress ring, e.g. while the waveform is being rendered.
        /// </summary>
        public void ShowProgress(bool show)
        {
            ProgressRingBlock.IsActive = show;
            ProgressRingBlock.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private static Color GetTypeColor(MediaTypeEnum type)
        {
            switch (type)
            {
                case MediaTypeEnum.Image:
                    return Colors.DarkOrange;
                case MediaTypeEnum.Title:
                    return Colors.MediumPurple;
                case MediaTypeEnum.ClipTransition:
                    return Colors.Gray;
                case MediaTypeEnum.BlackVideo:
                    return Colors.Black;
                case MediaTypeEnum.Track:
                case MediaTypeEnum.Audio:
                case MediaTypeEnum.TrackTransition:
                    return Colors.SeaGreen;
                case MediaTypeEnum.Voice:
                    return Colors.IndianRed;
                case MediaTypeEnum.DetachedAudio:
                    return Colors.Teal;
                default:
                    return Colors.SteelBlue;
            }
        }
    }
}
