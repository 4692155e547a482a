using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace NsMinigolf
{
    /// <summary>
    /// The course info structure is used to convey all of the information contained within
    /// the courses.xml file. The registered courses list is a series of CourseInformations.
    /// </summary>
    public struct CourseInformation
    {
        public int id;
        public string folder;
        public string name;
        public string description;
        public int holeCount;
        public List<HoleInformation> holes;
        /// <summary>
        /// Lock flags, one per entry.
        /// </summary>
        public bool[] locked;
    }
}
