using com.zenmetor.shared;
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
            // Each HUD bar lies on the screen and shows its value beside its icon (drawn over the bar's left end).
            CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
            DRADARIA_GPSHud hud = GameAtMap.Find<DRADARIA_GPSHud>(GameAtMap.TopMap(), h => true);
            for (Window bar = hud.FrontChild(); bar != null; bar = bar.Next())
            {
                if (bar is not DRADARIA_ProgressBar) continue;
                Assert.True(bar.LocalToGlobalX(0) >= 0 && bar.LocalToGlobalX(bar.Width()) <= 800 && bar.LocalToGlobalY(0) >= 0, bar.GetType().Name);
                object Field(string name) => GameAtMap.Field(bar, typeof(DRADARIA_ProgressBar), name);
                int x = (int)Field("m_textX"), width = font.MeasureTextWidth((string)(XString)Field("m_textStr"));
                int left = ((int)Field("m_textAlign") & Window.ALIGN_HORIZ_CENTER) != 0 ? x - width / 2 : x - width;
                int icon = (int)App.SurfaceManager().GetSurfaceWidth((ICRenderSurface)Field("m_pExtraImage"));
                Assert.True(left >= icon && left + width <= bar.Width(), bar.GetType().Name + ": value at " + left + ".." + (left + width) + ", icon " + icon + " wide, bar " + bar.Width());
            }
        }
    }
}
