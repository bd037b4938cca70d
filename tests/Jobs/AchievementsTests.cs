using com.zenmetor.shared;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Achievements and leaderboards from the city map's icons, and back.</summary>
    [Collection("Game")]
    public sealed class AchievementsTests
    {
        private readonly GameAtMap game;

        public AchievementsTests(GameAtMap game) { this.game = game; }

        [Fact]
        public void AchievementsAndLeaderboardsFromTheMap()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));

            // Achievements: the list shows the entry of res/common/configs/achievements.xml, from local progress (LIVE holds no awards yet).
            TapIcon<CGPSAchievements>();
            CAchievementsWindow achievements = null;
            Assert.True(game.RunUntil(() => (achievements = GameAtMap.Top<CAchievementsWindow>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("achievements");
            DorreVan.CAchievement entry = App.AchievementManager().GetAchievementByName("BOUNTY_ACHIEVE_EXTERMINATOR");
            Assert.NotNull(entry);
            IconTextArea list = GameAtMap.Find<IconTextArea>(achievements, a => true);
            Assert.NotNull(list);
            var lines = (System.Collections.Generic.List<IconTextLine>)GameAtMap.Field(list, typeof(IconTextArea), "m_iconTextLines");
            Assert.Equal(App.AchievementManager().GetAchievementTypes().Size(), lines.Count);
            Assert.Contains(lines, l => l.Name == entry.screenName && l.Description == (entry.IsEarned() ? entry.completedDescription : entry.description));
            game.Tap((Window)GameAtMap.Field(achievements, typeof(CBaseScreen), "m_pBackButton"));
            Assert.True(game.RunUntil(() => AtMap(), 300), GameAtMap.Chain(App.GameLayer()));
            // The closed window no longer hangs on LIVE's achievements event (which would refill it at every change).
            var changed = (System.Delegate)typeof(CAchievementsWindow).Assembly.GetType("XNAConnect")
                .GetField("AchievementsChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.DoesNotContain(changed?.GetInvocationList() ?? new System.Delegate[0], d => d.Target == achievements);

            // Leaderboards: the LIVE stand-in's rows (a hunt writes them), or for a board nobody wrote, the dialog says so.
            TapIcon<CGPSLeaderboards>();
            LeaderboardWindow board = null;
            Assert.True(game.RunUntil(() => (board = GameAtMap.Find<LeaderboardWindow>(App.GameLayer(), w => !w.IsEasyRunning())) != null, 300), GameAtMap.Chain(App.GameLayer()));
            Assert.True(game.RunUntil(() => GameAtMap.Find<ScoreTextArea>(board, a => true) != null
                || GameAtMap.Find<SimpleTextArea>(board, a => (string)a.Text() == Window.ResString("IDS_LEADERBOARD_EMPTY")) != null, 30));
            // Each of its five tabs lies on the screen and opens its board by a tap on its caption's centre.
            Window row = ((Window)GameAtMap.Field(board, typeof(BaseDialog), "m_bgLayer")).FindCell(0, 0);
            for (int i = 4; i >= 0; i--)
            {
                Window tab = row.FindCell(i, 0);
                Assert.True(tab.LocalToGlobalX(0) >= 0 && tab.LocalToGlobalX(tab.Width()) <= 800, "leaderboard tab " + i + " at x " + tab.LocalToGlobalX(0) + ".." + tab.LocalToGlobalX(tab.Width()));
                game.Tap(tab);
                Assert.True(game.RunUntil(() => board.SelectedTab() == i, 30), "leaderboard tab " + i);
            }
            game.RunUntil(() => false, 30);
            game.BackBuffer("leaderboards");
            game.Tap((Window)GameAtMap.Field(board, typeof(BaseDialog), "closeButton"));
            Assert.True(game.RunUntil(() => AtMap(), 300), GameAtMap.Chain(App.GameLayer()));
        }

        private void TapIcon<T>() where T : CGPSItem => TapIcon<T>(game.Applet);

        /// <summary>Taps the map icon of type T where the map draws it, once the map is idle.</summary>
        internal static void TapIcon<T>(PXNA.CGameApplet applet) where T : CGPSItem
        {
            Settle(applet);
            DRADARIA_GPSMap map = GameAtMap.TopMap();
            CVector<CGPSItem> items = (CVector<CGPSItem>)GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_items");
            T icon = null;
            for (int i = 0; i < items.Size(); i++) if (items.ElementAt(i) is T t) icon = t;
            Assert.NotNull(icon);
            int X() => map.LocalToGlobalX(map.GetX() + icon.GetX() + icon.GetWidth() / 2);
            int Y() => map.LocalToGlobalY(map.GetY() + icon.GetY() + icon.GetHeight() / 2);
            // An icon off the screen (the map is larger than it) is first brought to the middle by a slow drag of the map.
            int dx = 400 - X(), dy = 240 - Y();
            if (X() < 0 || X() > 800 || Y() < 0 || Y() > 480)
            {
                GameAtMap.Drag(applet, 400 - dx / 2, 240 - dy / 2, 400 - dx / 2 + dx, 240 - dy / 2 + dy, 16, 20);
                for (int frame = 0; frame < 300 && GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_scrollState").ToString() != "SCROLL_NONE"; frame++) applet.RunOneFrame();
            }
            GameAtMap.TapAt(applet, X(), Y());
        }

        /// <summary>
        /// The map opens windows on its own once it is idle (what's new, item intros, bonuses): a person closes each,
        /// with the back key, until the map has stayed idle for 3 s with none.
        /// </summary>
        internal static void Settle(PXNA.CGameApplet applet)
        {
            int quiet = 0, wait = 0;
            for (int frame = 0; frame < 1500 && quiet < 90; frame++)
            {
                applet.RunOneFrame();
                quiet = AtMap() ? quiet + 1 : 0;
                if (quiet > 0 || ++wait < 15) continue;
                wait = 0;
                // The back key, as WindowApp sends it when CApplet saw Back (the map's item intro answers it with the shop); not
                // to a window closed but not yet removed, which passes it on to the map, and the map's back quits the game.
                Window top = App.GameLayer().FrontChild();
                if (top != null && !top.IsEasyRunning() && !top.IsClosed() && !top.IsOpeningOrClosing() && !HoldsMap(top)) WindowApp.HandleCommand(GlobalEventIds.EventId_InputBack);
            }
            Assert.True(quiet >= 90, "the map never came to rest: " + GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>The map is top and the game layer's front window holds it (GameAtMap.TopMap looks only at the map's own chain).</summary>
        internal static bool AtMap()
        {
            Window front = App.GameLayer().FrontChild();
            return front != null && GameAtMap.TopMap() != null && HoldsMap(front);
        }

        private static bool HoldsMap(Window w) => w is DRADARIA_GPSMap || GameAtMap.Find<DRADARIA_GPSMap>(w, m => true) != null;
    }
}
