using com.zenmetor.shared;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The story mission's 3D hunt, from the map's informant: the before-hunt dialog, the hunt's load, the HUD, and back
    /// to the map, by taps where the game draws its buttons.
    /// </summary>
    [Collection("Game")]
    public sealed class HuntTests
    {
        private const int MISSION = 1;
        private readonly GameAtMap game;

        public HuntTests(GameAtMap game) { this.game = game; }

        [Fact]
        public void MissionFromInformantHeadShotRewardedBackOnMap()
        {
            CSwerveGame hunt = StartMission();
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            int money = player.GetMoney(), xp = player.GetXp(), headshots = player.GetGameStats().GetHeadshotsNumber();

            CBountyResultScreen result = HeadShot(hunt);
            Assert.Equal(headshots + 1, player.GetGameStats().GetHeadshotsNumber());
            Assert.True(App.HuntingInfo().IsPlayerWin());
            game.RunUntil(() => false, 60);
            game.BackBuffer("hunt-result");
            game.Tap(GameAtMap.Find<StretchImageButton>(result, b => GameAtMap.Command(b) == CEventIDHash.EVENT_CLOSE_RESULT_MISSION_SCREEN));

            // The map, rebuilt, opens the shop on its ammo after a won hunt; its back button returns to the map.
            CRegularShop shop = null;
            Assert.True(game.RunUntil(() => (shop = GameAtMap.Find<CRegularShop>(App.GameLayer(), w => !w.IsEasyRunning())) != null, 900), GameAtMap.Chain(App.GameLayer()));
            game.Tap((Window)GameAtMap.Field(shop, typeof(CBaseScreen), "m_pBackButton"));
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.RunUntil(() => false, 30);
            game.BackBuffer("hunt-map-after");

            Assert.True(player.IsMissionCompleted(MISSION));
            Assert.Equal(money + App.MissionManager().GetMissionById(MISSION).GetRewardMoney(), player.GetMoney());
            Assert.True(player.GetXp() > xp || player.GetLvl() > 1);
            XDictionary saved = App.SaveManager().GetRootElement(CSaveManager.RootType.Player, false).Dict("player");
            Assert.Equal(player.GetMoney(), CXmlHelper.GetAttributeValue(saved, "points").ToInt());
        }

        [Fact]
        public void PauseReturnToMapEndsHuntAsRefusal()
        {
            CSwerveGame hunt = StartMission();
            int money = DRADARIA_Player.GetInstance().GetMoney();

            // The HUD's pause button stops the hunt's time; CONTINUE goes on.
            Pause();
            Assert.Equal(0f, App.TimeSpeed());
            game.BackBuffer("hunt-pause");
            Press(Commands.ResumeGame);
            Assert.True(game.RunUntil(() => App.TimeSpeed() == 1f && GameAtMap.Find<CSettingsWindow>(App.GameLayer(), w => true) == null, 300), GameAtMap.Chain(App.GameLayer()));

            // RETURN TO GPS asks first: CANCEL stays in the hunt, OK ends it.
            Pause();
            Press(Commands.ReturnToGps);
            Answer(false);
            Assert.True(game.RunUntil(() => hunt.GetCurState() == (int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING && GameAtMap.Find<CTextDialog>(App.GameLayer(), w => true) == null, 300), GameAtMap.Chain(App.GameLayer()));
            Pause();
            Press(Commands.ReturnToGps);
            Answer(true);
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 900), GameAtMap.Chain(App.GameLayer()));

            Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT, App.HuntingInfo().GetBountyResult());
            Assert.Equal(EHuntResult.RESULT_FAIL, DRADARIA_Player.GetInstance().GetLastHuntResult());
            Assert.False(DRADARIA_Player.GetInstance().IsMissionCompleted(MISSION));
            Assert.Equal(money, DRADARIA_Player.GetInstance().GetMoney());
        }

        /// <summary>
        /// From the map: the mission's informant, its camera, OK in the before-hunt dialog, the hunt's load, a tap, the
        /// hunt with its HUD ready. The player has mission 1 open (a test before may have completed it).
        /// </summary>
        private CSwerveGame StartMission()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));
            new ShopTests(game).QuietMap();
            DRADARIA_GPSMap map = GameAtMap.TopMap();
            object completed = GameAtMap.Field(DRADARIA_Player.GetInstance(), typeof(DRADARIA_Player), "m_completedMissions");
            completed.GetType().GetMethod("RemoveAllElements").Invoke(completed, null);
            typeof(DRADARIA_GPSMap).GetMethod("UpdateMissionInformants", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(map, null);

            CVector<CGPSItem> items = (CVector<CGPSItem>)GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_items");
            CGPSMissionInformant informant = null;
            for (int i = 0; i < items.Size(); i++)
                if (items.ElementAt(i) is CGPSMissionInformant m && m.GetMissionId() == MISSION) informant = m;
            TapItem(map, informant);
            // The camera the informant put the mission on.
            CGPSHauntCamera camera = null;
            for (int i = 0; i < items.Size(); i++)
                if (items.ElementAt(i) is CGPSHaunt h)
                    for (int c = 0; c < h.GetCameraCount(); c++)
                        if (h.GetCameras().ElementAt(c).HasHuntingItem()) camera = h.GetCameras().ElementAt(c);
            return StartHunt(map, camera);
        }

        /// <summary>From the map: the camera, OK in the before-hunt dialog, the hunt's load, a tap, the hunt with its HUD ready.</summary>
        internal CSwerveGame StartHunt(DRADARIA_GPSMap map, CGPSHauntCamera camera)
        {
            TapItem(map, camera);
            CBeforeHuntDialog dialog = null;
            Assert.True(game.RunUntil(() => (dialog = GameAtMap.Find<CBeforeHuntDialog>(App.GameLayer(), d => !d.IsOpeningOrClosing() && !d.IsEasyRunning())) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("hunt-before");
            return LoadHunt(dialog);
        }

        /// <summary>OK in the dialog before the hunt, the hunt's load, a tap, the hunt with its HUD ready.</summary>
        internal CSwerveGame LoadHunt(CDialogWindow dialog)
        {
            game.Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton"));

            CLoadingScreen loading = null;
            Assert.True(game.RunUntil(() => (loading = GameAtMap.Find<CLoadingScreen>(App.GameLayer(), w => true)) != null
                && (bool)GameAtMap.Field(loading, typeof(CLoadingScreen), "m_bIsLoadingFinished"), 900), GameAtMap.Chain(App.GameLayer()));
            game.TapAt(400, 240);
            CSwerveGame hunt = App.DGH().getCSwerveGame();
            Assert.True(game.RunUntil(() => hunt.GetCurState() == (int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING
                && App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse(), 600), "state " + hunt.GetCurState());
            game.RunUntil(() => false, 30);
            game.BackBuffer("hunt-hud");
            return hunt;
        }

        /// <summary>
        /// The scope button, then the fire button: the aim rests on the boss's head. Then the boss's death and the result.
        /// </summary>
        internal CBountyResultScreen HeadShot(CSwerveGame hunt)
        {
            GamePlayHUD hud = (GamePlayHUD)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud");
            TapCentre((Collision)GameAtMap.Field(hud, typeof(GamePlayHUD), "scopeButtonCol"));
            Assert.True(game.RunUntil(() => hud.isScopeMode() && !hud.isAnimatingModel(), 300), "the scope never came up");
            game.BackBuffer("hunt-scope");
            TapCentre((Collision)GameAtMap.Field(hud, typeof(GamePlayHUD), "fireButtonCol"));
            return Result();
        }

        /// <summary>The result of the hunt, once it has come in; a level-up window or a challenge's dialog before it is
        /// answered with OK.</summary>
        internal CBountyResultScreen Result()
        {
            CBountyResultScreen result = null;
            Assert.True(game.RunUntil(() =>
            {
                PXNA.CLevelUpWindow levelUp = GameAtMap.Find<PXNA.CLevelUpWindow>(App.GameLayer(), w => !w.IsOpeningOrClosing() && !w.IsEasyRunning());
                if (levelUp != null) game.Tap(GameAtMap.Find<StretchImageButton>(levelUp, b => GameAtMap.Command(b) == (uint)Widget_command.CMD_CLOSE_ACK_DIALOG));
                // Online, a day's challenge completed in the hunt says so first (a CTextDialog), answered with OK.
                CTextDialog said = GameAtMap.Find<CTextDialog>(App.GameLayer(), w => w.GetType() == typeof(CTextDialog) && !w.IsOpeningOrClosing() && !w.IsEasyRunning());
                if (said != null) game.Tap((Window)GameAtMap.Field(said, typeof(CDialogWindow), "m_positiveButton"));
                return (result = GameAtMap.Find<CBountyResultScreen>(App.GameLayer(), w => !w.IsEasyRunning())) != null;
            }, 900), "no result screen: " + GameAtMap.Chain(App.GameLayer()));
            return result;
        }

        internal void TapItem(DRADARIA_GPSMap map, CGPSItem item)
        {
            Assert.NotNull(item);
            game.TapAt(map.LocalToGlobalX(map.GetX() + item.GetX() + item.GetWidth() / 2), map.LocalToGlobalY(map.GetY() + item.GetY() + item.GetHeight() / 2));
            game.RunUntil(() => false, 30);
        }

        private void TapCentre(Collision button) => game.TapAt(button.GetCenterX(), button.GetCenterY());

        /// <summary>The HUD's pause button.</summary>
        internal void Pause()
        {
            game.Tap(GameAtMap.Find<CDH_GameSofkeyWidget>(App.GameLayer(), w => true));
            Assert.True(game.RunUntil(() => GameAtMap.Find<CSettingsWindow>(App.GameLayer(), w => !w.IsEasyRunning()) != null, 300), GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>A button of the pause menu, by its command, once it has come in.</summary>
        internal void Press(uint command)
        {
            CImageButton button = null;
            Assert.True(game.RunUntil(() => (button = GameAtMap.Find<CImageButton>(App.GameLayer(), b => GameAtMap.Command(b) == command && !b.IsEasyRunning())) != null, 300), "no button " + command);
            game.RunUntil(() => false, 20);
            game.Tap(button);
        }

        /// <summary>The confirmation dialog's OK or CANCEL.</summary>
        internal void Answer(bool ok)
        {
            CDialogWindow dialog = null;
            Assert.True(game.RunUntil(() => (dialog = GameAtMap.Find<CTextDialog>(App.GameLayer(), d => !d.IsOpeningOrClosing() && !d.IsEasyRunning())) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("hunt-return-asked");
            game.Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), ok ? "m_positiveButton" : "m_negativeButton"));
        }
    }
}
