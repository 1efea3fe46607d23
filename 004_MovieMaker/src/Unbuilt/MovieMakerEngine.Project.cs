namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {              
        public async Task<ImageStream> ExtractSingleClipFrame(TimeSpan position, int maxWidth, int maxHeight)
        {
            var bitmapImage = await ExtractSlideFrameAsync(position, maxWidth, maxHeight);
            Windows.UI.Xaml.Media.Imaging.BitmapImage wrappedBitmap = (Windows.UI.Xaml.Media.Imaging.BitmapImage)bitmapImage;

            // Clips are in timeline order, so the last one whose start is at or before the
            // position is the one playing there; null if the position comes before every clip.
            var clips = m_composition.Clips.Where(x => x.StartTimeInComposition <= position);
            Windows.Media.Editing.MediaClip currentClip = (clips != null && clips.Count() > 0) ? clips.Last() : null;

            int scaledWidth = 0, scaledHeight = 0;
            string aspectRatio = GetStoredAspectRatioFromClip(currentClip);
            if (string.IsNullOrEmpty(aspectRatio))
            {
                scaledWidth = MaxMovieWidth;
                scaledHeight = MaxMovieHeight;
            }
            else
            {
                // The stored ratio is read as "width:height"; a value with no ':' or with
                // non-numeric parts throws here.
                string[] parts = aspectRatio.Split(':');
                double width = Convert.ToDouble(parts[0]);
                double height = Convert.ToDouble(parts[1]);
                double ratio = width / height;
                // if landscape
                if (ratio > 1)
                {
                    scaledWidth = MaxMovieWidth;
                    // Landscape keeps the full width and derives the height from the ratio, e.g.
                    // "16:9" with a width of 1280 gives 1280 / 1.777… = 720.
                    scaledHeight = (int)(MaxMovieWidth / ratio);
                }
                else // portrait
                {
                    // Portrait and square ratios (ratio <= 1) use the full movie box without
                    // scaling.
                    scaledWidth = MaxMovieWidth;
                    scaledHeight = MaxMovieHeight;
                }
            }
            return await CreateImageStreamFromBitmapImage(wrappedBitmap, backgroundColor, scaledWidth, scaledHeight);
        }        
    }
}
