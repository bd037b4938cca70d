using com.zenmetor.shared;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// Missions that need a friend, on an online game whose gamer has one (SocialGame): the friend-gated mission from the
    /// guild page, and a friend targetted through the targetting informant; each hunt run to its result.
    /// </summary>
    [Collection("Gated")]
    public sealed class GatedTests
    {
        readonly SocialGame game;
        readonly SocialTests social;
        readonly HuntTests hunts;
        readonly BountyTests bounties;
        readonly ShopTests shop;

        public GatedTests(SocialGame game)
        {
            this.game = game;
            social = new SocialTests(game);
            GameAtMap at = new GameAtMap(game.Applet);
            hunts = new HuntTests(at);
            bounties = new BountyTests(at);
            shop = new ShopTests(at);
        }

        // The guild page's friend-gated mission button: the mission's before-hunt dialog, its hunt, its reward.
        [Fact]
        public void FriendGatedMissionFromTheGuildPage()
        {
            CFriendsWindow friends = social.OpenFromTheBar(out CTabWindow tabs);
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<CImageButton>(friends, b => GameAtMap.Command(b) == GlobalEventIds.EventId_FriendGatedMission));
            CBeforeHuntDialog dialog = ChallengesTests.Shown<CBeforeHuntDialog>(game.Applet, 300);
            Assert.NotNull(dialog);
            GameAtMap.BackBuffer(game.Applet, "gated-before");
            // Its title and goal are the targetting texts' strings, looked up as the before-targetting dialog looks them up.
            DRADARIA_Player.SLastBeforeHuntInfo info = DRADARIA_Player.GetInstance().LastBeforeHuntInfo();
            Assert.Equal((string)Window.ResString("IDS_TARGETTING_1_TITLE"), (string)info.titleText);
            Assert.EndsWith(": " + (string)Window.ResString("IDS_TARGETTING_1_TEXT"), (string)info.message);
            CFriendGatedMission mission = App.FriendGatedMissionManager().GetMissionById(0);
            int money = DRADARIA_Player.GetInstance().GetMoney();
            CSwerveGame hunt = hunts.LoadHunt(dialog);
            bounties.Win(hunt);
            Assert.Equal(money + mission.GetRewardMoney(), DRADARIA_Player.GetInstance().GetMoney());
        }

        // The targetting informant, bought, asks which friend to target (after the login it starts); the bounty on the
        // camera targets the friend, whose before-targetting dialog leads to the hunt; the result's OK sends the friend
        // the news of it, which the friend's next game shows; its Revenge sets a revenge on the sender.
        [Fact]
        public void TargettedFriendFromTheInformant()
        {
            social.Continue<Window>(w => false, 150);
            shop.QuietMap();
            CGPSHauntCamera camera = BountyTests.Camera();
            camera.SetMissionOnCamera(1);
            camera.OnCameraBountyComplete();
            CGPSInstantInformant informant = BountyTests.Item<CGPSInstantInformant>(t => t.GetType() == CGPSInstantInformant.EType.TYPE_TARGETTING);
            DRADARIA_Player.GetInstance().AddMoney(informant.GetMoneyCost());
            hunts.TapItem(GameAtMap.TopMap(), informant);
            bounties.Ok();
            Assert.True(informant.IsBought());

            social.ChooseTheFriend(900);
            string friend = CNGS.GetInstance().GetLocalUser().GetNickName().ToString() == "Player" ? "Friend" : "Player";
            Assert.True(camera.HasTargettingMission());
            CBeforeTargettingDialog dialog = ChallengesTests.Shown<CBeforeTargettingDialog>(game.Applet, 300);
            Assert.NotNull(dialog);
            GameAtMap.BackBuffer(game.Applet, "targetting-before");
            CBountyResultScreen result = hunts.HeadShot(hunts.LoadHunt(dialog));
            Assert.True(App.HuntingInfo().IsTargetting());
            GameAtMap.BackBuffer(game.Applet, "targetting-result");
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<StretchImageButton>(result, b => GameAtMap.Command(b) == CEventIDHash.EVENT_CLOSE_TARGETTING_RESULT));
            Assert.True(new GameAtMap(game.Applet).RunUntil(() => GameAtMap.TopMap() != null, 900), GameAtMap.Chain(App.GameLayer()));

            social.Restart(friend);
            social.Continue<Window>(w => false, 150);
            Assert.Equal(1, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_TARGETTED));

            // The friend's news page: the entry's Revenge puts a revenge mission against the sender on the (freed) camera.
            camera = BountyTests.Camera();
            camera.SetMissionOnCamera(1);
            camera.OnCameraBountyComplete();
            CFriendsWindow news = social.OpenFromTheBar(out CTabWindow tabs);
            social.Tab(tabs, CFriendsWindow.ETabType.TAB_TYPE_NEWS_FEED);
            GameAtMap.BackBuffer(game.Applet, "revenge-news");
            ChallengesTests.Tap(game.Applet, GameAtMap.Find<StretchImageButton>(GameAtMap.Find<CTargettenewsWindow>(news, w => true), b => GameAtMap.Command(b) == 253788090u));
            Assert.True(camera.HasTargettingMission() && camera.GetGPSHuntingItem().IsRevengeMode());
            Assert.Equal(0, App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_TARGETTED));
        }
    }

    [CollectionDefinition("Gated")]
    public sealed class GatedCollection : ICollectionFixture<SocialGame> { }
}
