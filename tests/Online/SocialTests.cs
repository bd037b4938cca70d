using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// Two gamers known to the server stand-in, each on a new install of their own: the settings' gamer (Player) and
    /// Friend, whose game runs first (the collection's fixture). Each is the other's LIVE friend.
    /// </summary>
    [Collection("Social")]
    public sealed class SocialTests
    {
        readonly OnlineGame game;

        public SocialTests(SocialGame game) { this.game = game; }

        // The Bar opens the friends window on its guild page; every tab opens, the friends page with the other gamer,
        // whose level and contracts come from the server.
        [Fact]
        public void FriendsWindowFromTheBarWithItsTabs()
        {
            CFriendsWindow friends = OpenFromTheBar(out CTabWindow tabs);
            Assert.Equal((int)CFriendsWindow.ETabType.TAB_TYPE_GUILD, tabs.GetCurrTab());
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_NEWS_FEED);
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_COOPERATION);
            Assert.NotNull(GameAtMap.Find<CChallengesWindow>(friends, w => true));
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_GIFTS);
            Assert.NotNull(GameAtMap.Find<CGiftsWindow>(friends, w => true));
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_FRIENDS);
            CFriendWindow friend = GameAtMap.Find<CFriendWindow>(friends, w => true);
            Assert.NotNull(friend);
            for (int frame = 0; frame < 300 && (byte)GameAtMap.Field(friend, typeof(CFriendWindow), "m_isPopulated") == 0; frame++) game.Applet.RunOneFrame();
            Assert.Equal(1, (byte)GameAtMap.Field(friend, typeof(CFriendWindow), "m_isPopulated"));
            GameAtMap.BackBuffer(game.Applet, "friends-page");
            // Its name, level and contracts lie on three lines, one under the other, inside the row.
            TextWindow level = (TextWindow)GameAtMap.Field(friend, typeof(CFriendWindow), "m_level"), contracts = (TextWindow)GameAtMap.Field(friend, typeof(CFriendWindow), "m_contract");
            TextWindow name = GameAtMap.Find<TextWindow>(level.Parent().Parent(), t => t != level && t != contracts);
            Assert.True(name.LocalToGlobalY(name.Height()) <= level.LocalToGlobalY(0) && level.LocalToGlobalY(level.Height()) <= contracts.LocalToGlobalY(0)
                && contracts.LocalToGlobalY(contracts.Height()) <= friend.LocalToGlobalY(friend.Height()),
                "lines at y " + name.LocalToGlobalY(0) + ", " + level.LocalToGlobalY(0) + ", " + contracts.LocalToGlobalY(0) + " in a row " + friend.Height() + " px high");
            // With more rows the list scrolls: pressed on the friend's Target, dragged up so that the list and the button
            // move with the finger, and released over it, the button starts no targetting mission (nor says no camera is free).
            CFriendListWindow list = GameAtMap.Find<CFriendListWindow>(friends, w => true);
            for (int i = 0; i < 5; i++) list.AddFriend((int)GameAtMap.Field(friend, typeof(CFriendWindow), "m_clientId"));
            for (int frame = 0; frame < 10; frame++) game.Applet.RunOneFrame();
            StretchImageButton target = GameAtMap.Find<StretchImageButton>(friend, b => true);
            int top = target.LocalToGlobalY(0);
            Window front = App.GameLayer().FrontChild();
            GameAtMap.Drag(game.Applet, target.LocalToGlobalX(target.Width() / 2), top + target.Height() / 2, target.LocalToGlobalX(target.Width() / 2), top + target.Height() / 2 - 60);
            Assert.True(top - target.LocalToGlobalY(0) >= 2 * DRADARIA_Button.MAX_DRAG_DELTA * App.Scale(), "the button moved from y " + top + " to " + target.LocalToGlobalY(0));
            Assert.True(App.GameLayer().FrontChild() == front, "in front: " + GameAtMap.Chain(App.GameLayer()));
            Back(friends);

            // A friend picker of 300 friends shows 255 a page; a friend ticked on the second page is chosen by their id.
            CIncentivizedWindow picker = new CIncentivizedWindow(new XString("SEND"));
            for (int i = 0; i < 300; i++) picker.AddFriend(new XString("Friend " + i), 1000 + i);
            picker.ShowPage(1);
            picker.SelectCheckBox(0);
            Assert.Equal(1255, picker.GetSelectedIds()[0]);

            // The hire window's hire keeps the friend it previews.
            CHireFriendWindow hire = new CHireFriendWindow();
            object previewed = GameAtMap.Field(hire, typeof(CHireFriendWindow), "m_FriendInfo");
            Event press = new Event();
            press.m_cmd = GlobalEventIds.EventId_HirePressed;
            hire.OnCommand(ref press);
            Assert.Same(previewed, App.VirtualFriendManager().GetFriend(App.VirtualFriendManager().GetFriendsCount() - 1));
        }

        // One gamer asks the other into the guild (the guild page's RECRUIT) and sends a gift from the gifts page; both
        // reach the other gamer on their next map (the login polls the server's messages): the map gives the gift's item
        // (gserve_gifts.xml: a pack of pistol ammo) and says so, the news page shows the gift and the invitation, whose
        // Accept reaches the first gamer's news as accepted. The other gamer's next game brings neither again.
        [Fact]
        public void GiftAndGuildInvitationReachTheOtherGamer()
        {
            // What a new player has of the gift's ammo, as the other gamer has too.
            int before = DRADARIA_Player.GetInstance().GetAvailableAmmo((CAmmo)App.AmmoManager().getItemById(1));
            string sender = CNGS.GetInstance().GetLocalUser().GetNickName().ToString(), recipient = sender == "Player" ? "Friend" : "Player";
            CFriendsWindow friends = OpenFromTheBar(out CTabWindow tabs);
            SendToTheFriend(GameAtMap.Find<StretchImageButton>(friends, b => GameAtMap.Command(b) == GlobalEventIds.EventId_RecruitPressed));
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_GIFTS);
            // The gift's caption lies on the screen.
            TextWindow name = GameAtMap.Find<TextWindow>(GameAtMap.Find<CGiftsWindow>(friends, w => true), t => t.Width() > 0);
            Assert.InRange(name.LocalToGlobalX(0), 0, 800 - name.Width());
            SendToTheFriend(GameAtMap.Find<CImageButton>(friends, b => GameAtMap.Command(b) == 3122616409u));
            Back(friends);

            Restart(recipient);
            CTextDialog said = Continue<CTextDialog>(w => w.GetType() == typeof(CTextDialog), 600);
            Assert.NotNull(said);
            GameAtMap.BackBuffer(game.Applet, "gift-received");
            CAmmo ammo = (CAmmo)App.AmmoManager().getItemById(1);
            Assert.Equal(before + ammo.getCountInPack(), DRADARIA_Player.GetInstance().GetAvailableAmmo(ammo));
            ChallengesTests.Tap(game.Applet, (Window)GameAtMap.Field(said, typeof(CDialogWindow), "m_positiveButton"));
            friends = OpenFromTheBar(out tabs);
            Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_NEWS_FEED);
            CGiftRecievenewsWindow gift = GameAtMap.Find<CGiftRecievenewsWindow>(friends, w => true);
            Assert.NotNull(gift);
            // Its send-back button holds its caption.
            Window sendBack = (Window)GameAtMap.Field(gift, typeof(CGiftRecievenewsWindow), "m_pSendGiftBackButton"), caption = GameAtMap.Find<TextWindow>(sendBack, t => true);
            Assert.True(caption.LocalToGlobalX(0) >= sendBack.LocalToGlobalX(0) && caption.LocalToGlobalX(caption.Width()) <= sendBack.LocalToGlobalX(sendBack.Width()),
                "caption at x " + caption.LocalToGlobalX(0) + ".." + caption.LocalToGlobalX(caption.Width()) + " in the button at " + sendBack.LocalToGlobalX(0) + ".." + sendBack.LocalToGlobalX(sendBack.Width()));
            CGuildInviteNewsWindow invitation = GameAtMap.Find<CGuildInviteNewsWindow>(friends, w => true);
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<StretchImageButton>(invitation, b => GameAtMap.Command(b) == 2100762434u));
            Sent();
            Back(friends);

            // Its next game on the same install: the messages it acknowledged left the server's queue, none comes again.
            game.End();
            game.Start(null);
            Continue<Window>(w => false, 150);
            Assert.Equal(before + ammo.getCountInPack(), DRADARIA_Player.GetInstance().GetAvailableAmmo((CAmmo)App.AmmoManager().getItemById(1)));
            Assert.Equal(0, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_GIFT_RECEIVED) + App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_GUILD_INVITE));

            Restart(sender);
            Continue<Window>(w => false, 150);
            Assert.Equal(1, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_GUILD_INVITE_ACCEPTED));
        }

        /// <summary>The button asks which friends to send to; the one friend is chosen and it is sent.</summary>
        void SendToTheFriend(Window button)
        {
            ChallengesTests.Tap(game.Applet, button);
            ChooseTheFriend(100);
        }

        /// <summary>The friend chosen in the friend picker, when it has come in within the frames, and accepted.</summary>
        internal void ChooseTheFriend(int frames)
        {
            CIncentivizedWindow choice = ChallengesTests.Shown<CIncentivizedWindow>(game.Applet, frames);
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<CCheckBox>(choice, b => true));
            // Tapped at its left edge: Ignore's button, as wide as its placeholder caption, lies over Accept's right part.
            CImageButton accept = GameAtMap.Find<CImageButton>(choice, b => GameAtMap.Command(b) == GlobalEventIds.EventId_HirePressed);
            GameAtMap.TapAt(game.Applet, accept.LocalToGlobalX(4), accept.LocalToGlobalY(accept.Height() / 2));
            Sent();
        }

        internal void Sent()
        {
            for (int frame = 0; frame < 300 && CNGS.GetInstance().GetLocalUser().GetMessageQueue().isBusyWriting(); frame++) game.Applet.RunOneFrame();
        }

        /// <summary>The gamer's game on a new install of their own, to the map.</summary>
        internal void Restart(string gamertag)
        {
            game.End();
            SocialGame.Gamertag(gamertag);
            OnlineGame.Forget();
            game.Start(null);
            Assert.True(game.Map != null, GameAtMap.Chain(App.GameLayer()));
        }

        internal CFriendsWindow OpenFromTheBar(out CTabWindow tabs)
        {
            Continue<Window>(w => false, 150);
            AchievementsTests.TapIcon<CGPSBar>(game.Applet);
            CFriendsWindow friends = ChallengesTests.Shown<CFriendsWindow>(game.Applet, 300);
            tabs = (CTabWindow)GameAtMap.Field(friends, typeof(CFriendsWindow), "m_tab");
            return friends;
        }

        /// <summary>
        /// The first T that fits and has come in, within the frames; the day's new challenges, which the map shows on
        /// an online start, are put off with their Continue button meanwhile.
        /// </summary>
        internal T Continue<T>(System.Func<T, bool> fits, int frames) where T : Window
        {
            T shown = null;
            for (int frame = 0; frame < frames && shown == null; frame++)
            {
                game.Applet.RunOneFrame();
                CChallengesDialog challenges = GameAtMap.Find<CChallengesDialog>(App.GameLayer(), w => !w.IsEasyRunning() && !w.IsOpeningOrClosing());
                if (challenges != null) ChallengesTests.Tap(game.Applet, (Window)GameAtMap.Field(challenges, typeof(CDialogWindow), "m_negativeButton"));
                shown = GameAtMap.Find<T>(App.GameLayer(), w => fits(w) && !w.IsEasyRunning());
            }
            return shown;
        }

        void Back(CFriendsWindow friends)
        {
            ChallengesTests.Tap(game.Applet, (Window)GameAtMap.Field(friends, typeof(CBaseScreen), "m_pBackButton"));
            AchievementsTests.Settle(game.Applet);
        }

        /// <summary>A tab tapped at its caption, as ShopTests taps the shop's.</summary>
        internal void Tab(CTabWindow tabs, CFriendsWindow.ETabType tab)
        {
            CRectangle caption = tabs.GetCaptionRectangle((int)tab);
            GameAtMap.TapAt(game.Applet, tabs.LocalToGlobalX(caption.m_x + caption.m_dx / 2), tabs.LocalToGlobalY(caption.m_y + caption.m_dy / 2));
            for (int frame = 0; frame < 30; frame++) game.Applet.RunOneFrame();
            Assert.Equal((int)tab, tabs.GetCurrTab());
            GameAtMap.BackBuffer(game.Applet, "friends-" + tab);
        }
    }

    /// <summary>Friend's game, after the settings' gamer has played once: both are known to the server.</summary>
    public sealed class SocialGame : OnlineGame, System.IDisposable
    {
        public SocialGame()
        {
            End();
            Gamertag("Friend");
            Forget();
            Start(null);
            Assert.True(Map != null, "the city map never came to the front: " + GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>Another gamer signs in to the phone's LIVE account.</summary>
        public static void Gamertag(string gamertag) => typeof(Gamer).GetProperty("Gamertag").SetValue(Gamer.SignedInGamers[0], gamertag);

        // The settings' gamer again, for the games after this collection.
        public new void Dispose()
        {
            Gamertag("Player");
            base.Dispose();
        }
    }

    [CollectionDefinition("Social")]
    public sealed class SocialCollection : ICollectionFixture<SocialGame> { }
}
