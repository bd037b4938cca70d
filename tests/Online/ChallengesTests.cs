using System;
using com.zenmetor.shared;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// Each test has a game of its own, started online on a new install (its collection's fixture): a fresh server stand-in
    /// knows no user of an install that an earlier game left.
    /// </summary>
    [Collection("Challenges")]
    public sealed class ChallengesTests
    {
        readonly OnlineGame game;

        public ChallengesTests(OnlineGame game) { this.game = game; }

        // Online from the start, the network time starts the day's challenges (challenges.xml): the map shows them
        // in the new-challenges dialog, which names them, and its View opens the friends window on their list.
        [Fact]
        public void NewChallengesDialogFromTheMapAndViewOpensTheirList()
        {
            CChallengesDialog dialog = Shown<CChallengesDialog>(1500);
            CVector<CChallenge> active = App.ChallengeManager().GetActiveChallenges();
            Assert.Equal(3, active.Size());
            string message = (string)((TextWindow)GameAtMap.Field(dialog, typeof(CChallengesDialog), "m_pChallengesText")).Text();
            for (int i = 0; i < 3; i++) Assert.Contains((string)active[i].GetName(), message);
            GameAtMap.BackBuffer(game.Applet, "challenges-dialog");

            Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton"));
            CFriendsWindow friends = Shown<CFriendsWindow>(300);
            CChallengesWindow challenges = GameAtMap.Find<CChallengesWindow>(friends, w => true);
            Assert.NotNull(challenges);
            Assert.Equal(3, ((CVector<CChallengeWindow>)GameAtMap.Field(challenges, typeof(CChallengesWindow), "m_challengeWindows")).Size());
            for (int frame = 0; frame < 30; frame++) game.Applet.RunOneFrame();
            GameAtMap.BackBuffer(game.Applet, "challenges-list");
            Tap((Window)GameAtMap.Field(friends, typeof(CBaseScreen), "m_pBackButton"));
            AchievementsTests.Settle(game.Applet);
        }

        /// <summary>
        /// The first T that comes in, once the map's other windows (what's new, item introductions and the shop they
        /// open) are closed with the back key, as a person closes them.
        /// </summary>
        internal static T Shown<T>(PXNA.CGameApplet applet, int frames) where T : Window
        {
            T shown = null;
            for (int frame = 0; frame < frames && shown == null; frame++)
            {
                applet.RunOneFrame();
                shown = GameAtMap.Find<T>(App.GameLayer(), w => w.IsEasyExist() && !w.IsEasyRunning() && !w.IsOpeningOrClosing());
                Window front = App.GameLayer().FrontChild();
                if (shown == null && frame % 15 == 14 && front != null && !(front is T) && !front.IsEasyRunning() && !front.IsClosed() && !front.IsOpeningOrClosing() && GameAtMap.Find<DRADARIA_GPSMap>(front, m => true) == null && !(front is DRADARIA_GPSMap))
                    WindowApp.HandleCommand(GlobalEventIds.EventId_InputBack);
            }
            Assert.True(shown != null, typeof(T).Name + ": " + GameAtMap.Chain(App.GameLayer()));
            return shown;
        }

        T Shown<T>(int frames) where T : Window => Shown<T>(game.Applet, frames);

        internal static void Tap(PXNA.CGameApplet applet, Window w) => GameAtMap.TapAt(applet, w.LocalToGlobalX(w.Width() / 2), w.LocalToGlobalY(w.Height() / 2));

        void Tap(Window w) => Tap(game.Applet, w);
    }

    [Collection("FiveDaysBonus")]
    public sealed class FiveDaysBonusTests
    {
        readonly OnlineGame game;

        public FiveDaysBonusTests(OnlineGame game) { this.game = game; }

        // The player's first day gives no bonus. The phone leaves the game in the background and comes back a day
        // later by the server's clock: the online service resyncs its network time, and the map gives the first day's
        // cash of five_days_bonus.xml in the five-day bonus dialog.
        [Fact]
        public void FiveDayBonusOnALaterDay()
        {
            AchievementsTests.Settle(game.Applet);
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            int money = player.GetMoney();
            game.Server.ClockOffset = TimeSpan.FromDays(1);
            try
            {
                BackgroundAndBack();
                CFiveDaysBonusDialog bonus = ChallengesTests.Shown<CFiveDaysBonusDialog>(game.Applet, 1500);
                Assert.Equal(0, App.FiveDaysBonus().GetDay());
                Assert.Equal(money + 100, player.GetMoney());
                GameAtMap.BackBuffer(game.Applet, "five-day-bonus");
                // What it shows (the five days, the header lines) and its OK button lie inside it, on the screen.
                Window ok = (Window)GameAtMap.Field(bonus, typeof(CDialogWindow), "m_positiveButton");
                var shown = new System.Collections.Generic.List<Window> { ok };
                GameAtMap.Find<TextWindow>((Window)GameAtMap.Field(bonus, typeof(CFiveDaysBonusDialog), "m_pContainer"), t => { shown.Add(t); return false; });
                Assert.Equal(5, shown.FindAll(w => w is TextWindow t && ((string)t.Text()).StartsWith("Day ")).Count);
                Assert.True(bonus.LocalToGlobalX(0) >= 0 && bonus.LocalToGlobalX(bonus.Width()) <= 800 && bonus.LocalToGlobalY(0) >= 0 && bonus.LocalToGlobalY(bonus.Height()) <= 480);
                foreach (Window w in shown)
                    Assert.True(GameAtMap.Within(w, bonus),
                        (w is TextWindow t ? (string)t.Text() : "OK") + " at x " + w.LocalToGlobalX(0) + ".." + w.LocalToGlobalX(w.Width()) + ", y " + w.LocalToGlobalY(0) + ".." + w.LocalToGlobalY(w.Height()));
                ChallengesTests.Tap(game.Applet, ok);
            }
            finally
            {
                game.Server.ClockOffset = TimeSpan.Zero;
            }
            // Today again, by the server's clock.
            BackgroundAndBack();
            AchievementsTests.Settle(game.Applet);
        }

        /// <summary>The phone sends the game to the background and brings it back, as the applet hears it.</summary>
        void BackgroundAndBack()
        {
            foreach (string name in new[] { "OnDeactivated", "OnActivated" })
            {
                typeof(PXNA.CGameApplet).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(game.Applet, new object[] { game.Applet, EventArgs.Empty });
                game.Applet.RunOneFrame();
            }
        }
    }

    /// <summary>A day's challenge shared with the friend, on two gamers' games as SocialTests plays them.</summary>
    [Collection("ChallengeShare")]
    public sealed class ChallengeShareTests
    {
        readonly SocialGame game;
        readonly SocialTests social;

        public ChallengeShareTests(SocialGame game) { this.game = game; social = new SocialTests(game); }

        // The cooperation page's SHARE on a challenge opens the friend picker; with the friend ticked, its SHARE sends
        // the invitation and closes the picker, and the friend's next game has the challenge invitation in its news.
        [Fact]
        public void SharedChallengeClosesThePickerAndReachesTheFriend()
        {
            string friend = CNGS.GetInstance().GetLocalUser().GetNickName().ToString() == "Player" ? "Friend" : "Player";
            CFriendsWindow friends = social.OpenFromTheBar(out CTabWindow tabs);
            social.Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_COOPERATION);
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<StretchImageButton>(friends, b => GameAtMap.Command(b) == GlobalEventIds.EventId_ShowShareChallengeDialog));
            social.ChooseTheFriend(100);
            Assert.True(new GameAtMap(game.Applet).RunUntil(() => GameAtMap.Find<CIncentivizedWindow>(App.GameLayer(), w => true) == null, 300), GameAtMap.Chain(App.GameLayer()));

            string sharer = CNGS.GetInstance().GetLocalUser().GetNickName().ToString();
            social.Restart(friend);
            social.Continue<Window>(w => false, 150);
            Assert.Equal(1, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE));

            // The friend completes the shared challenge: the sharer's next game says so, and its OK takes the news away.
            CVector<SMessage> invites = new CVector<SMessage>();
            App.NewsFeedManager().GetNewsByType(ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE, ref invites);
            App.ChallengeManager().GetChallengeById(((SMissionInviteMessage)invites[0]).missionId).ForceCompleteChallenge();
            social.Sent();
            social.Restart(sharer);
            CTextDialog completed = social.Continue<CTextDialog>(w => w.GetType().Name == "CChallengeCompletedDialog", 600);
            Assert.True(completed != null, GameAtMap.Chain(App.GameLayer()));
            Assert.Equal(1, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE));
            ChallengesTests.Tap(game.Applet, (Window)GameAtMap.Field(completed, typeof(CDialogWindow), "m_positiveButton"));
            Assert.Equal(0, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE));

            // The sharer's games on two new installs share it once more each: the friend's next game shows both invitations.
            for (int install = 0; install < 2; install++)
            {
                social.Restart(sharer);
                friends = social.OpenFromTheBar(out tabs);
                social.Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_COOPERATION);
                ChallengesTests.Tap(game.Applet, GameAtMap.Find<StretchImageButton>(friends, b => GameAtMap.Command(b) == GlobalEventIds.EventId_ShowShareChallengeDialog));
                social.ChooseTheFriend(100);
            }
            social.Restart(friend);
            Assert.NotNull(social.Continue<CTextDialog>(w => w.GetType() == typeof(CTextDialog), 600));
            Assert.Equal(2, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE));
        }
    }

    [CollectionDefinition("ChallengeShare")]
    public sealed class ChallengeShareCollection : ICollectionFixture<SocialGame> { }

    [CollectionDefinition("Challenges")]
    public sealed class ChallengesCollection : ICollectionFixture<OnlineGame> { }

    [CollectionDefinition("FiveDaysBonus")]
    public sealed class FiveDaysBonusCollection : ICollectionFixture<OnlineGame> { }
}
