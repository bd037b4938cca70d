using System;
using System.IO.IsolatedStorage;
using com.zenmetor.shared;
using ContractKillers;
using Tests.Jobs;
using Xunit;

namespace Tests.Tutorial
{
    /// <summary>
    /// A new player's game: the application data that an earlier game in this process saved is removed and the player
    /// made afresh before it starts, with the tutorial at its start.
    /// </summary>
    public sealed class NewPlayerGame : GameAtMap
    {
        public NewPlayerGame() : base(FreshData()) { }

        static int FreshData()
        {
            // What the tests before this game left in the process: the game's managers (as GameAtMap.Dispose drops them),
            // the application data, the player and the online service's user and login.
            if (App.Instance() != null) App.ClearGameData();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) Empty(store, "");
            foreach ((Type type, string field) in new[] { (typeof(DRADARIA_Player), "m_instance"), (typeof(CNGS), "mInstance"), (typeof(CNGSLoginFlow), "mInstance") })
                type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            return (int)ETutorialStateId.TSTATE_START_FIRST_MISSION;
        }

        static void Empty(IsolatedStorageFile store, string folder)
        {
            foreach (string file in store.GetFileNames(folder + "*")) store.DeleteFile(folder + file);
            foreach (string sub in store.GetDirectoryNames(folder + "*"))
            {
                Empty(store, folder + sub + "/");
                store.DeleteDirectory(folder + sub);
            }
        }

        public static int State => DRADARIA_Player.GetInstance().GetTutorialState();

        /// <summary>The tutorial's message for the step: it is shown, and taken with OK (with the map's own one-time news,
        /// if any, after it; a few dialogs at the most).</summary>
        public void Message(string id)
        {
            RunUntil(() => id.Equals(Field(App.TutorialManager(), typeof(CTutorialManager), "m_lastMessageId")), 60);
            Assert.Equal(id, Field(App.TutorialManager(), typeof(CTutorialManager), "m_lastMessageId"));
            CDialogWindow dialog = null;
            Window ok = null;
            for (int shown = 0; shown < 5 && RunUntil(() => (dialog = Find<CDialogWindow>(App.GameLayer(), d => true)) != null, 90); shown++)
            {
                Assert.True(RunUntil(() => !dialog.IsEasyRunning() && !dialog.IsOpeningOrClosing()
                    && (ok = (Window)Field(dialog, typeof(CDialogWindow), "m_positiveButton")).Flag(Window.FLAG_VISIBLE), 300));
                Tap(ok);
                RunUntil(() => false, 20);
            }
        }

        /// <summary>The first window of type T under w once it has come in.</summary>
        public T Shown<T>(Window under, Func<T, bool> fits = null) where T : Window
        {
            T w = null;
            Assert.True(RunUntil(() => (w = Find<T>(under, t => !t.IsEasyRunning() && !t.IsOpeningOrClosing() && (fits == null || fits(t)))) != null, 300),
                typeof(T).Name + ": " + Chain(App.GameLayer()));
            return w;
        }

        /// <summary>A tap near a button's upper left corner: placeholder art leaves its own small buttons (a weapon's XP
        /// badge) over its centre.</summary>
        public void TapCorner(Window w) => TapAt(w.LocalToGlobalX(3), w.LocalToGlobalY(3));

        /// <summary>An item of the map (informant, shop, home), brought to the screen and tapped where the map draws it.</summary>
        public void TapMapItem<T>(Func<T, bool> fits = null, Func<T, CGPSItem> part = null) where T : CGPSItem
        {
            DRADARIA_GPSMap map = DRADARIA_GPSMap.GetInstance();
            Assert.True(RunUntil(() => TopMap() != null, 300), Chain(App.GameLayer()));
            CVector<CGPSItem> items = (CVector<CGPSItem>)Field(map, typeof(DRADARIA_GPSMap), "m_items");
            CGPSItem item = null;
            for (int i = 0; i < items.Size(); i++) if (items.ElementAt(i) is T t && (fits == null || fits(t))) item = part == null ? t : part(t);
            new HuntTests(this).TapItem(map, item);
        }

