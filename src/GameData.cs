/*
 * Loads and holds the game's catalogue data: course settings parsed from a course.mgb text file in
 * each folder under data/courses, plus fixed tables of player slots, ball skins, super powers and
 * helpful hints. BuildCourseList creates the shared course list, so it must run before FindCourse,
 * FindHole or UnlockCourses. For each course folder it reads course-level keys, then one block per
 * hole into HoleInformation structs, then clones template materials under that folder; at the end
 * it sorts all courses by id. FormatScore turns stroke counts or race times into display text, and
 * HoleInformation uses it for par strings. The Unlock methods clear lock flags in place in the
 * shared tables.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
    /// <summary>
    /// Contains information about a single player
    /// </summary>
    public struct PlayerInformation
    {
        /// <summary>
        /// Plain value type, so a copy read out of PlayerList is independent of the array element
        /// it came from.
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
        /// <summary>
        /// Because this is a struct, changing locked on a local copy leaves BallSkinList untouched;
        /// UnlockBalls writes through the array index instead.
        /// </summary>
        public BallSkinInformation(
            int id_,
            string materialName_,
            SuperPower superPower_,
            bool locked_
            )
        {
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
        /// Maps a game mode to the par field read from the hole's block in course.mgb; any mode not
        /// listed here yields -1.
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
            return -1;
        }
        /// <summary>
        /// Formats the par without a sign, so Normal and Safari show a plain count and the race
        /// modes show a time such as 1:05.43.
        /// </summary>
        public string GetParString(GameMode mode)
        {
            return GameData.FormatScore(GetPar(mode), mode, false);
        }
        /// <summary>
        /// One-based hole number from the holeNumber key; BuildCourseList stores the hole at index
        /// number - 1 of the course's holes list.
        /// </summary>
        public int number;
        public string name;
        public string description;
        public string artist;
        /// <summary>
        /// Parsed case-insensitively, by enum name, from the hole's style key.
        /// </summary>
        public HoleStyle holeStyle;
        public string music;
        /// <summary>
        /// The four par values stay 0 when their keys are missing from the hole block.
        /// </summary>
        public int parStrokes;
        public int parRace;
        public int parSafari;
        public int parSafariRace;
        /// <summary>
        /// Left at its default unless the hole block has at least one hints line.
        /// </summary>
        public HelpfulHint hint;
    }
}

namespace NsMinigolf
{
    /// <summary>
    /// Every member is static; the course list stays null until BuildCourseList has run.
    /// </summary>
    public class GameData
    {
        /// <summary>
        /// Returns the array itself, so every caller sees and can change the same elements.
        /// </summary>
        public static PlayerInformation[] PlayerList
        {
            get { return _playerList; }
        }
        /// <summary>
        /// Matches the 42 entries, ids 0 to 41, in _ballSkin; nothing here checks the two against
        /// each other.
        /// </summary>
        public const int BallSkinCount = 42;
        /// <summary>
        /// Returns the shared array; UnlockBalls changes locked on these same elements.
        /// </summary>
        public static BallSkinInformation[] BallSkinList
        {
            get { return _ballSkin; }
        }
        public static SuperPowerData[] SuperPowerList
        {
            get { return _superPower; }
        }
        public static HelpfulHint[] HelpfulHintList
        {
            get { return _helpfulHints; }
        }
        /// <summary>
        /// Null until BuildCourseList has run; after that, sorted by ascending course id.
        /// </summary>
        public static List<CourseInformation> CourseList
        {
            get { return _courseList; }
        }
        /// <summary>
        /// Rebuilds the list from scratch on each call. Every subdirectory of data/courses under
        /// the content root that holds a course.mgb file becomes one CourseInformation, and folders
        /// without that file are skipped. Errors from int.Parse, float.Parse or Enum.Parse are not
        /// caught, so one bad value stops the whole build.
        /// </summary>
        public static void BuildCourseList()
        {
            // The folder strings built from this path keep backslash separators, as the game's
            // other paths do.
            System.IO.DirectoryInfo coursesDI = new System.IO.DirectoryInfo(System.IO.Path.Combine(((Microsoft.Xna.Framework.Game)Game.Instance).Content.RootDirectory, "data", "courses"));
            System.IO.DirectoryInfo[] courseDI = coursesDI.GetDirectories();
            _courseList = new List<CourseInformation>();

            foreach (System.IO.DirectoryInfo directory in courseDI)
            {
                System.IO.FileInfo[] courseInfoFileArray = directory.GetFiles("course.mgb");
                if (courseInfoFileArray.Length < 1)
                    continue;

                // Load the course data file
                System.IO.FileStream courseInfoFileStream = courseInfoFileArray[0].Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                // The whole file is read into one buffer and decoded as ASCII, so any byte above
                // 127 becomes '?'.
                byte[] courseDataBytes = new byte[courseInfoFileStream.Length];
                courseInfoFileStream.Read(courseDataBytes, 0, (int)courseInfoFileStream.Length);
                courseInfoFileStream.Close();

                string courseInfoFileString = Encoding.ASCII.GetString(courseDataBytes, 0, courseDataBytes.Length);
                CourseInformation newCourse = new CourseInformation();

                // Keep only the part of the course directory starting at data\courses\
                int startIndex = courseInfoFileArray[0].DirectoryName.Replace('/', '\\').IndexOf("data\\courses\\");
                // Example: a directory name ending in Content/data/courses/c1 becomes
                // data\courses\c1 once slashes are turned into backslashes. This folder string is
                // the prefix for hint image names and for cloned material mappings.
                newCourse.folder = courseInfoFileArray[0].DirectoryName.Replace('/', '\\').Substring(startIndex);

                // Parser state. holeInfo collects the current hole block, hintArray collects its
                // five hint fields and hintIndex is the next hint slot. hasHoleData turns true at
                // the first holeNumber line and switches all later keys from course scope to hole
                // scope.
                HoleInformation holeInfo = new HoleInformation();
                string[] hintArray = null;
                int hintIndex = 0;
                bool hasLocking = false;
                bool hasHoleData = false;
                // Lines are split on '\n' only; a trailing '\r' is removed later by the value
                // trim. Lines without '=' are ignored entirely.
                string[] courseInfoArray = courseInfoFileString.Split('\n');
                for (int courseInfoIndex = 0; courseInfoIndex < courseInfoArray.Length; courseInfoIndex++)
                {
                    if (courseInfoArray[courseInfoIndex].Contains("="))
                    {
                        // Only the text before the first '=' and the text between the first and
                        // second '=' are used, so a value that contains '=' is cut at that point.
                        string[] lineSplitByEqual = courseInfoArray[courseInfoIndex].Split('=');
                        string lineName = lineSplitByEqual[0].Trim();
                        // Strips spaces, tabs, quotes, semicolons and line-break characters from
                        // both ends, so a line such as name = "Hole One"; yields Hole One.
                        string lineData = lineSplitByEqual[1].Trim(new char[] { ' ', ';', '\"', '\t', '\n', '\r', ';' });

                        // CompareTo returns 0 only for an exact, case-sensitive key match. A
                        // holeNumber line closes the previous hole block, if there is one, and
                        // opens a new one.
                        if (lineName.CompareTo("holeNumber") == 0)
                        {
                            if (hasHoleData)
                            {
                                // A hintIndex above 0 means at least one hints line was read. The
                                // slots in order hold the distance, the image suffix, the
                                // orientation and style separated by one space, the title, and the
                                // description. An empty distance slot or orientation/style slot
                                // makes its parse throw.
                                if (hintIndex != 0)
                                {
                                    // Invariant culture makes a value such as 1.5 parse the same
                                    // under any system locale.
                                    float distance = float.Parse(hintArray[0], System.Globalization.CultureInfo.InvariantCulture);
                                    // Example: folder data\courses\c1 with slot text 3 gives
                                    // data\courses\c1\hh3.
                                    string materialNameMapping = newCourse.folder + "\\hh" + hintArray[1];
                                    // The course file writes line breaks as the two characters
                                    // backslash and n; they become real newlines here.
                                    string title = hintArray[3].Replace("\\n", "\n");
                                    string description = hintArray[4].Replace("\\n", "\n");
                                    // Example: "horizontal lefttop" splits into two words, parsed
                                    // case-insensitively as Orientation and Style. A double space
                                    // would leave an empty second word, and its parse would throw.
                                    string[] hhArray = hintArray[2].Split(' ');
                                    HelpfulHint.Orientation orientation = (HelpfulHint.Orientation)Enum.Parse(typeof(HelpfulHint.Orientation), hhArray[0], true);
                                    HelpfulHint.Style style = (HelpfulHint.Style)Enum.Parse(typeof(HelpfulHint.Style), hhArray[1], true);
                                    holeInfo.hint = new HelpfulHint(distance, materialNameMapping, orientation, style, title, description);
                                }

                                // Stores the hole by its one-based number. numHoles must come
                                // before the first holeNumber line so the list exists with enough
                                // entries; otherwise this line throws.
                                newCourse.holes[holeInfo.number - 1] = holeInfo;
                            }
                            // A fresh struct for each hole, so fields not set in this block keep
                            // their defaults instead of carrying over from the previous hole.
                            holeInfo = new HoleInformation();
                            holeInfo.number = int.Parse(lineData);
                            hasHoleData = true;
                            // Reset to five empty slots for the new hole's hints.
                            hintArray = new string[] { "", "", "", "", "" };
                            hintIndex = 0;
                        }
                        else if (!hasHoleData)
                        {
                            // Course-scope keys, read only before the first holeNumber line.
                            if (lineName.CompareTo("id") == 0)
                            {
                                newCourse.id = int.Parse(lineData);
                                // Courses with an id above 1 start locked; id 1 and below start
                                // unlocked in all four lock slots.
                                hasLocking = (newCourse.id > 1);
                                continue;
                            }
                            if (lineName.CompareTo("name") == 0)
                            {
                                newCourse.name = lineData;
                                continue;
                            }
                            if (lineName.CompareTo("desc") == 0)
                            {
                                newCourse.description = lineData;
                                continue;
                            }
                            // Fills the list with holeCount default entries so hole blocks can be
                            // stored by index in any order. A hole whose block never appears stays
                            // an empty default.
                            if (lineName.CompareTo("numHoles") == 0)
                            {
                                newCourse.holeCount = int.Parse(lineData);
                                newCourse.holes = new List<HoleInformation>(newCourse.holeCount);
                                for (int holeIndex = 0; holeIndex < newCourse.holeCount; holeIndex++)
                                {
                                    newCourse.holes.Add(new HoleInformation());
                                }
                            }
                        }
                        else
                        {
                            // Hole-scope keys. Once hole parsing has begun, course-scope names
                            // such as id are ignored, and name and desc go to the hole.
                            if (lineName.CompareTo("name") == 0)
                            {
                                holeInfo.name = lineData;
                                continue;
                            }
                            if (lineName.CompareTo("desc") == 0)
                            {
                                holeInfo.description = lineData;
                                continue;
                            }
                            if (lineName.CompareTo("artist") == 0)
                            {
                                holeInfo.artist = lineData;
                                continue;
                            }
                            if (lineName.CompareTo("music") == 0)
                            {
                                holeInfo.music = lineData;
                                continue;
                            }
                            if (lineName.CompareTo("parStrokes") == 0)
                            {
                                holeInfo.parStrokes = int.Parse(lineData);
                                continue;
                            }
                            if (lineName.CompareTo("parRace") == 0)
                            {
                                holeInfo.parRace = int.Parse(lineData);
                                continue;
                            }
                            if (lineName.CompareTo("parSafari") == 0)
                            {
                                holeInfo.parSafari = int.Parse(lineData);
                                continue;
                            }
                            if (lineName.CompareTo("parSafariRace") == 0)
                            {
                                holeInfo.parSafariRace = int.Parse(lineData);
                                continue;
                            }
                            if (lineName.CompareTo("style") == 0)
                            {
                                holeInfo.holeStyle = (HoleStyle)System.Enum.Parse(typeof(HoleStyle), lineData, true);
                                continue;
                            }
                            if (lineName.CompareTo("hints") == 0)
                            {
                                // Consecutive hints lines fill slots 0 to 4 in order. Once the
                                // index reaches 4 it stays there, so any further hints lines are
                                // appended to the description with no separator.
                                hintArray[hintIndex] += lineData;
                                if (hintIndex < 4)
                                    hintIndex++;
                                continue;
                            }
                        }
                    }
                }
                // Flushes the last hole block the same way a holeNumber line does, since no later
                // holeNumber line comes to trigger it.
                if (hasHoleData)
                {
                    if (hintIndex != 0)
                    {
                        float distance = float.Parse(hintArray[0], System.Globalization.CultureInfo.InvariantCulture);
                        string materialNameMapping = newCourse.folder + "\\hh" + hintArray[1];
                        string title = hintArray[3].Replace("\\n", "\n");
                        string description = hintArray[4].Replace("\\n", "\n");
                        string[] hhArray = hintArray[2].Split(' ');
                        HelpfulHint.Orientation orientation = (HelpfulHint.Orientation)Enum.Parse(typeof(HelpfulHint.Orientation), hhArray[0], true);
                        HelpfulHint.Style style = (HelpfulHint.Style)Enum.Parse(typeof(HelpfulHint.Style), hhArray[1], true);
                        holeInfo.hint = new HelpfulHint(distance, materialNameMapping, orientation, style, title, description);
                    }

                    newCourse.holes[holeInfo.number - 1] = holeInfo;
                }
                // Four lock flags, all set from the course id; UnlockCourses clears them.
                newCourse.locked = new bool[] { hasLocking, hasLocking, hasLocking, hasLocking };
                _courseList.Add(newCourse);
                // Materials are created for each course as soon as its folder is known, before the
                // list is sorted.
                _CreateCourseMaterials(newCourse);
            }
            // Sorting waits until every folder has been read, because the order of directory
            // enumeration has nothing to do with the course ids.
            _courseList.Sort(_SortCourseById);
            // Clear out this here material cache.
            MaterialManager.PreloadMaterials(null);
        }
        /// <summary>
        /// With relative set, a value of zero or more gets '+' and a negative value gets '-' and is
        /// then made positive, so 0 shows as +0. Normal and Safari print the integer. The race
        /// modes read it as a time in thousandths of a second.
        /// </summary>
        public static string FormatScore(int score_, GameMode mode, bool relative)
        {
            string prefix = relative ? (score_ >= 0) ? "+" : "-" : "";
            if (relative && score_ < 0)
                score_ = -score_;
            // Any mode not in the switch leaves "0".
            string score = "0";
            switch (mode)
            {
                case GameMode.Normal:
                case GameMode.Safari:
                    score = score_.ToString();
                    break;
                case GameMode.Race:
                case GameMode.SafariRace:
                    int fract = score_;
                    // Worked example: 65430 gives hundreds 430 / 10 = 43. Then (65430 - 430) /
                    // 1000 = 65 whole seconds, which is 5 seconds and 1 minute, so the text is
                    // 1:05.43.
                    int hundreds = (fract % 1000) / 10;
                    // Subtracting 10 * hundreds can leave a single leftover thousandth, which the
                    // integer division by 1000 drops; for example 65437 - 430 = 65007 gives 65.
                    fract = (fract - 10 * hundreds) / 1000;
                    int seconds = fract % 60;
                    fract = (fract - seconds) / 60;
                    // Minutes are taken modulo 60, so an hour or more is not carried into the
                    // text.
                    int minutes = fract % 60;
                    // A whole-second time with minutes drops the hundredths (1:05). A time with
                    // minutes and hundredths keeps both (1:05.43). A time under a minute shows
                    // seconds and hundredths only (5.43).
                    if (minutes >= 1 && hundreds == 0)
                        score = string.Format("{0:0}:{1:00}", minutes, seconds);
                    else if (minutes >= 1)
                        score = string.Format("{0:0}:{1:00}.{2:00}", minutes, seconds, hundreds);
                    else
                        score = string.Format("{0:0}.{1:00}", seconds, hundreds);
                    break;
            }
            return prefix + score;
        }
        /// <summary>
        /// Linear search by exact, case-sensitive name. An unknown name falls back to the first
        /// course in id order, and with an empty list that fallback index throws.
        /// </summary>
        public static CourseInformation FindCourse(string courseName)
        {
            foreach (CourseInformation course in _courseList)
            {
                if (course.name == courseName)
                    return course;
            }

            return _courseList[0];
        }
        /// <summary>
        /// holeIndex is zero-based, one less than the hole number in the course file; an unknown
        /// course name resolves through FindCourse's fallback.
        /// </summary>
        public static HoleInformation FindHole(string courseName, int holeIndex)
        {
            CourseInformation course = FindCourse(courseName);
            return course.holes[holeIndex];
        }
        /// <summary>
        /// Clears every lock flag of every course. The change happens in the existing locked
        /// arrays, so it shows through CourseList.
        /// </summary>
        public static void UnlockCourses()
        {
            for (int i = 0; i < _courseList.Count; i++)
            {
                for (int j = 0; j < _courseList[i].locked.Length; j++)
                    _courseList[i].locked[j] = false;
            }
        }
        /// <summary>
        /// Writes through the array index so the struct element itself changes; copying an element
        /// to a local variable first would not unlock it.
        /// </summary>
        public static void UnlockBalls()
        {
            for (int i = 0; i < _ballSkin.Length; i++)
                _ballSkin[i].locked = false;
        }
        /// <summary>
        /// Clones only texture materials from the game's template scene data whose NameMapping
        /// contains a \template\ folder. Example: a template mapping ending in \template\grass.png
        /// with course folder data\courses\c1 gives the mapping data\courses\c1\grass. The clone is
        /// named after the template material plus _ and the course id, and is registered with
        /// MaterialManager under the new mapping.
        /// </summary>
        protected static void _CreateCourseMaterials(CourseInformation course)
        {
            TorqueSceneData templateData = Game.Instance.TemplateData;
            foreach (RenderMaterial templateMaterial in templateData.Materials)
            {
                if (!(templateMaterial is ITextureMaterial) || !templateMaterial.NameMapping.Contains("\\template\\"))
                    continue;
                string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(templateMaterial.NameMapping);
                string nameMapping = course.folder + "\\" + fileNameWithoutExtension;
                RenderMaterial clonedMaterial = (RenderMaterial)templateMaterial.Clone();
                clonedMaterial.NameMapping = nameMapping;
                clonedMaterial.Name = templateMaterial.Name + "_" + course.id;
                MaterialManager.Add(clonedMaterial.NameMapping, clonedMaterial);
            }
        }
        /// <summary>
        /// Sorts in ascending id order by subtraction: a negative result puts c1 first. For
        /// example, ids 2 and 5 give -3.
        /// </summary>
        protected static int _SortCourseById(CourseInformation c1, CourseInformation c2)
        {
            return c1.id - c2.id;
        }

        /// <summary>
        /// Filled by BuildCourseList and shared by all the lookup and unlock methods.
        /// </summary>
        protected static List<CourseInformation> _courseList;
        /// <summary>
        /// Four fixed player slots with ids 0 to 3.
        /// </summary>
        protected static PlayerInformation[] _playerList = new PlayerInformation[]
        {
            new PlayerInformation(0, "Player 1"),
            new PlayerInformation(1, "Player 2"),
            new PlayerInformation(2, "Player 3"),
            new PlayerInformation(3, "Player 4")
        };
        /// <summary>
        /// Each id equals its array index. Skins 0 to 8 have no super power, and skins 31 to 41
        /// start locked until UnlockBalls clears them.
        /// </summary>
        protected static BallSkinInformation[] _ballSkin = new BallSkinInformation[]
        {
            new BallSkinInformation(0, "red"        , SuperPower.None                 , false),
            new BallSkinInformation(1, "green"      , SuperPower.None                 , false),
            new BallSkinInformation(2, "blue"       , SuperPower.None                 , false),
            new BallSkinInformation(3, "purplebright",SuperPower.None                 , false),
            new BallSkinInformation(4, "cyan"       , SuperPower.None                 , false),
            new BallSkinInformation(5, "yellow"     , SuperPower.None                 , false),
            new BallSkinInformation(6, "orange"     , SuperPower.None                 , false),
            new BallSkinInformation(7, "purple"     , SuperPower.None                 , false),
            new BallSkinInformation(8, "bluegreen"  , SuperPower.None                 , false),
            new BallSkinInformation(9, "tm"         , SuperPower.NudgeLeft            , false),
            new BallSkinInformation(10, "redviolet" , SuperPower.NudgeRight           , false),
            new BallSkinInformation(11, "silver"    , SuperPower.NudgeForward         , false),
            new BallSkinInformation(12, "beach"     , SuperPower.NudgeBackwards       , false),
            new BallSkinInformation(13, "baseball"  , SuperPower.NudgeUpwards         , false),
            new BallSkinInformation(14, "soccer"    , SuperPower.SuperBackspin        , false),
            new BallSkinInformation(15, "tennis"    , SuperPower.SuperLeftspin        , false),
            new BallSkinInformation(16, "volley"    , SuperPower.SuperRightspin       , false),
            new BallSkinInformation(17, "bowling"   , SuperPower.SuperBackLeftspin    , false),
            new BallSkinInformation(18, "top"       , SuperPower.SuperBackRightspin   , false),
            new BallSkinInformation(19, "smiley"    , SuperPower.StickyIce            , false),
            new BallSkinInformation(20, "space"     , SuperPower.NoFriction           , false),
            new BallSkinInformation(21, "warp"      , SuperPower.AntisocialBall       , false),
            new BallSkinInformation(22, "leaf"      , SuperPower.JumpLeft             , false),
            new BallSkinInformation(23, "purpleswirl",SuperPower.JumpRight            , false),
            new BallSkinInformation(24, "waterdrop" , SuperPower.JumpForwards         , false),
            new BallSkinInformation(25, "wood"      , SuperPower.JumpBackwards        , false),
            new BallSkinInformation(26, "flower"    , SuperPower.BlastLeft            , false),
            new BallSkinInformation(27, "armored"   , SuperPower.BlastRight           , false),
            new BallSkinInformation(28, "brick"     , SuperPower.BlastForward         , false),
            new BallSkinInformation(29, "time"      , SuperPower.BlastBackwards       , false),
            new BallSkinInformation(30, "rocket"    , SuperPower.BlastUpwards         , false),
            new BallSkinInformation(31, "magma"     , SuperPower.LavaSafe             , true),
            new BallSkinInformation(32, "mand"      , SuperPower.CupAttract           , true),
            new BallSkinInformation(33, "flame"     , SuperPower.ExplosiveBackspin    , true),
            new BallSkinInformation(34, "base"      , SuperPower.ExplosiveLeftspin    , true),
            new BallSkinInformation(35, "paddy"     , SuperPower.ExplosiveRightspin   , true),
            new BallSkinInformation(36, "robot"     , SuperPower.ExplosiveBackLeftspin, true),
            new BallSkinInformation(37, "whirlpool" , SuperPower.ExplosiveBackRightspin, true),
            new BallSkinInformation(38, "gg"        , SuperPower.NoBounce             , true),
            new BallSkinInformation(39, "spzot"     , SuperPower.ZotBall              , true),
            new BallSkinInformation(40, "stop"      , SuperPower.ImmediateStop        , true),
            new BallSkinInformation(41, "earth"     , SuperPower.SuperCupAttract      , true)
        };
        /// <summary>
        /// 34 entries built with four argument shapes: name and description only; eight arguments
        /// ending in a float; ten arguments ending in two Vector3 values; and eleven arguments with
        /// a bool before the two Vector3 values. SuperPowerList exposes this array as it is.
        /// </summary>
        protected static SuperPowerData[] _superPower = new SuperPowerData[]
        {
            new SuperPowerData("None", "This ball has no super powers"),
            new SuperPowerData("Sticky Ice", "The ball will roll on ice like a normal surface.",
                "sp_chains.dts", null, false, true, false, -1.0f),
            new SuperPowerData("Lava Safe", "This ball can roll safely on lava for a short period.",
                "sp_flame.dts", "SP Lava Safe", true, false, true, 4.0f),
            new SuperPowerData("No Friction", "Ball will have no friction for a short time.",
                null, "SP No Friction", false, false, true, 4.0f),
            new SuperPowerData("No Bounce", "The ball will not bounce for a short time.",
                null, "SP No Bounce", false, false, true, 4.0f),
            new SuperPowerData("Antisocial Ball", "This ball will repulse other balls when it passes close to them.",
                null, "SP Antisocial", false, true, true, 4.0f),
            new SuperPowerData("Cup Attract", "The cup will pull on the ball for a short time.",
                "sp_magnet.dts", "SP Cup Attract", true, true, true, 4.0f * .24f),
            new SuperPowerData("Super Cup Attract", "The cup will strongly pull the ball towards it for a short time.",
                "sp_magnet.dts", "SP Cup Attract", true, true, true, 4.0f * .36f),
            new SuperPowerData("Zot-a-Ball", "Zot all the other balls!",
                null, "SP Zot", false, false,  true, 0.00f),
            new SuperPowerData(
                "Nudge Left", 
                "Ball is nudged to the left.",
                null,
				"SP Nudge",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(-0.20f, 0.0f, 0.0f),
				new Vector3(-0.42f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Nudge Right", 
                "Ball is nudged to the right.",
                null,
				"SP Nudge",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.20f, 0.0f, 0.0f),
				new Vector3(0.42f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Nudge Forward", 
                "Ball is nudged to forward",
                null,
				"SP Nudge",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.0f),
				new Vector3(0.00f, 0.6f, 0.0f)
				),
            new SuperPowerData(
                "Nudge Backwards", 
                "Ball is nudged to backwards.",
                null,
				"SP Nudge",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, -2.4f, 0.0f),
				new Vector3(0.00f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Nudge Upwards", 
                "Ball is nudged to the upwards.",
                null,
				"SP Nudge",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.0f),
				new Vector3(0.00f, 0.0f, 0.8f)
				),
            new SuperPowerData(
                "Jump Left", 
                "Ball will jump to the left.",
                null,
				"Do Super Jump",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.00f),
				new Vector3(-0.60f, 0.0f, 2.20f)
				),
            new SuperPowerData(
                "Jump Right", 
                "Ball will jump to the right.",
                null,
				"Do Super Jump",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.00f),
				new Vector3(0.60f, 0.0f, 2.20f)
				),
            new SuperPowerData(
                "Jump Forward", 
                "Ball will jump forward.",
                null,
				"Do Super Jump",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.00f),
				new Vector3(0.00f, 0.4f, 2.20f)
				),
            new SuperPowerData(
                "Jump Backwards", 
                "Ball will jump backwards.",
                null,
				"Do Super Jump",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.00f),
				new Vector3(0.00f, -0.6f, 2.20f)
				),
            new SuperPowerData(
                "Blast Left", 
                "The ball will be blasted to the left.",
                null,
				"SP Blast",
				true, 
				false, 
				true, 
				0.0f,
                true, 
                new Vector3(-1.0f, 0.0f, 0.0f),
				new Vector3(-1.4f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Blast Right", 
                "The ball will be blasted to the right.",
                null,
				"SP Blast",
				true, 
				false, 
				true, 
				0.0f,
                true, 
                new Vector3(1.0f, 0.0f, 0.0f),
				new Vector3(1.4f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Blast Forward", 
                "The ball will be blasted forward.",
                null,
				"SP Blast",
				true, 
				false, 
				true,
				0.0f,
                true, 
                new Vector3(0.0f, 1.5f, 0.0f),
				new Vector3(0.0f, 0.0f, 0.0f)
				),
            new SuperPowerData(
                "Blast Backwards", 
                "The ball will be blasted backwards.",
                null,
				"SP Blast",
				true, 
				false, 
				true, 
				0.0f,
                true, 
                new Vector3(0.00f, -2.0f, 0.0f),
				new Vector3(0.00f, -3.6f, 0.0f)
				),
            new SuperPowerData(
                "Blast Upwards", 
                "The ball will be blasted upwards.",
                null,
				"SP Blast",
				true, 
				false, 
				true, 
				0.0f,
                false, 
                new Vector3(0.00f, 0.0f, 0.0f),
				new Vector3(0.00f, 0.0f, 2.5f)
				),
            new SuperPowerData(
                "Super Backspin", 
                "Ball gets a short burst of backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -0.5f, 0.0f),
				new Vector3(260, 0, 0)
				),
            new SuperPowerData(
                "Super Left Backspin", 
                "Ball gets a short burst of left backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -1, 0.0f),
				new Vector3(260, -160, 0)
				),
            new SuperPowerData(
                "Super Right Backspin", 
                "Ball gets a short burst of right backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -1, 0.0f),
				new Vector3(260, 160, 0)
				),
            new SuperPowerData(
                "Super Left Spin", 
                "Ball gets a short burst of left spin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, 0, 0.0f),
				new Vector3(0, -260, 0)
				),
            new SuperPowerData(
                "Super Right Spin", 
                "Ball gets a short burst of right spin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, 0, 0.0f),
				new Vector3(0, 260, 0)
				),
            new SuperPowerData(
                "Explosive Backspin", 
                "Ball gets an explosive burst of backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -0.75f, 0.0f),
				new Vector3(400, 0, 0)
				),
            new SuperPowerData(
                "Explosive Left Backspin", 
                "Ball gets an explosive burst of left backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -1.0f, 0.0f),
				new Vector3(400, -200, 0)
				),
            new SuperPowerData(
                "Explosive Right Backspin", 
                "Ball gets an explosive burst of right backspin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, -1, 0.0f),
				new Vector3(400, 200, 0)
				),
            new SuperPowerData(
                "Explosive Left Spin", 
                "Ball gets an explosive burst of left spin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, 0, 0.0f),
				new Vector3(0, -400, 0)
				),
            new SuperPowerData(
                "Explosive Right Spin", 
                "Ball gets an explosive burst of  right spin.",
                null,
				"SP Twirl",
				true, 
				false, 
				true, 
				.32f,
                new Vector3(0.0f, 0, 0.0f),
				new Vector3(0, 400, 0)
				),
            new SuperPowerData("Immediate Stop", "The ball will come to an immediate stop.",
                null,null, false,true, true, 1)
            
        };
        /// <summary>
        /// Nine general hints. They use the constructor without a distance, unlike the course hints
        /// built in BuildCourseList, and the last three share the hhSuperPower image.
        /// </summary>
        protected static HelpfulHint[] _helpfulHints = new HelpfulHint[]
        {
            new HelpfulHint("data\\ui\\helpfulHints\\hhPositionBall", HelpfulHint.Orientation.Horizontal, HelpfulHint.Style.LeftTop,
                "Position the Ball", "Before your first putt on each hole you can easily position the ball on the start pad by moving the left stick.\n"
				+ "\nPress the A button when you are happy with your ball's position.\n"
				+ "\nClose this hint and you can position your ball."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhAimingPutting", HelpfulHint.Orientation.Horizontal, HelpfulHint.Style.LeftTop,
                "Aiming and Putting",
                "Move the left stick side to side to aim your putt.\n"
				+ "\nClick the A button to draw back your putter and click the A button a second time to swing the putter back forward.\n"
                + "\nThe farther back you draw the putter, the harder the ball will be hit."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhHelpfulHints", HelpfulHint.Orientation.Vertical, HelpfulHint.Style.Center,
                "Helpful Hints",
                "This is a Helpful Hint.\n"
				+ "\nThese Hints will pop up while you are playing Minigolf Mania to explain things like putting and aiming.\n"
				+ "\nJust press the A Button to close a hint and resume playing minigolf."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhLocked", HelpfulHint.Orientation.Horizontal, HelpfulHint.Style.Center,
                "Locked",
                "In the trial version of Minigolf Mania many of the holes and balls will be locked.\n"
				+ "\nBuy the full version to open up more fun holes and balls!"),
            new HelpfulHint("data\\ui\\helpfulHints\\hhInGameOptions", HelpfulHint.Orientation.Vertical, HelpfulHint.Style.Center,
                "In Game Options",
                "You can bring up the in game options menu at any time by pressing the B button or the Start button.\n"
				+ "\nFrom this menu you can do many things like return to the main menu, get an overview of the hole, etc.\n"
				+ "\nJust press the B button again to return to minigolf."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhNewCourse", HelpfulHint.Orientation.Horizontal, HelpfulHint.Style.Center,
                "New Course!",
                "You have unlocked the Golden Hills course!\n"
				+ "\nYou can now play the Golden Hills course."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhSuperPower", HelpfulHint.Orientation.Horizontal, HelpfulHint.Style.Center,
                "Super Power!",
                "You have earned a new golf ball that has Super Powers!\n"
				+ "\nCheck out what you've won from the ball selection screen."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhSuperPower", HelpfulHint.Orientation.Vertical, HelpfulHint.Style.Center,
                "New Super Ball!",
                "There is a new Super Power ball available!\n"
				+ "\nTo see all the balls you can choose just click on the ball next a player's name."),
            new HelpfulHint("data\\ui\\helpfulHints\\hhSuperPower", HelpfulHint.Orientation.Vertical, HelpfulHint.Style.Center,
                "New Super Ball!",
                "There is a new Super Power ball available!\n"
				+ "\nTo see all the available balls and choose one all you need to do is click on the ball next a player's name.")
        };
    }
}
