using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Minigolf.Tests.RunOrder", "Minigolf.Tests")]

namespace Minigolf.Tests
{
    /// <summary>
    /// All tests share the one game of the process, so they run one at a time; buying the full game
    /// happens once per game and quitting ends it, so those two collections run last, in that order.
    /// </summary>
    public class RunOrder : ITestCollectionOrderer
    {
        static readonly string[] _last = { "Full licence", "Quit" };

        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => System.Array.IndexOf(_last, c.DisplayName));
        }
    }
}
