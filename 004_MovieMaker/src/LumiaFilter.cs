/*
 * Renders JPEG image buffers through Lumia Imaging filters, chosen either by a name string or
 * passed in directly. The name-based ApplyFilter looks the name up in an instance cache and, on a
 * miss, builds the filter with the static CreateFilter factory and stores it, so later calls with
 * the same name reuse one filter object. Both ApplyFilter overloads wrap the input as a JPEG
 * source, feed it through a FilterEffect into a JpegRenderer and return the rendered buffer; any
 * exception makes them return the input buffer unchanged.
 */
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Transforms;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;

namespace MovieMaker
{
    public class LumiaFilter
    {
        #region Private fields

        /// <summary>
        /// Cache keyed by the exact, case-sensitive name passed to ApplyFilter; entries are added
        /// on first use and never removed, and whatever CreateFilter returns is stored.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, IFilter> filters = new System.Collections.Generic.Dictionary<string, IFilter>();

        #endregion Private fields

        #region Public Methods and Operators

        /// <summary>
        /// Returns a filtered JPEG buffer, or bmpSource itself when the name is "none" or when
        /// anything fails.
        /// </summary>
        public async Task<IBuffer> ApplyFilter(IBuffer bmpSource, Size size, string filterName = "Antique")
        {
            try
            {
                // Only this check ignores case ("None" and "NONE" also skip filtering); the cache
                // lookup and CreateFilter match names exactly. A null name throws here and ends in
                // the catch, returning the input.
                if (filterName.ToLower() == "none")
                    return bmpSource;

                IBuffer newSource = null;

                IFilter filter;
                // On the first call for a name the filter is created and cached; a later call with
                // "Sepia" reuses the same SepiaFilter instance.
                if (!filters.TryGetValue(filterName, out filter))
                {
                    filter = CreateFilter(filterName);
                    filters.Add(filterName, filter);
                }

                // The input must be JPEG-encoded data; source, effect and renderer are disposed
                // when the block ends, after the render has been awaited.
                using (var imageSource = new BufferImageSource(bmpSource, ImageFormat.Jpeg))
                using (FilterEffect effectOne = new FilterEffect(imageSource) { Filters = new[] { filter }, })
                using (var jpegRenderer = new JpegRenderer(effectOne))
                {
                    // A Size with Height 0 leaves the renderer's size unset, keeping its default
                    // output size.
                    if (size.Height != 0)
                        jpegRenderer.Size = size;

                    var buffer = await jpegRenderer.RenderAsync();
                    newSource = buffer;
                }

                return newSource;
            }
            catch (System.Exception ex)
            {
                // The caller gets the unfiltered input and cannot tell it apart from a successful
                // render.
                return bmpSource;
            }
        }


        /// <summary>
        /// Same render pipeline with a caller-supplied filter: nothing is cached, no output size is
        /// set and there is no "none" shortcut.
        /// </summary>
        public async Task<IBuffer> ApplyFilter(IBuffer bmpSource, IFilter filter)
        {
            try
            {
                IBuffer newSource = null;

                using (var imageSource = new BufferImageSource(bmpSource, ImageFormat.Jpeg))
                using (FilterEffect effectOne = new FilterEffect(imageSource) { Filters = new[] { filter }, })
                using (var jpegRenderer = new JpegRenderer(effectOne))
                {
                    var buffer = await jpegRenderer.RenderAsync();
                    newSource = buffer;
                }

                return newSource;
            }
            catch (System.Exception ex)
            {
                return bmpSource;
            }
        }


