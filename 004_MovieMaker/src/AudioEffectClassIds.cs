/*
 * Numbers audio effect kinds; zero, the default value, is Undefined.
 */
using Windows.Foundation.Collections;

namespace MovieMaker
{
    public enum AudioEffectClassIds
    {
        Undefined = 0,
        FadeEffect = 1,
    }
}
