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
            collections.OrderBy(c => c.DisplayName == "Game" ? 0 : 1).ThenBy(c => c.DisplayName);
    }
}
