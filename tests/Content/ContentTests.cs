using System.Collections.Generic;
using ContractKillers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Tests.Content
{
    public class ContentTests
    {
        /// <summary>
        /// The .xnb files the build writes (binary blobs, XML lists, a silent sound) load through the game's DataLoader
        /// and are what the start path reads: the settings, res_map and the achievement list.
        /// </summary>
        [Fact]
        public void BuiltContentLoadsThroughTheDataLoader()
        {
            using (Game game = new Game())
            {
                DataLoader.Instance.Initialize(game);

                ConfigReader config = new ConfigReader("res/common/configs/dh3d_config");
                Assert.Equal(1, config.GetIntegerValueByToken("PLAYER_START_WEAPON_1_WID"));

                ResMap map = new ResMap();
                map.init();
                Assert.Equal("GPS_MAP_DESCRIPTION", map.getResourceID("res/gps/map.xml"));

                List<DorreVan.CAchievement> achievements = DataLoader.Instance.LoadList<DorreVan.CAchievement>("res/common/configs/achievements.xml");
                Assert.Single(achievements);
                Assert.Equal(1, achievements[0].totalProgress);

                SoundEffect silence = new Microsoft.Xna.Framework.Content.ContentManager(game.Services, "Content").Load<SoundEffect>("res/sounds/silence");
                Assert.True(silence.Duration > System.TimeSpan.Zero);

                // The armor flag is read apart from the gender: an armored man, then a woman without the attribute.
                string character = "<visualCharacter name=\"c\"><info gender=\"{0}\" {1} /><model body=\"b\" head=\"h\" bodyTexture=\"t\" headTexture=\"t\" /><sounds /></visualCharacter>";
                CVisualCharacterType armoredMan = new CVisualCharacterType(DataLoader.Instance.LoadDict(System.Text.Encoding.UTF8.GetBytes(string.Format(character, 0, "armor=\"1\"")), "visualCharacter"));
                Assert.True(armoredMan.HasBodyArmor());
                CVisualCharacterType woman = new CVisualCharacterType(DataLoader.Instance.LoadDict(System.Text.Encoding.UTF8.GetBytes(string.Format(character, 1, "")), "visualCharacter"));
                Assert.False(woman.HasBodyArmor());

                // A bank queued from a name array starts loading and lets the queue go again.
                CResBank bank = new CResBank();
                bank.load(new string[] { "GPS_MAP_DESCRIPTION", "unused" }, 1);
                Assert.Equal(eResBankState.BANK_LOAD_IN_PROGRESS, bank.GetState());
                bank.removeAllKeysets();
                Assert.Equal(eResBankState.BANK_LOAD_IDLE, bank.GetState());
                DataLoader.Instance.UnloadContent();
            }
        }
    }
}
