/*
 * Declares the game's status, play mode, course section and hole style enums; three of them end in
 * a Count entry.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
namespace NsMinigolf
{
    public enum GameStatus
    {
        Inactive,
        FlybyMode,
        PlayerTurn
    }
    public enum GameMode
    {
        Normal,
        Race,
        Safari,
        SafariRace,
        /// <summary>
        /// Count is 4, the number of real modes, since values start at 0.
        /// </summary>
        Count
    }
    public enum CourseMode
    {
        Full,
        FrontNine,
        BackNine,
        Single,
        Count
    }
    public enum HoleStyle
    {
        GoldenHills,
        LavaIslands,
        SnowyFields,
        Count
    }
}