        /// <summary>
        /// Maps a case-sensitive name to a new filter with fixed parameters; each call builds a
        /// fresh object. Unlisted names and constructor failures both yield null.
        /// </summary>
        public static IFilter CreateFilter(string filterName)
        {
            try
            {
                switch (filterName)
                {
                    case "Antique":
                        return new AntiqueFilter();
                    case "Enhance":
                        return new AutoEnhanceFilter() { IsContrastAndBrightnessEnhancementEnabled = true, IsLocalBoostEnhancementEnabled = true };
                    case "Auto":
                        return new AutoLevelsFilter();
                    case "Blur":
                        return new BlurFilter();
                    case "Brightness":
                        return new BrightnessFilter();
                    case "Cartoon":
                        return new CartoonFilter();

                    // Each AdjustX variant passes 1 for one colour channel and 0 for the other
                    // two.
                    case "AdjustR":
                        return new ColorAdjustFilter(1, 0, 0);
                    case "AdjustG":
                        return new ColorAdjustFilter(0, 1, 0);
                    case "AdjustB":
                        return new ColorAdjustFilter(0, 0, 1);

                    case "Colorize":
                        return new ColorBoostFilter(3);
                    case "Contrast":
                        return new ContrastFilter(0.8f);
                    case "Despeckle":
                        return new DespeckleFilter(DespeckleLevel.High);
                    case "Emboss":
                        return new EmbossFilter(1);
                    case "Exposure":
                        return new ExposureFilter(ExposureMode.Natural, 0.9f);
                    case "Fog":
                        return new FogFilter();
                    case "Foundation":
                        return new FoundationFilter();
                    case "Flip":
                        return new FlipFilter(FlipMode.Both);
                    case "Grayscale":
                        return new GrayscaleFilter();
                    case "HueSat":
                        return new HueSaturationFilter(228, 228);
                    case "Levels":
                        return new LevelsFilter(0.7f, 0.2f, 0.4f);
                    case "Boost":
                        return new LocalBoostFilter(10, 10, 10, 10);
                    case "Lomo":
                        return new LomoFilter(0.5, 0.75, LomoVignetting.Medium, LomoStyle.Neutral);
                    case "LomoHipster":
                        return new LomoFilter(0.5, 0.3f, LomoVignetting.Medium, LomoStyle.Yellow);
                    case "MagicPen":
                        return new MagicPenFilter();
                    case "Milky":
                        return new MilkyFilter();
                    case "Mirror":
                        return new MirrorFilter();
                    // Red, Green and Blue differ only in the colour passed to MonoColorFilter; all
                    // share the second argument 64.
                    case "Red":
                        return new MonoColorFilter(new Color { R = 255, G = 0, B = 0 }, 64);
                    case "Green":
                        return new MonoColorFilter(new Color { R = 0, G = 255, B = 0 }, 64);
                    case "Blue":
                        return new MonoColorFilter(new Color { R = 0, G = 0, B = 255 }, 64);
                    case "Moon":
                        return new MoonlightFilter();
                    case "Negative":
                        return new NegativeFilter();
                    case "Oily":
                        return new OilyFilter();
                    case "Paint":
                        return new PaintFilter();
                    case "Posterize":
                        return new PosterizeFilter();
                    case "Sepia":
                        return new SepiaFilter();
                    case "Sharpness":
                        return new SharpnessFilter(14);
                    case "Solarize":
                        return new SolarizeFilter(0.5);
                    case "Sketch":
                        return new SketchFilter(SketchMode.Gray);
                    case "Stamp":
                        return new StampFilter(0, 100);
                    case "Vignetting":
                        return new VignettingFilter();
                    case "Warp":
                        return new WarpFilter(WarpEffect.Twister, 0.3f);
                    case "Watercolor":
                        return new WatercolorFilter(0.8f, 0.5);
                    case "TempTint":
                        return new TemperatureAndTintFilter(0.8f, 0.5);
                    case "Whiteboard":
                        return new WhiteboardEnhancementFilter();

                    // Same as "Lomo" but with high vignetting and 0.8 instead of 0.75 as the
                    // second argument.
                    case "CarShow":
                        return new LomoFilter(0.5, 0.8, LomoVignetting.High, LomoStyle.Neutral);
                    // Builds exactly the same gray SketchFilter as "Sketch".
                    case "Eighties":
                        return new SketchFilter(SketchMode.Gray);
                    default:
                        return null;
                }
            }
            catch (System.Exception)
            {
               return null;
            }
        }

        #endregion Public Methods and Operators
    }
}
