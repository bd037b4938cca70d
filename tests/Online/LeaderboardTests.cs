/*
 * Drives the running game from the map through a won story hunt, opens the leaderboard window from
 * its icon and checks the XP row. It then closes the window and waits to be back at the map. Every
 * wait pumps single frames up to a fixed count, so a stuck UI fails an assertion instead of
 * hanging.
 */
using System.Collections.Generic;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    [Collection("Online")]
    public sealed class LeaderboardTests
    {
        readonly OnlineGame game;

        public LeaderboardTests(OnlineGame game) { this.game = game; }

        // A won hunt (the story mission's) writes the player's scores to the LIVE boards (CHuntingInfo); the leaderboard
        // window opened from the map reads the XP board back and shows the signed-in gamer's row with the player's xp.
        [Fact]
        public void LeaderboardWindowShowsAWrittenRow()
        {
            AchievementsTests.Settle(game.Applet);
            GameAtMap at = new GameAtMap(game.Applet);
            new BountyTests(at).Win(new HuntTests(at).StartMission());
            AchievementsTests.TapIcon<CGPSLeaderboards>(game.Applet);
            LeaderboardWindow board = null;
            ScoreTextArea rows = null;
            // Polls for up to 300 frames and stops once a leaderboard window whose IsEasyRunning
            // is false holds a score area, because the window and its rows appear only after later
            // frames.
            for (int frame = 0; frame < 300 && rows == null; frame++)
            {
                game.Applet.RunOneFrame();
                board = GameAtMap.Find<LeaderboardWindow>(App.GameLayer(), w => !w.IsEasyRunning());
                rows = board == null ? null : GameAtMap.Find<ScoreTextArea>(board, a => true);
            }
            Assert.NotNull(rows);
            var lines = (List<ScoreTextLine>)GameAtMap.Field(rows, typeof(ScoreTextArea), "m_scoreTextLines");
            // Score > 0 makes sure the matched row carries a nonzero xp rather than an empty one.
            Assert.Contains(lines, l => l.Rank == 1 && l.Name == "Player" && l.Score == DRADARIA_Player.GetInstance().GetXp() && l.Score > 0);
            for (int frame = 0; frame < 30; frame++) game.Applet.RunOneFrame();
            GameAtMap.BackBuffer(game.Applet, "online-leaderboard");
            Window close = (Window)GameAtMap.Field(board, typeof(BaseDialog), "closeButton");
            // Taps the centre of the close button, with its half width and half height mapped to
            // global coordinates.
            GameAtMap.TapAt(game.Applet, close.LocalToGlobalX(close.Width() / 2), close.LocalToGlobalY(close.Height() / 2));
            for (int frame = 0; frame < 300 && !AchievementsTests.AtMap(); frame++) game.Applet.RunOneFrame();
            Assert.True(AchievementsTests.AtMap(), GameAtMap.Chain(App.GameLayer()));
        }
    }
}
