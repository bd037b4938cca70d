using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    [Collection("Online")]
    public sealed class SaveConflictTests
    {
        readonly OnlineGame game;

        public SaveConflictTests(OnlineGame game) { this.game = game; }

        // The same gamer on a new install plays offline first; the online start that follows finds the server's save
        // and the offline one differ, and the game asks which to keep: the local answer keeps the offline progress,
        // the server answer fetches the server's save and the game restarts on it.
        [Fact]
        public void SaveConflictAnsweredEachWay()
        {
            App.SaveManager().SaveAll();
            int serverXp = DRADARIA_Player.GetInstance().GetXp();
            int localXp = PlayOfflineOnANewInstall(100);
            Assert.NotEqual(serverXp, localXp);
            StartOnlineAnswering(CDialogWindow.EDialogButton.BUTTON_OK, useLocal: true);
            Assert.Equal(localXp, DRADARIA_Player.GetInstance().GetXp());
            // As the game saves when it leaves.
            App.SaveManager().SaveAll();

            // The local answer kept the local save, which went to the server: the server answer on the next new install
            // brings it back.
            Assert.Equal(50, PlayOfflineOnANewInstall(50));
            StartOnlineAnswering(CDialogWindow.EDialogButton.BUTTON_OK, useLocal: false);
            Assert.Equal(localXp, DRADARIA_Player.GetInstance().GetXp());
            GameAtMap.BackBuffer(game.Applet, "server-save-map");
        }

        /// <summary>With the server out of reach, a new install's start offers to play offline; the player does, earns xp
        /// and the game saves.</summary>
        int PlayOfflineOnANewInstall(int xp)
        {
            game.End();
            OnlineGame.Forget();
            game.Server.Stop();
            game.Start(layer => game.TapWhenIn(GameAtMap.Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)CDialogWindow.EDialogButton.PLAY_OFFLINE)));
            Assert.True(game.OfferedOffline && game.Map != null, GameAtMap.Chain(App.GameLayer()));
            DRADARIA_Player.GetInstance().AddXp(xp);
            App.SaveManager().SaveAll();
            int saved = DRADARIA_Player.GetInstance().GetXp();
            game.End();
            game.Server.Start();
            return saved;
        }

        void StartOnlineAnswering(CDialogWindow.EDialogButton confirm, bool useLocal)
        {
            bool asked = false, slid = false;
            game.Start(layer =>
            {
                CSaveConflictWindow conflict = GameAtMap.Find<CSaveConflictWindow>(layer, w => true);
                asked |= conflict != null;
                slid |= conflict != null && conflict.IsEasyRunning();
                // Once the window has slid in, a tap near the button's left end: the captions (string ids) are wider than
                // their columns, so the server button lies over the right part of the local one.
                StretchImageButton button = conflict == null ? null : GameAtMap.Find<StretchImageButton>(conflict, b => GameAtMap.Command(b) == (useLocal ? 2071676913u : 3058662389u));
                if (conflict != null && slid && !conflict.IsEasyRunning())
                    GameAtMap.TapAt(game.Applet, button.LocalToGlobalX(button.Height() / 2), button.LocalToGlobalY(button.Height() / 2));
                else if (conflict == null)
                    game.TapWhenIn(GameAtMap.Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)confirm && GameAtMap.Find<CSaveConflictWindow>(layer, w => true) == null));
            });
            Assert.True(asked, "no save conflict");
            Assert.True(game.Map != null, GameAtMap.Chain(App.GameLayer()));
        }
    }
}
