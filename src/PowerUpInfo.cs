/*
 * Lists the four pickup power-up types, closed by a Count of 4, and the super power choices, where
 * None comes ahead of effects such as nudges, jumps, blasts and spins.
 */
using GarageGames.Torque.Core;

namespace NsMinigolf
{
    public enum PowerUpType
    {
        SuperJump,
        SuperBoost,
        SuperStop,
        SuperGrow,
        Count
    }
    public enum SuperPower
    {
        /// <summary>
        /// None is 0, so a default-initialized SuperPower field means no power.
        /// </summary>
        None,
        StickyIce,
        LavaSafe,
        NoFriction,
        NoBounce,
        AntisocialBall,
        CupAttract,
        SuperCupAttract,
        ZotBall,
        NudgeLeft,
        NudgeRight,
        NudgeForward,
        NudgeBackwards,
        NudgeUpwards,
        JumpLeft,
        JumpRight,
        JumpForwards,
        JumpBackwards,
        BlastLeft,
        BlastRight,
        BlastForward,
        BlastBackwards,
        BlastUpwards,
        SuperBackspin,
        SuperBackLeftspin,
        SuperBackRightspin,
        SuperLeftspin,
        SuperRightspin,
        ExplosiveBackspin,
        ExplosiveBackLeftspin,
        ExplosiveBackRightspin,
        ExplosiveLeftspin,
        ExplosiveRightspin,
        ImmediateStop
    }
}
