/*
 * Numbers the image filter choices from None at zero up to Eighties at 37. Each value is set
 * explicitly, so a member keeps its number even if the list is reordered.
 */
namespace MovieMaker
{
    public enum LumiaFilters
    {
        /// <summary>
        /// None is zero, so an unset LumiaFilters value selects no filter.
        /// </summary>
        None = 0,
        Antique = 1,
        Enhance = 2,
        Auto = 3,
        Blur = 4,
        Brightness = 5,
        Cartoon = 6,
        AdjustR = 7,
        AdjustG = 8,
        AdjustB = 9,
        Colorize = 10,
        Contrast = 11,
        Despeckle = 12,
        Emboss = 13,
        Exposure = 14,
        Fog = 15,
        Foundation = 16,
        Flip = 17,
        Grayscale = 18,
        Levels = 19,
        Lomo = 20,
        MagicPen = 21,
        Milky = 22,
        Mirror = 23,
        Moon = 24,
        Negative = 25,
        Oily = 26,
        Paint = 27,
        Posterize = 28,
        Sepia = 29,
        Solarize = 30,
        Sketch = 31,
        Warp = 32,
        Watercolor = 33,
        TempTint = 34,
        Whiteboard = 35,
        CarShow = 36,
        Eighties = 37,
    }
}
