using System.Collections.Generic;
using com.zenmetor.shared;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Bounties from the map's instant informant (bought, then on its cooldown), their sub-contract, an ambush at the level
    /// the game's config sets, and a refused bounty: each from its map icon, through the hunt, to its result.
    /// </summary>
    [Collection("Game")]
    public sealed class BountyTests
    {
        private readonly GameAtMap game;
        private readonly HuntTests hunts;
        private DRADARIA_Player Player => DRADARIA_Player.GetInstance();

        public BountyTests(GameAtMap game) { this.game = game; hunts = new HuntTests(game); }

        [Fact]
        public void InformantBoughtGivesBountyRewardedThenCooldownFoundFaster()
        {
            int money = Player.GetMoney();
            CGPSBounty bounty = TakeBounty();
            CGPSInstantInformant informant = Item<CGPSInstantInformant>();
            Assert.True(informant.IsBought());
            Assert.Equal(money - informant.GetMoneyCost(), Player.GetMoney());
            int reward = bounty.GetRewardMoney();
            money = Player.GetMoney();

            Win(hunts.StartHunt(GameAtMap.TopMap(), Camera()));
            Assert.Equal(money + reward, Player.GetMoney());
            Assert.False(Camera().HasHuntingItem());
            informant = Item<CGPSInstantInformant>();
            Assert.True(informant.IsSearching());
            Assert.InRange(informant.GetCooldownTimeLeft(), 3500u, 3600u);

            // On its cooldown the informant offers to find faster for credits, which gives the next bounty at once.
            int credits = Player.GetCredits();
            hunts.TapItem(GameAtMap.TopMap(), informant);
            Ok();
            Assert.Equal(credits - informant.GetResetTimerCreditsCost(), Player.GetCredits());
            Ok();
            Assert.IsType<CGPSBounty>(Camera().GetGPSHuntingItem());
        }

        [Fact]
        public void SubContractShareAddedToBountyReward()
        {
            CGPSBounty bounty = TakeBounty();
            int reward = bounty.GetRewardMoney(), money = Player.GetMoney();
            CGPSSubContract subContract = Camera().SubContract();
            hunts.TapItem(GameAtMap.TopMap(), subContract);
            int share = (reward + 1) / 2;
            Assert.Equal(reward + share, bounty.GetRewardMoney());
            Assert.True(game.RunUntil(() => Camera().SubContract() == null, 300), "the collected sub-contract stays");

            Win(hunts.StartHunt(GameAtMap.TopMap(), Camera()));
            Assert.Equal(money + reward + share, Player.GetMoney());
        }

        [Fact]
        public void AmbushAtTheSetLevel()
        {
            // The player at the level from which ambushes can appear, and the config's appear probability at 1 (both put
            // back after): the bounty's hunt is an ambush, won by killing all, paid with the bounty's reward.
            Dictionary<string, string> config = (Dictionary<string, string>)GameAtMap.Field(App.DGH().GetGameConfig(), typeof(ConfigReader), "m_cfg_strings");
            string probability = config["AMBUSH_APPEAR_PROB"];
            int level = Player.GetLvl();
            System.Reflection.FieldInfo levelField = typeof(DRADARIA_Player).GetField("m_level", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            try
            {
                levelField.SetValue(Player, App.DGH().GetGameConfig().GetIntegerValueByToken("LEVEL_FROM_AMBUSHES_CAN_APPEAR"));
                config["AMBUSH_APPEAR_PROB"] = "1";
                CGPSBounty bounty = TakeBounty();
                int reward = bounty.GetRewardMoney(), money = Player.GetMoney();
                CSwerveGame hunt = hunts.StartHunt(GameAtMap.TopMap(), Camera());
                Assert.True(App.HuntingInfo().IsAmbush());
                // The ambush's message comes first; its OK goes back to the hunt.
                CDialogWindow dialog = null;
                Assert.True(game.RunUntil(() => (dialog = GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => !d.IsOpeningOrClosing() && !d.IsEasyRunning())) != null, 300), GameAtMap.Chain(App.GameLayer()));
                game.BackBuffer("ambush");
                game.Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton"));
                Assert.True(game.RunUntil(() => hunt.GetCurState() == (int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING
                    && GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => true) == null && App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse(), 300), "state " + hunt.GetCurState());
                game.RunUntil(() => false, 30);
                game.BackBuffer("ambush-hunt");
                Win(hunt);
                Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_ALL, App.HuntingInfo().GetBountyResult());
                Assert.Equal(money + reward, Player.GetMoney());
            }
            finally
            {
                config["AMBUSH_APPEAR_PROB"] = probability;
                levelField.SetValue(Player, level);
            }
        }

        [Fact]
        public void RefusedBountyStaysOnCameraUnpaid()
        {
            TakeBounty();
            int money = Player.GetMoney();
            hunts.StartHunt(GameAtMap.TopMap(), Camera());
            hunts.ReturnToMap();

            Assert.Equal(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT, App.HuntingInfo().GetBountyResult());
            Assert.Equal(money, Player.GetMoney());
            Assert.IsType<CGPSBounty>(Camera().GetGPSHuntingItem());
            Assert.Equal(Camera().GetUniqueId(), Item<CGPSInstantInformant>().GetBountyCameraId());
        }

        /// <summary>
        /// From the map: camera 4 open (its mission done, as after the story's first hunt) and the informant new, then the
        /// informant's icon, OK to buy it, OK to its bounty's message. Returns the bounty it put on the camera.
        /// </summary>
        private CGPSBounty TakeBounty()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));
            new ShopTests(game).QuietMap();
            CGPSHauntCamera camera = Camera();
            camera.SetMissionOnCamera(1);
            camera.OnCameraBountyComplete();
            CGPSInstantInformant informant = Item<CGPSInstantInformant>();
            informant.OnBountyCanceled();
            informant.FlushTimer();
            typeof(CGPSInstantInformant).GetField("m_bought", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(informant, false);
            if (Player.GetMoney() < informant.GetMoneyCost()) Player.AddMoney(informant.GetMoneyCost());

            hunts.TapItem(GameAtMap.TopMap(), informant);
            Ok();
            Ok();
            game.BackBuffer("bounty-map");
            return Assert.IsType<CGPSBounty>(camera.GetGPSHuntingItem());
        }

        /// <summary>The head shot, then its result closed as <see cref="Won"/> does.</summary>
        internal void Win(CSwerveGame hunt) => Won(hunts.HeadShot(hunt));

        /// <summary>The result of a won hunt, its OK, and the shop that the rebuilt map may open, closed.</summary>
        internal void Won(CBountyResultScreen result)
        {
            Assert.True(App.HuntingInfo().IsPlayerWin());
            game.BackBuffer("bounty-result");
            game.Tap(GameAtMap.Find<StretchImageButton>(result, b => GameAtMap.Command(b) == CEventIDHash.EVENT_CLOSE_RESULT_MISSION_SCREEN));
            CRegularShop shop = null;
            Assert.True(game.RunUntil(() => (shop = GameAtMap.Find<CRegularShop>(App.GameLayer(), w => !w.IsEasyRunning())) != null || GameAtMap.TopMap() != null, 900), GameAtMap.Chain(App.GameLayer()));
            if (shop == null) return;
            // A level-up opens the shop on the weapon it unlocks, with the weapon's window in front.
            game.RunUntil(() => false, 60);
            if (GameAtMap.Find<CShopItemInfoWindow>(shop, w => true) is CShopItemInfoWindow info) new ShopTests(game).CloseInfo(info);
            new ShopTests(game).CloseShop(shop);
            Assert.True(game.RunUntil(() => GameAtMap.Find<CRegularShop>(App.GameLayer(), w => true) == null, 300), GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>The positive button of the dialog in front of the map, once it has come in.</summary>
        internal void Ok()
        {
            CDialogWindow dialog = null;
            Assert.True(game.RunUntil(() => (dialog = GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => !d.IsOpeningOrClosing() && !d.IsEasyRunning())) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("bounty-dialog");
            game.Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton"));
            // The dialog slides out over the map, taking the taps there until it is gone.
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null && GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => d == dialog) == null, 300), GameAtMap.Chain(App.GameLayer()));
            // The map glides to the item the dialog was about: a tap counts once it stands still.
            game.RunUntil(() => false, 10);
            hunts.Still(GameAtMap.TopMap());
        }

        internal static T Item<T>(System.Func<T, bool> fits = null) where T : CGPSItem
        {
            CVector<CGPSItem> items = (CVector<CGPSItem>)GameAtMap.Field(GameAtMap.TopMap(), typeof(DRADARIA_GPSMap), "m_items");
            for (int i = 0; i < items.Size(); i++)
                if (items.ElementAt(i) is T t && (fits == null || fits(t))) return t;
            return null;
        }

        /// <summary>The map's one camera.</summary>
        internal static CGPSHauntCamera Camera() => Item<CGPSHaunt>().GetCameras().ElementAt(0);
    }
}
