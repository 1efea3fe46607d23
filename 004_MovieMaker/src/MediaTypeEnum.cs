/*
 * Tags kinds of media, such as images, video, audio, transitions and titles; Undefined is zero and
 * the default.
 */
namespace MovieMaker
{
    public enum MediaTypeEnum
    {
        Undefined = 0,
        Image = 1,
        Video = 2,
        Track = 3,
        ClipTransition = 4,
        TrackTransition = 5,
        Title = 6,
        BlackVideo = 7,
        Voice = 8,
        DetachedAudio = 9,
        Audio = 10
    }
}
