/*
 * Defines player control bit flags and the three special buttons.
 */
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework.GamerServices;

namespace NsMinigolf
{
    public enum PlayerControl
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 4,
        Four = 8,
        /// <summary>
        /// All is 15, the OR of One through Four.
        /// </summary>
        All = 15
    }

    public enum SpecialButton
    {
        Start, //Match options
        LT,    //Gamer info
        RT     //Signin
    }
}
