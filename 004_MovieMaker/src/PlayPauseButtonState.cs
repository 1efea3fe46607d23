/*
 * Two button states: Play is zero and the default, and Pause is one.
 */
namespace MovieMaker
{
    public enum PlayPauseButtonState
    {
        Play = 0,
        Pause = 1,
    }
}
