using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests.Online
{
    [Collection("Online")]
    public sealed class LoginTests
    {
        readonly OnlineGame game;

        public LoginTests(OnlineGame game) { this.game = game; }

        // The start with the server stand-in answering: the signed-in LIVE gamer is validated (registered the first
        // time) by the server, which gives the game its user id, and the map comes with no connection dialog.
        [Fact]
        public void OnlineLoginReachesTheMapWithTheServersUser()
        {
            Assert.NotNull(game.Map);
            Assert.False(game.OfferedOffline);
            CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();
            Assert.True(user.isAuthenticated((int)SocialNetworkType.SNT_XBOXLIVE));
            Assert.True(user.GetClientID() > 0);
            Assert.Equal("Player", user.GetNickName().ToString());
            // Each request's header carries the device's language and country, here of the en-US the game starts under.
            string validate = game.Login.ToString().Split('\n').First(l => l.StartsWith("PUT /resources/user/validateuser/ "));
            JsonNode device = JsonNode.Parse(validate.Substring(validate.IndexOf('{')))["payload"][0]["message"]["header"]["device"];
            Assert.Equal("en", (string)device["locale"]);
            Assert.Equal("US", (string)device["countryCode"]);
        }
    }
}
