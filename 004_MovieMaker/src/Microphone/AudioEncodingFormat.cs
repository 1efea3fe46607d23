/*
 * Holds a nested enum naming four audio encoding output formats.
 */
namespace MovieMaker.Microphone
{
    class AudioEncodingFormat
    {
        public enum AudioEncodingFormatEnum
        {
            Mp3,
            Mp4,
            Avi,
            Wma
        }
    }
}
