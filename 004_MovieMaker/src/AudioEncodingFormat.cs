/*
 * Lists four audio encoding formats; MP3 is zero, so it is the default.
 */
namespace MovieMaker
{
    public enum AudioEncodingFormat
    {
        MP3 = 0,
        M4A = 1,
        WAV = 2,
        WMA = 3,
    }
}
