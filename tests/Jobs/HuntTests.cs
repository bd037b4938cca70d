using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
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
            // The boss's name in the before-hunt dialog and the informant's label are the configs' text, shown as it is.
            Assert.StartsWith(Window.ResString("IDS_DIALOG_NAME") + ": mission 1 boss\n", (string)player.LastBeforeHuntInfo().message);
            // Pistol hits, two on the boss and one on another person: the best hits on one person is two (in a fresh record).
            CPlayerGameStats stats = new CPlayerGameStats();
            CUnit boss = ((CVector<CUnit>)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_units")).ElementAt(0);
            foreach (CUnit unit in new[] { boss, boss, (CUnit)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CUnit)) })
                stats.RegisterHit(unit, App.DGH().GetGamePlayManager().GetActiveWeapon());
            Assert.Equal(2, stats.GetPistolHitsOnePersonBest());

            // The head shot, the result's OK, and the shop that the rebuilt map opens (on its ammo; on the weapon a level-up
            // unlocks, or none after a level-up that unlocks none), closed.
            new BountyTests(game).Win(hunt);
            Assert.Equal(headshots + 1, player.GetGameStats().GetHeadshotsNumber());
            game.RunUntil(() => false, 30);
            game.BackBuffer("hunt-map-after");
            Assert.Equal("informant 1 name", GameAtMap.Field(BountyTests.Item<CGPSMissionInformant>(m => m.GetMissionId() == MISSION), typeof(CGPSMissionInformant), "m_name").ToString());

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
            // The HUD's health bar shows the player's full hit points: 100 at level 1, 10 more a level (dh3d_config).
            DRADARIA_ProgressBar health = (DRADARIA_ProgressBar)GameAtMap.Field(GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud"), typeof(GamePlayHUD), "m_pHealthBar");
            Assert.Equal(90 + 10 * DRADARIA_Player.GetInstance().GetLvl(), health.GetCurrValue());
            // Wounded by the boss's shot once the player's first shot alerts him, the player has the HUD's medkit button: a
            // medkit heals 50 (MEDKIT_HP_RESTORE, more than a shot takes) and its popup, the health icon (the placeholder's
            // orange) and "+50", is drawn over the hunt.
            Alert(hunt);
            Assert.True(game.RunUntil(() => health.GetCurrValue() < 90 + 10 * DRADARIA_Player.GetInstance().GetLvl(), 300), "no wound");
            DRADARIA_Player.GetInstance().AddMedkits(1);
            game.RunUntil(() => false, 2);
            TapCentre((Collision)GameAtMap.Field(GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud"), typeof(GamePlayHUD), "healthReplenishButtonCol"));
            Assert.True(game.RunUntil(() => health.GetCurrValue() == 90 + 10 * DRADARIA_Player.GetInstance().GetLvl(), 2), "no heal");
            AnimatedWindow popup = null;
            Assert.True(game.RunUntil(() => (popup = GameAtMap.Find<AnimatedWindow>(App.GameLayer(), w => w.m_state == AnimatedWindow.EState.STATE_CLOSING)) != null, 60));
            Assert.Equal("+50", GameAtMap.Find<TextWindow>(popup, w => true).Text().ToString());
            Assert.Equal(new Microsoft.Xna.Framework.Color(230, 140, 30), game.BackBuffer("hunt-medkit")[popup.LocalToGlobalY(10) * 800 + popup.LocalToGlobalX(10)]);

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
            ReturnToMap();

            Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT, App.HuntingInfo().GetBountyResult());
            Assert.Equal(EHuntResult.RESULT_FAIL, DRADARIA_Player.GetInstance().GetLastHuntResult());
            Assert.False(DRADARIA_Player.GetInstance().IsMissionCompleted(MISSION));
            Assert.Equal(money, DRADARIA_Player.GetInstance().GetMoney());
        }

        // A go pill taken from the HUD pauses the location's ambient loop while its time runs, and the loop plays again after:
        // as many loops play as before, and none is left paused in the media player (such a loop, which the sound manager no
        // longer knows, would play on beside the other at the game's next resume).
        [Fact]
        public void GoPillPausesTheAmbientLoopAndLeavesNoneBehind()
        {
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            player.AddGoPills(1);
            CSwerveGame hunt = StartMission();
            var sounds = (System.Collections.Generic.Dictionary<uint, Microsoft.Xna.Framework.Audio.SoundEffectInstance>)GameAtMap.Field(ICMediaPlayer.GetInstance(), typeof(ICMediaPlayer), "m_sounds");
            System.Func<Microsoft.Xna.Framework.Audio.SoundState, int> loops = state => System.Linq.Enumerable.Count(sounds.Values, s => s.IsLooped && s.State == state);
            int playing = loops(Microsoft.Xna.Framework.Audio.SoundState.Playing);
            Assert.True(playing > 0, "no ambient loop");
            TapCentre((Collision)GameAtMap.Field(GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud"), typeof(GamePlayHUD), "goPillButtonCol"));
            Assert.True(game.RunUntil(() => player.IsSpeedMode(), 30), "no speed mode");
            Assert.True(game.RunUntil(() => !player.IsSpeedMode(), 900), "the pill's time never ran out");
            game.RunUntil(() => false, 30);
            Assert.Equal(playing, loops(Microsoft.Xna.Framework.Audio.SoundState.Playing));
            Assert.Equal(0, loops(Microsoft.Xna.Framework.Audio.SoundState.Paused));
            ReturnToMap();
        }

        [Fact]
        public void ShotDeadWhileExposedLosesHuntBackOnMap() => KeepingLevel(() =>
        {
            // At level 1 (a shot's damage is divided by the level), alerted by the player's first shot, the boss's shots take
            // 25 a hit (enemy_weapons.xml) while the player is exposed and none while in cover.
            SetLevel(1, 0);
            CSwerveGame hunt = StartMission();
            GamePlayHUD hud = (GamePlayHUD)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud");
            DRADARIA_ProgressBar health = (DRADARIA_ProgressBar)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pHealthBar");
            Alert(hunt);
            Assert.True(game.RunUntil(() => health.GetCurrValue() == 75, 300), "no wound");
            Window cover = (Window)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pDockCoverButton");
            game.Tap(cover);
            Assert.True(game.RunUntil(() => DRADARIA_Player.GetInstance().IsInHide() && !DRADARIA_Player.GetInstance().IsInProgress(), 300), "no cover");
            game.RunUntil(() => false, 120);
            Assert.Equal(75, health.GetCurrValue());

            // Out of cover, the shots bring the hit points to 0: the hunt is lost (its fail dialog's OK), back on the map.
            game.Tap(cover);
            Assert.True(game.RunUntil(() => DRADARIA_Player.GetInstance().GetHp() == 0, 450), "alive at " + health.GetCurrValue());
            Answer(true);
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 900), GameAtMap.Chain(App.GameLayer()));
            Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH, App.HuntingInfo().GetBountyResult());
            Assert.Equal(EHuntResult.RESULT_FAIL, DRADARIA_Player.GetInstance().GetLastHuntResult());
            Assert.False(DRADARIA_Player.GetInstance().IsMissionCompleted(MISSION));
        });

        [Fact]
        public void RifleScopeZoomsDrawsItsWorldAndItsShotKillsTheBoss() => KeepingLevel(() =>
            // The rifle (weapon 0, with a scope) switched in, with two packs of its ammo (a full load).
            WithSecondWeapon(0, 2, (hunt, hud, rifle) =>
            {
                Assert.Equal(0, ScopeFrame(game.BackBuffer("rifle-hunt")));

                // The scope button narrows the hunt camera's view into the rifle's range and draws the scope's world over it.
                Scope(hunt);
                game.RunUntil(() => false, 30);
                Assert.InRange(hunt.m_pCamera.GetFOV(), rifle.GetZoomFovMin(), rifle.GetZoomFovMax());
                Assert.True(hunt.m_pCamera.GetFOV() < hunt.m_pCamera.GetOriginalFOV());
                Assert.True(ScopeFrame(game.BackBuffer("rifle-scope")) > 0);

                // A finger on the zoom slider's thumb (at progress 1, the arc's lower end: 21 degrees round a centre 290 px
                // left of the control, radius 355) drawn 90 px up narrows the view further; the player takes a second's aim.
                CZoomSliderControl slider = (CZoomSliderControl)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pZoomSlider");
                double a = 21 * System.Math.PI / 180;
                int x = slider.LocalToGlobalX((int)(355 * System.Math.Cos(a)) - 290), y = slider.LocalToGlobalY(slider.Height() / 2 + (int)(355 * System.Math.Sin(a)));
                float fov = hunt.m_pCamera.GetFOV();
                game.Drag(x, y, x, y - 90);
                game.RunUntil(() => false, 30);
                game.BackBuffer("rifle-zoomed");
                Assert.InRange(hunt.m_pCamera.GetFOV(), rifle.GetZoomFovMin(), fov - 1);

                new BountyTests(game).Win(hunt);
                Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS, App.HuntingInfo().GetBountyResult());
            }));

        [Fact]
        public void RocketLauncherInASlotItsBlastKillsTheBoss() =>
            // The rocket launcher (weapon 28, a projectile weapon) switched in, with three rockets.
            WithSecondWeapon(28, 3, (hunt, hud, launcher) =>
            {
                // The boss left with the blast's damage in hit points (his own are drawn at random), the aim dragged down to his
                // feet: one shot's rocket flies to him, its blast kills him, the hunt is won and back on the map, one rocket spent.
                CUnit boss = ((CVector<CUnit>)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_units")).ElementAt(0);
                typeof(CUnit).GetField("m_hitPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(boss, launcher.damage());
                int count = DRADARIA_Player.GetInstance().GetAvailableAmmo(launcher.GetActiveAmmo());
                game.Drag(600, 300, 600, 390);
                game.RunUntil(() => false, 10);
                TapCentre((Collision)GameAtMap.Field(hud, typeof(GamePlayHUD), "fireButtonCol"));
                Assert.True(game.RunUntil(() => boss.IsDead(), 300), "the boss lives");
                Assert.Equal(count - 1, DRADARIA_Player.GetInstance().GetAvailableAmmo(launcher.GetActiveAmmo()));
                new BountyTests(game).Won(Result());
                Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS, App.HuntingInfo().GetBountyResult());
                Assert.NotNull(GameAtMap.TopMap());
            });

        /// <summary>
        /// The mission's hunt with the pistol in the first slot (active at the hunt's start) and a weapon with packs of its
        /// ammo in the second, which the HUD's switch button brings in; then the job. The slots put back after.
        /// </summary>
        private void WithSecondWeapon(int id, int packs, System.Action<CSwerveGame, GamePlayHUD, CDH_Weapon> job)
        {
            GamePlayManager weapons = App.DGH().GetGamePlayManager();
            int first = weapons.GetWeapon01().getId(), second = weapons.GetWeapon02().getId();
            try
            {
                weapons.SetWeapon01(1);
                weapons.SetWeapon02(id);
                DRADARIA_Player.GetInstance().SetAmmoForWeaponId(id, packs);
                CSwerveGame hunt = StartMission();
                GamePlayHUD hud = (GamePlayHUD)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud");
                TapCentre((Collision)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pWeaponSwitchButtonCol"));
                CDH_Weapon weapon = null;
                Assert.True(game.RunUntil(() => (weapon = weapons.GetActiveWeapon()).getId() == id && !hud.isAnimatingModel() && weapon.IsReadyForUse(), 300), "no weapon " + id);
                job(hunt, hud, weapon);
            }
            finally { weapons.SetWeapon01(first); weapons.SetWeapon02(second); }
        }

        /// <summary>Pixels of the colour of the scope world's frame (build/m3g/res/m3g/scope_mp5.txt).</summary>
        private static int ScopeFrame(Microsoft.Xna.Framework.Color[] pixels) => System.Array.FindAll(pixels, p => p.R == 20 && p.G == 20 && p.B == 24).Length;

        [Fact]
        public void LevelTenFromAHuntAwardsTheAchievement() => KeepingLevel(() =>
        {
            // In the hunt, the player one xp short of level 10 (set there: the map greets a new level with windows of its own).
            CSwerveGame hunt = StartMission();
            SetLevel(9, App.ProgressSystem().GetMaxXPForLevel(10) - 1);
            new BountyTests(game).Win(hunt);
            Assert.Equal(10, DRADARIA_Player.GetInstance().GetLvl());

            // The award reached LIVE, and the achievements list, opened from the map, shows it completed.
            SignedInGamer gamer = Gamer.SignedInGamers[Microsoft.Xna.Framework.PlayerIndex.One];
            Assert.True(gamer.EndGetAchievements(gamer.BeginGetAchievements(null, null))["BOUNTY_ACHIEVE_EXTERMINATOR"].IsEarned);
            AchievementsTests.TapIcon<CGPSAchievements>(game.Applet);
            CAchievementsWindow achievements = null;
            Assert.True(game.RunUntil(() => (achievements = GameAtMap.Top<CAchievementsWindow>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("achievement-earned");
            DorreVan.CAchievement entry = App.AchievementManager().GetAchievementByName("BOUNTY_ACHIEVE_EXTERMINATOR");
            Assert.True(entry.IsEarned());
            var lines = (System.Collections.Generic.List<IconTextLine>)GameAtMap.Field(GameAtMap.Find<IconTextArea>(achievements, a => true), typeof(IconTextArea), "m_iconTextLines");
            Assert.Contains(lines, l => l.Name == entry.screenName && l.Description == entry.completedDescription);
            game.Tap((Window)GameAtMap.Field(achievements, typeof(CBaseScreen), "m_pBackButton"));
            Assert.True(game.RunUntil(() => AchievementsTests.AtMap(), 300), GameAtMap.Chain(App.GameLayer()));
        });

        /// <summary>A job, and the player's level and xp put back after it (ambushes and the shop after a hunt depend on them).</summary>
        private static void KeepingLevel(System.Action job)
        {
            int level = DRADARIA_Player.GetInstance().GetLvl(), xp = DRADARIA_Player.GetInstance().GetXp();
            try { job(); }
            finally { SetLevel(level, xp); }
        }

        private static void SetLevel(int level, int xp)
        {
            foreach (var (name, value) in new[] { ("m_level", level), ("m_xp", xp) })
                typeof(DRADARIA_Player).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(DRADARIA_Player.GetInstance(), value);
        }

        /// <summary>
        /// From the map: the mission's informant, its camera, OK in the before-hunt dialog, the hunt's load, a tap, the
        /// hunt with its HUD ready. The player has mission 1 open (a test before may have completed it).
        /// </summary>
        internal CSwerveGame StartMission()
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
            // The camera the informant put the mission on. A tap taken by a window that the map opened just then is answered,
            // and the informant tapped again, as a person would.
            CGPSHauntCamera camera = null;
            for (int tap = 0; tap < 2 && camera == null; tap++)
            {
                if (tap > 0) new ShopTests(game).QuietMap();
                TapItem(map, informant);
                for (int i = 0; i < items.Size(); i++)
                    if (items.ElementAt(i) is CGPSHaunt h)
                        for (int c = 0; c < h.GetCameraCount(); c++)
                            if (h.GetCameras().ElementAt(c).HasHuntingItem()) camera = h.GetCameras().ElementAt(c);
            }
            Assert.True(camera != null, "the informant put its mission on no camera: " + GameAtMap.Chain(App.GameLayer()));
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

        /// <summary>The player's first shot, with the view turned aside by a drag on the hunt: it misses the boss and alerts him.</summary>
        internal void Alert(CSwerveGame hunt)
        {
            game.Drag(600, 380, 420, 380);
            TapCentre((Collision)GameAtMap.Field(GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud"), typeof(GamePlayHUD), "fireButtonCol"));
        }

        /// <summary>
        /// The scope (unless it is up already), then the fire button: the aim rests on the boss's head. Then the boss's death and the result.
        /// </summary>
        internal CBountyResultScreen HeadShot(CSwerveGame hunt)
        {
            TapCentre((Collision)GameAtMap.Field(Scope(hunt), typeof(GamePlayHUD), "fireButtonCol"));
            return Result();
        }

        /// <summary>The scope button, unless the scope is up already; the HUD once the scope is up.</summary>
        private GamePlayHUD Scope(CSwerveGame hunt)
        {
            GamePlayHUD hud = (GamePlayHUD)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud");
            if (!hud.isScopeMode()) TapCentre((Collision)GameAtMap.Field(hud, typeof(GamePlayHUD), "scopeButtonCol"));
            Assert.True(game.RunUntil(() => hud.isScopeMode() && !hud.isAnimatingModel(), 300), "the scope never came up");
            game.BackBuffer("hunt-scope");
            return hud;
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

        /// <summary>
        /// The item brought to the screen, as the map glides to a selected one, and tapped once the map stands still (a press
        /// on a moving map counts as a drag).
        /// </summary>
        internal void TapItem(DRADARIA_GPSMap map, CGPSItem item)
        {
            Assert.NotNull(item);
            item.SetAttractSpeed(DRADARIA_GPSMap.CAMERA_ATTRACTION_SPEED);
            game.RunUntil(() => false, 2);
            Still(map);
            game.TapAt(map.LocalToGlobalX(map.GetX() + item.GetX() + item.GetWidth() / 2), map.LocalToGlobalY(map.GetY() + item.GetY() + item.GetHeight() / 2));
            game.RunUntil(() => false, 30);
        }

        internal void Still(DRADARIA_GPSMap map) =>
            Assert.True(game.RunUntil(() => GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_scrollState").ToString() == "SCROLL_NONE", 300), "the map never stood still");

        private void TapCentre(Collision button) => game.TapAt(button.GetCenterX(), button.GetCenterY());

        /// <summary>The pause menu's RETURN TO GPS, answered OK: the hunt ends, back on the map.</summary>
        internal void ReturnToMap()
        {
            Pause();
            Press(Commands.ReturnToGps);
            Answer(true);
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 900), GameAtMap.Chain(App.GameLayer()));
        }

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
