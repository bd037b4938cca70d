using Tests.Jobs;
using Xunit;

namespace Tests.Start
{
    [Collection("Game")]
    public sealed class StartTests
    {
        readonly GameAtMap game;

        public StartTests(GameAtMap game)
        {
            this.game = game;
        }

        // The start path as Program.Main runs it, with a paid copy (GameAtMap): splash, loading (the version check to
        // the unanswered ServicesURL times out and the connection dialog is answered with PLAY OFFLINE), the game
        // screen, the map's loading and the city map, which is then drawn.
        [Fact]
        public void StartReachesTheCityMapAndDrawsIt()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600), "the city map is not the top screen");
            game.Applet.RunOneFrame();
            var pixels = game.BackBuffer("start-map");
            Assert.Contains(pixels, p => p != pixels[0]);
        }
    }
}
