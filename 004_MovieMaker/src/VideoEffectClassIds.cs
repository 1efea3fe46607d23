/*
 * Numbers eleven video effect kinds from one to eleven and keeps zero for Undefined, so an unset
 * value names no effect.
 */
using Windows.Foundation.Collections;

namespace MovieMaker
{
    public enum VideoEffectClassIds
    {
        Undefined = 0,
        GreyEffect = 1,
        SlowMotionEffect = 2,
        InvertEffect = 3,
        PolarEffect = 4,
        SepiaEffect = 5,
        BrightEffect = 6,
        LeftShadowEffect = 7,
        BlueContrastEffect = 8,
        EdgeEffect = 9,
        ToonEffect = 10,
        TwirlEffect = 11,
    }
}
