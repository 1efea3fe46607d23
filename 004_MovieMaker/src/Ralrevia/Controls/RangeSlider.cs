using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Ralrevia.Controls
{
    /// <summary>
    /// A slider with two thumbs that selects the range ValueStart..ValueEnd between Minimum and
    /// Maximum. Bounds tells which part is highlighted: the range between the thumbs (Enclosing)
    /// or the two parts outside them (Inside). ValueChanged is raised when the user drags a thumb;
    /// values set from code raise nothing.
    /// </summary>
    public sealed class RangeSlider : UserControl
    {
        public enum BoundsType
        {
            Enclosing,
            Inside
        }

        public sealed class RangeDoubleValueChangedEventArgs : EventArgs
        {
            public RangeDoubleValueChangedEventArgs(double oldValueStart, double newValueStart, double oldValueEnd, double newValueEnd)
            {
                OldValueStart = oldValueStart;
                NewValueStart = newValueStart;
                OldValueEnd = oldValueEnd;
                NewValueEnd = newValueEnd;
            }

            public double OldValueStart { get; private set; }
            public double NewValueStart { get; private set; }
            public double OldValueEnd { get; private set; }
            public double NewValueEnd { get; private set; }
        }

        private const double ThumbWidth = 24;
        private const double TrackHeight = 6;

        private readonly Canvas canvas = new Canvas();
        private readonly Rectangle track = new Rectangle();
        private readonly Rectangle rangeBefore = new Rectangle();
        private readonly Rectangle rangeBetween = new Rectangle();
        private readonly Rectangle rangeAfter = new Rectangle();
        private readonly Thumb thumbStart = new Thumb();
        private readonly Thumb thumbEnd = new Thumb();

        private double minimum;
        private double maximum;
        private double valueStart;
        private double valueEnd;
        private BoundsType bounds = BoundsType.Enclosing;
        private bool isLeftThumbSelected;
        private double dragPosition;

        public event EventHandler<RangeDoubleValueChangedEventArgs> ValueChanged;

        public RangeSlider()
        {
            Height = 40;
            Brush trackBrush = new SolidColorBrush(Colors.Gray);
            Brush rangeBrush = new SolidColorBrush(Colors.DodgerBlue);
            track.Fill = trackBrush;
            rangeBefore.Fill = rangeBrush;
            rangeBetween.Fill = rangeBrush;
            rangeAfter.Fill = rangeBrush;
            foreach (Rectangle r in new[] { track, rangeBefore, rangeBetween, rangeAfter })
            {
                r.Height = TrackHeight;
                canvas.Children.Add(r);
            }
            foreach (Thumb t in new[] { thumbStart, thumbEnd })
            {
                t.Width = ThumbWidth;
                canvas.Children.Add(t);
            }

            // Starting from the thumb's current pixel position lets each DragDelta add up to an
            // absolute position, so rounding does not build up over a long drag.
            thumbStart.DragStarted += (s, e) => { IsLeftThumbSelected = true; dragPosition = ToPosition(valueStart); };
            thumbEnd.DragStarted += (s, e) => { IsLeftThumbSelected = false; dragPosition = ToPosition(valueEnd); };
            thumbStart.DragDelta += (s, e) => Drag(true, e.HorizontalChange);
            thumbEnd.DragDelta += (s, e) => Drag(false, e.HorizontalChange);

            // The start thumb is shown as selected before any drag.
            IsLeftThumbSelected = true;
            Content = canvas;
            // Positions depend on ActualWidth, so every resize places the parts again.
            SizeChanged += (s, e) => UpdateParts();
        }

        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                if (maximum < minimum) maximum = minimum;
                // Running the value setters again clamps both values into the new range and keeps
                // start ≤ end.
                ValueStart = valueStart;
                ValueEnd = valueEnd;
                UpdateParts();
            }
        }

        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                if (minimum > maximum) minimum = maximum;
                ValueEnd = valueEnd;
                ValueStart = valueStart;
                UpdateParts();
            }
        }

        /// <summary>
        /// Kept between Minimum and Maximum; a start past the end moves the end along with it.
        /// </summary>
        public double ValueStart
        {
            get { return valueStart; }
            set
            {
                valueStart = Math.Min(Math.Max(value, minimum), maximum);
                if (valueEnd < valueStart) valueEnd = valueStart;
                UpdateParts();
            }
        }

        /// <summary>
        /// Kept between Minimum and Maximum; an end before the start moves the start along with it.
        /// </summary>
        public double ValueEnd
        {
            get { return valueEnd; }
            set
            {
                valueEnd = Math.Min(Math.Max(value, minimum), maximum);
                if (valueStart > valueEnd) valueStart = valueEnd;
                UpdateParts();
            }
        }

        public BoundsType Bounds
        {
            get { return bounds; }
            set
            {
                bounds = value;
                UpdateParts();
            }
        }

        /// <summary>
        /// The thumb the user last took (or the code chose): the left one for the start, the right
        /// one for the end.
        /// </summary>
        public bool IsLeftThumbSelected
        {
            get { return isLeftThumbSelected; }
            set
            {
                isLeftThumbSelected = value;
                thumbStart.Opacity = value ? 1.0 : 0.6;
                thumbEnd.Opacity = value ? 0.6 : 1.0;
            }
        }

        /// <summary>
        /// A thumb's centre travels half a thumb in from each edge, so the track is one thumb
        /// narrower than the control. For example, ActualWidth 224 gives 200; with Minimum 0 and
        /// Maximum 10, value 5 sits at 100 and its centre at 112.
        /// </summary>
        private double TrackWidth
        {
            get { return Math.Max(ActualWidth - ThumbWidth, 0); }
        }

        private double ToPosition(double value)
        {
            // An empty range has no scale, so every value maps to the left end instead of dividing
            // by zero.
            if (maximum <= minimum)
                return 0;
            return (value - minimum) / (maximum - minimum) * TrackWidth;
        }

        private double ToValue(double position)
        {
            // Before layout, or when the control is narrower than a thumb, every position maps to
            // Minimum.
            if (TrackWidth <= 0)
                return minimum;
            return minimum + position / TrackWidth * (maximum - minimum);
        }

        /// <summary>
        /// A thumb stops at the other thumb and at the ends of the track.
        /// </summary>
        private void Drag(bool start, double change)
        {
            double oldStart = valueStart;
            double oldEnd = valueEnd;
            // dragPosition keeps the raw pixel sum of the drag, even past a stop. When the finger
            // goes beyond the other thumb, this thumb waits there and moves again only once the
            // finger comes back to that point.
            dragPosition += change;
            double value = ToValue(dragPosition);
            if (start)
                valueStart = Math.Min(Math.Max(value, minimum), valueEnd);
            else
                valueEnd = Math.Min(Math.Max(value, valueStart), maximum);
            UpdateParts();

            // Raised only when a value really moved, e.g. not while a thumb is held against a
            // stop.
            if ((oldStart != valueStart || oldEnd != valueEnd) && ValueChanged != null)
                ValueChanged(this, new RangeDoubleValueChangedEventArgs(oldStart, valueStart, oldEnd, valueEnd));
        }

        private void UpdateParts()
        {
            // Height is NaN when left to layout; the arranged height is then used.
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            double trackTop = (height - TrackHeight) / 2;
            double start = ToPosition(valueStart) + ThumbWidth / 2;
            double end = ToPosition(valueEnd) + ThumbWidth / 2;

            Place(track, ThumbWidth / 2, TrackWidth, trackTop);
            Place(rangeBefore, ThumbWidth / 2, start - ThumbWidth / 2, trackTop);
            Place(rangeBetween, start, end - start, trackTop);
            Place(rangeAfter, end, TrackWidth + ThumbWidth / 2 - end, trackTop);
            // Enclosing highlights between the thumbs; Inside highlights before and after them.
            rangeBetween.Visibility = bounds == BoundsType.Enclosing ? Visibility.Visible : Visibility.Collapsed;
            rangeBefore.Visibility = bounds == BoundsType.Inside ? Visibility.Visible : Visibility.Collapsed;
            rangeAfter.Visibility = rangeBefore.Visibility;

            thumbStart.Height = height;
            thumbEnd.Height = height;
            Canvas.SetLeft(thumbStart, start - ThumbWidth / 2);
            Canvas.SetLeft(thumbEnd, end - ThumbWidth / 2);
        }

        private static void Place(Rectangle part, double left, double width, double top)
        {
            // A computed width can drop below zero, e.g. when TrackWidth is 0; it is held at 0, so
            // the part shows nothing.
            part.Width = Math.Max(width, 0);
            Canvas.SetLeft(part, left);
            Canvas.SetTop(part, top);
        }
    }
}