        /// <summary>In the open shop: an item's button, its Buy, and back out of its window.</summary>
        public void Buy(CRegularShop shop, CItem.EItemTypes type, int id)
        {
            CShopItemButton button = Shown<CShopItemButton>(shop, b => (int)Field(b, typeof(CShopItemButton), "m_type") == (int)type && (int)Field(b, typeof(CShopItemButton), "m_id") == id);
            // Its tab page fades in after a tab change.
            Assert.True(RunUntil(() => { for (Window w = button; w != shop; w = w.Parent()) if (w.IsEasyRunning() || w.IsOpeningOrClosing()) return false; return true; }, 300));
            Tap(button);
            CShopItemInfoWindow info = Shown<CShopItemInfoWindow>(shop);
            Tap((Window)Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            RunUntil(() => false, 20);
        }

        /// <summary>The hunt the map has started, played as a person does: a tap once it has loaded, the scope button, the
        /// fire button (the aim rests on the boss's head), the result (HuntTests.Result), then its OK, back to the map.</summary>
        public void WinHunt()
        {
            CLoadingScreen loading = null;
            Assert.True(RunUntil(() => (loading = Find<CLoadingScreen>(App.GameLayer(), w => true)) != null
                && (bool)Field(loading, typeof(CLoadingScreen), "m_bIsLoadingFinished"), 900), Chain(App.GameLayer()));
            TapAt(400, 240);
            CSwerveGame hunt = App.DGH().getCSwerveGame();
            RunUntil(() => hunt.GetCurState() == (int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING
                && App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse(), 600);
            GamePlayHUD hud = (GamePlayHUD)Field(hunt, typeof(CSwerveGame), "m_gp_hud");
            Collision scope = (Collision)Field(hud, typeof(GamePlayHUD), "scopeButtonCol"), fire = (Collision)Field(hud, typeof(GamePlayHUD), "fireButtonCol");
            TapAt(scope.GetCenterX(), scope.GetCenterY());
            RunUntil(() => hud.isScopeMode() && !hud.isAnimatingModel(), 300);
            TapAt(fire.GetCenterX(), fire.GetCenterY());
            CBountyResultScreen result = new HuntTests(this).Result();
            Assert.True(App.HuntingInfo().IsPlayerWin());
            BackBuffer("tutorial-hunt-won");
            RunUntil(() => false, 60);
            Tap(Find<StretchImageButton>(result, b => Command(b) == CEventIDHash.EVENT_CLOSE_RESULT_MISSION_SCREEN));
        }

        public void Back(CBaseScreen screen)
        {
            Assert.True(RunUntil(() => !screen.IsEasyRunning() && !screen.IsOpeningOrClosing(), 300));
            Tap((Window)Field(screen, typeof(CBaseScreen), "m_pBackButton"));
            RunUntil(() => false, 30);
        }
    }

    [CollectionDefinition("Tutorial")]
    public sealed class TutorialCollection { }

    [Collection("Tutorial")]
    public sealed class TutorialTests
    {
        // A new player, from the start: the first map starts the first mission's hunt, which the player wins; the map
        // opens the shop on its ammo tab, the only tab open: the player buys bullets, closes the shop, takes the second
        // story mission from the blinking informant and wins its hunt at the blinking camera; then the rest of the tutorial.
        [Fact]
        public void NewPlayerFromTheStartThroughTheTutorial()
        {
            using (NewPlayerGame game = new NewPlayerGame())
            {
                Assert.Equal((int)ETutorialStateId.TSTATE_AMMO_SHOP, NewPlayerGame.State);
                Assert.Equal(CTutorialManager.TUTORIAL_MISSION_1_MISSION_ID, App.HuntingInfo().GetMissionId());
                game.WinHunt();

                CRegularShop shop = game.Shown<CRegularShop>(App.GameLayer());
                game.Message("IDS_TUTORIAL_BUY_BULLETS");
                CTabWindow tabs = (CTabWindow)GameAtMap.Field(shop, typeof(CShopWindow), "m_tab");
                CRectangle weapons = tabs.GetCaptionRectangle((int)CShopWindow.ETab.TAB_WEAPONS);
                game.TapAt(tabs.LocalToGlobalX(weapons.m_x + weapons.m_dx / 2), tabs.LocalToGlobalY(weapons.m_y + weapons.m_dy / 2));
                game.Message("IDS_TUTORIAL_BUY_BULLETS_BLOCKED_ELEMENT");
                Assert.Equal((int)CShopWindow.ETab.TAB_AMMO, tabs.GetCurrTab());
                game.BackBuffer("tutorial-ammo-shop");
                // The shop's own back button is refused there as the back key is: the shop stays and the game goes on.
                game.Back(shop);
                Assert.True(!game.Applet.backKeyExit && game.Shown<CRegularShop>(App.GameLayer()) == shop && NewPlayerGame.State == (int)ETutorialStateId.TSTATE_AMMO_SHOP);
                game.Message("IDS_TUTORIAL_BUY_BULLETS_BLOCKED_ELEMENT");

                game.Buy(shop, CItem.EItemTypes.TYPE_AMMO, App.AmmoManager().GetAmmoByType(new XString("pistol")).getId());
                Assert.Equal((int)ETutorialStateId.TSTATE_AMMO_SHOP_AMMO_BOUGHT, NewPlayerGame.State);
                game.Message("IDS_TUTORIAL_BUY_BULLETS_COMPLETE");
                game.Back(shop);
                Assert.Equal((int)ETutorialStateId.TSTATE_MAP_FIRST_TIME, NewPlayerGame.State);
                game.Message("IDS_TUTORIAL_CITY_MAP_FIRST_SEEN");

                game.TapMapItem<CGPSMissionInformant>(i => (bool)GameAtMap.Field(i, typeof(CGPSItem), "m_visible"));
                Assert.True(game.RunUntil(() => NewPlayerGame.State == (int)ETutorialStateId.TSTATE_MAP_MISSION_TAKEN, 60));
                game.Message("IDS_TUTORIAL_CITY_MAP_FIRST_SEEN");
                game.BackBuffer("tutorial-mission-taken");
                game.TapMapItem<CGPSHaunt>(h => h.GetCameras().ElementAt(0).HasHuntingItem(), h => h.GetCameras().ElementAt(0));
                CBeforeHuntDialog before = game.Shown<CBeforeHuntDialog>(App.GameLayer());
                game.Tap((Window)GameAtMap.Field(before, typeof(CDialogWindow), "m_positiveButton"));
                Assert.True(game.RunUntil(() => NewPlayerGame.State == (int)ETutorialStateId.TSTATE_WEAPON_SHOP, 60));
                Assert.Equal(CTutorialManager.TUTORIAL_MISSION_2, App.HuntingInfo().GetMissionId());
                game.WinHunt();

                // The map opens the shop on its weapons: the player buys the tutorial's weapon, goes home, puts it in the
                // second slot, leaves home, and the map ends the tutorial and starts the after-tutorial login.
                shop = game.Shown<CRegularShop>(App.GameLayer());
                game.Message("IDS_TUTORIAL_BUY_NEW_WEAPON");
                game.Buy(shop, CItem.EItemTypes.TYPE_WEAPON, CTutorialManager.TUTORIAL_WEAPON_BUY_WID);
                Assert.Equal((int)ETutorialStateId.TSTATE_WEAPON_SHOP_RIFLE_BOUGHT, NewPlayerGame.State);
                game.Back(shop);
                Assert.Equal((int)ETutorialStateId.TSTATE_MAP_GO_HOME, NewPlayerGame.State);
                game.Message("IDS_TUTORIAL_GO_HOME");

                game.TapMapItem<CGPSNetwork>();
                DRADARIA_NetworkWindow home = game.Shown<DRADARIA_NetworkWindow>(App.GameLayer());
                Assert.Equal((int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON, NewPlayerGame.State);
                game.Message("IDS_TUTORIAL_PRESS_ON_WEAPON");
                Assert.Null(GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => true));
                game.BackBuffer("tutorial-home");
                game.Back(home);
                Assert.True(!game.Applet.backKeyExit && game.Shown<DRADARIA_NetworkWindow>(App.GameLayer()) == home && NewPlayerGame.State == (int)ETutorialStateId.TSTATE_HOME_PRESS_WEAPON);

                game.TapCorner((Window)GameAtMap.Field(home, typeof(DRADARIA_NetworkWindow), "m_pWeaponSlot2"));
                CMainItemScreen choice = game.Shown<CMainItemScreen>(App.GameLayer());
                Assert.Equal((int)ETutorialStateId.TSTATE_WEAPON_CHOICE, NewPlayerGame.State);
                game.Message("IDS_TUTORIAL_CHOOSE_RIFLE");
                game.Back(choice);
                Assert.True(game.Shown<CMainItemScreen>(App.GameLayer()) == choice && NewPlayerGame.State == (int)ETutorialStateId.TSTATE_WEAPON_CHOICE);
                game.TapCorner(game.Shown<DRADARIA_WeaponButton>(choice, b => b.getWindowID() == CTutorialManager.TUTORIAL_WEAPON_BUY_WID && GameAtMap.Command(b) == GlobalEventIds.EventId_ItemButtonPressed));
                Assert.Equal((int)ETutorialStateId.TSTATE_MAP_RANDOM_INFORMANTS, NewPlayerGame.State);
                game.Back(choice);
                Assert.Equal(CTutorialManager.TUTORIAL_WEAPON_BUY_WID, App.DGH().GetGamePlayManager().GetWeapon02().getId());
                game.Back(home);

                Assert.True(game.RunUntil(() => NewPlayerGame.State == (int)ETutorialStateId.TSTATE_FINISHED, 120), GameAtMap.Chain(App.GameLayer()));
                Assert.IsType<XboxLiveLoginStep>(CNGSLoginFlow.GetInstance().GetStep(0));
                Assert.Equal("IDS_TUTORIAL_FINISH", GameAtMap.Field(App.TutorialManager(), typeof(CTutorialManager), "m_lastMessageId"));
                game.BackBuffer("tutorial-finished");
            }
        }
    }
}
