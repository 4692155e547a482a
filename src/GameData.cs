using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;

namespace NsMinigolf
{
    /// <summary>
    /// Contains information about a single player
    /// </summary>
    public struct PlayerInformation
    {
        /// <summary>
        /// This is a struct, so copies do not share changes to id or name.
        /// </summary>
        public PlayerInformation(
            int id_,
            string name_
            )
        {
            id = id_;
            name = name_;
        }
        public int id;
        public string name;
    }

    /// <summary>
    /// Contains information about a ball skin
    /// </summary>
    public struct BallSkinInformation
    {
        public BallSkinInformation(
            int id_,
            string materialName_,
            SuperPower superPower_,
            bool locked_
            )
        {
            // superPower is stored exactly as given. Whether the skin is locked is only recorded
            // here, not enforced.
            id = id_;
            materialName = materialName_;
            superPower = superPower_;
            locked = locked_;
        }
        public int id;
        public string materialName;
        public SuperPower superPower;
        public bool locked;
    }

    /// <summary>
    /// Contains information about a single hole
    /// </summary>
    public struct HoleInformation
    {
        /// <summary>
        /// Each game mode has its own par value.
        /// </summary>
        public int GetPar(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.Normal:
                    return parStrokes;
                case GameMode.Race:
                    return parRace;
                case GameMode.Safari:
                    return parSafari;
                case GameMode.SafariRace:
                    return parSafariRace;
            }
            // A mode not listed above returns -1 rather than a par value.
            return -1;
        }
        public string GetParString(GameMode mode)
        {
            // A -1 from GetPar is passed to FormatScore unchanged.
            return GameData.FormatScore(GetPar(mode), mode, false);
        }
        public int number;
        public string name;
        public string description;
        public string artist;
        public HoleStyle holeStyle;
        public string music;
        public int parStrokes;
        public int parRace;
        public int parSafari;
        public int parSafariRace;
        public HelpfulHint hint;
    }
}
