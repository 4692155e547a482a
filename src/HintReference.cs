namespace NsMinigolf
{
    /// <summary>
    /// An enumeration used to conviently select different types of hints. Used by other enums.
    /// </summary>
    public enum HintReference
    {
        PositionBall,
        AimingPutting,
        HelpfulHints,
        Locked,
        InGameOptions,
        NewCourse,
        SuperPowerMM,
        SuperPowerName1,
        SuperPowerName2
    }
}
