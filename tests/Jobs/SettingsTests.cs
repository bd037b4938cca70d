/*
 * Drives the settings from the map and checks each effect. The options button pauses the game
 * (time speed 0) under the settings window, and the sound and music groups are set to off. The
 * help screen's five tabs are opened by tapping their captions. Done returns to the map at time
 * speed 1, with sound off in the app settings, the media player and the saved file. The finally
 * block turns sound and music back on and saves, even when an assert fails.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using com.zenmetor.shared;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Settings from the map: options button → pause screen's settings page, sound and music off, help, done.</summary>
    [Collection("Game")]
    public sealed class SettingsTests
    {
        private readonly GameAtMap game;

        public SettingsTests(GameAtMap game) { this.game = game; }

        /// <summary>
        /// Null until a settings window exists and its IsEasyRunning has ended, so it also works as
        /// a wait condition.
        /// </summary>
        private static CSettingsWindow Settings() => GameAtMap.Find<CSettingsWindow>(App.GameLayer(), w => !w.IsEasyRunning());

        private static CDH_RadioButtonWidget Off(CSettingsWindow settings, string group)
        {
            var rg = (CDH_RadioGroupWidget)GameAtMap.Field(settings, typeof(CSettingsWindow), group);
            // The button with window id 1 is taken as "off"; the asserts after Done, that sound is
            // disabled, are what bear this out.
            return GameAtMap.Find<CDH_RadioButtonWidget>(rg, b => b.getWindowID() == 1);
        }

        /// <summary>The map's first-visit windows (what's new, item intro and the shop it opens, bonuses) are closed
        /// with the back key, as a person would, until the map has stayed idle for 3 s.</summary>
        private void ClosePopups()
        {
            // quiet counts frames in a row spent at the map with nothing over it, and drops to 0
            // on any other frame. The loop ends after 90 quiet frames, or gives up without failing
            // after 1500 frames.
            for (int frame = 0, quiet = 0, wait = 0; frame < 1500 && quiet < 90; frame++)
            {
                game.Applet.RunOneFrame();
                bool atMap = GameAtMap.TopMap() != null && App.GameLayer().FrontChild() is CDH_RootNode
                             && GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => true) == null;
                quiet = atMap ? quiet + 1 : 0;
                // The || stops at quiet > 0, so wait only grows while the map is not clear; when
                // it reaches 15 it is reset and one back key goes out.
                if (quiet > 0 || ++wait < 15) continue;
                wait = 0;
                // The back key goes only to a front window that has finished IsEasyRunning and is
                // not closed.
                if (App.GameLayer().FrontChild() is Window top && !top.IsEasyRunning() && !top.IsClosed()) WindowApp.HandleCommand(GlobalEventIds.EventId_InputBack);
            }
        }

        [Fact]
        public void SoundOffHelpAndDoneBackToMap()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));
            try
            {
                ClosePopups();
                // The options button in the map's title bar (the back key on the map quits the game).
                game.Tap(GameAtMap.Find<DRADARIA_MenuButton>(GameAtMap.TopMap(), b => b.GetCommand() == Commands.CMD_OPTIONS));
                Assert.True(game.RunUntil(() => Settings() != null, 300), "no settings: " + GameAtMap.Chain(App.GameLayer()));
                Assert.NotNull(GameAtMap.Find<CDH_PauseScreen>(App.GameLayer(), w => true));
                // Game time stays stopped while the pause screen is up; after Done it is checked
                // to be 1 again.
                Assert.Equal(0f, App.TimeSpeed());

                CSettingsWindow settings = Settings();
                // Sound must start on, which is also what this test's finally block leaves behind.
                Assert.True(ICMediaPlayer.GetInstance().GetSoundEnabled());
                game.Tap(Off(settings, "m_rgSound"));
                game.Tap(Off(settings, "m_rgMusic"));
                game.BackBuffer("settings-off");

                // Help opens over the settings, and its back button returns to them.
                game.Tap(GameAtMap.Find<CImageButton>(settings, b => b.GetCommand() == Commands.ShowHelp));
                Assert.True(game.RunUntil(() => GameAtMap.Find<CHelpScreen>(App.GameLayer(), w => !w.IsEasyRunning()) != null, 300));
                CHelpScreen help = GameAtMap.Find<CHelpScreen>(App.GameLayer(), w => true);
                game.BackBuffer("help");
                // Its tabs open by a tap on their captions' centres, on the screen.
                CTabWindow tabs = (CTabWindow)GameAtMap.Field(help, typeof(CHelpScreen), "m_tabWindow");
                // Counting down from 4 to 0 means each tap targets a different tab from the one
                // just opened, so every wait sees a change.
                for (int i = 4; i >= 0; i--)
                {
                    CRectangle c = tabs.GetCaptionRectangle(i);
                    // The tap point is the caption's centre: a caption at m_x = 100 with m_dx = 80
                    // is tapped at local x 140, which must land within 0..799 on screen.
                    int x = tabs.LocalToGlobalX(c.m_x + c.m_dx / 2);
                    Assert.InRange(x, 0, 799);
                    game.TapAt(x, tabs.LocalToGlobalY(c.m_y + c.m_dy / 2));
                    Assert.True(game.RunUntil(() => tabs.GetCurrTab() == i, 30), "help tab " + i);
                }
                game.Tap(GameAtMap.Find<DRADARIA_MenuButton>(help, b => b.GetCommand() == Commands.CMD_BACK));
                Assert.True(game.RunUntil(() => GameAtMap.Find<CHelpScreen>(App.GameLayer(), w => true) == null, 300));

                game.Tap(GameAtMap.Find<CImageButton>(settings, b => b.GetCommand() == Commands.Done));
                // Done applies the choice at once, which is checked in the app settings, the media
                // player and the saved file.
                Assert.False(App.Settings().IsSoundEnabled());
                Assert.False(ICMediaPlayer.GetInstance().GetSoundEnabled());
                // The file is read back from isolated storage. The cast to bool throws if
                // soundEnabled is missing, which fails the test.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (Stream file = store.OpenFile(AppSettings.SETTINGS_FILENAME, FileMode.Open))
                    Assert.False((bool)XElement.Load(file).Attribute("soundEnabled"));

                Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), "not back at the map: " + GameAtMap.Chain(App.GameLayer()));
                Assert.Null(GameAtMap.Find<CDH_PauseScreen>(App.GameLayer(), w => true));
                Assert.Equal(1f, App.TimeSpeed());
            }
            finally
            {
                // Restores both flags, updates the media player, then saves so the file matches.
                App.Settings().SetSoundEnabled(true);
                App.Settings().SetMusicEnabled(true);
                App.Media().Update();
                App.Settings().Save();
            }
        }
    }
}
