using System;

namespace NsMinigolf
{
    public enum PopupAppearance
    {
        None = 0,
        FromBottom = 1,
        FromLeft = 2,
        FromTop = 3,
        FromRight = 4,
        Diagonal = 5,
        FromCorners = 6,
        CircleIn = 7,
        /// <summary>
        /// Count sentinel placed before Random, so picking a random appearance can draw from the
        /// values below Count.
        /// </summary>
        Count = 8,
        Random = 9
    }

    public enum PopupShow
    {
        /// <summary>
        /// Powers of two above Steady, so the flags can be combined; LetterCos is the exception, at
        /// 2.
        /// </summary>
        Steady = 0,
        LetterSin = 1,
        LetterCos = 2,
        WordSin = 4,
        WordCos = 8,
        AlwaysShow = 16,
        /// <summary>
        /// Names the game managers use for styles this popup draws as Steady.
        /// </summary>
        Smooth = Steady,
        LetterLinear = Steady,
        Timer = Steady,
        BlackOutBackground = Steady
    }
}
