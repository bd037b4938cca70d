using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Tests.GameFirst", "Tests")]

namespace Tests
{
    /// <summary>
    /// Runs the game's collection first: MonoGame shuts OpenAL down for the whole process when any game ends, and the
    /// game plays sounds, so it must come before the other tests dispose their hosts.
    /// </summary>
    public sealed class GameFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
            collections.OrderBy(c => System.Array.IndexOf(First, c.DisplayName) is int i && i >= 0 ? i : First.Length).ThenBy(c => c.DisplayName);

        // The tutorial's and the online service's games each expect no other game's online state before them.
        static readonly string[] First = { "Game", "Tutorial", "Online", "Challenges", "FiveDaysBonus", "Social" };
    }
}
