/*
 * Numbers five symbol choices explicitly from zero; WinSpecial is the default.
 */
namespace MovieMaker
{
    public enum Symbols
    {
        WinSpecial = 0,
        Normal2 = 1,
        Normal3 = 2,
        Normal4 = 3,
        Normal5 = 4,
    }
}
