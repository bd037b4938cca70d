using System;
using System.Globalization;
using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// The game's server stand-in, started in this process at ServicesURL of XboxLIVESettings.xml, and the real game
    /// started on it as Program.Main starts it (a paid copy), driven frame by frame through the online login to the map.
    /// </summary>
    public sealed class OnlineGame : IDisposable
    {
        public readonly GameServer.Server Server;
        public readonly PXNA.CGameApplet Applet;
        public DRADARIA_GPSMap Map;
        // Whether the game ever offered to play offline on the way.
        public bool OfferedOffline;

        public OnlineGame()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            if (CultureInfo.CurrentCulture.Name == "") CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Server = new GameServer.Server(GameServer.Program.ServicesUrl("XboxLIVESettings.xml"));
            Server.Start();
            Guide.SimulateTrialMode = false;
            Applet = new PXNA.CGameApplet();
            Applet.IsFixedTimeStep = false;
            bool pastTutorial = false;
            for (int frame = 0; frame < 4000 && Map == null; frame++)
            {
                Applet.RunOneFrame();
                Window layer = App.GameLayer();
                if (layer == null) continue;
                OfferedOffline |= GameAtMap.Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)CDialogWindow.EDialogButton.PLAY_OFFLINE) != null;
                if (!pastTutorial && App.TutorialManager().Flag(Window.FLAG_ENABLE_UPDATE))
                {
                    DRADARIA_Player.GetInstance().SetTutorialState((int)ETutorialStateId.TSTATE_FINISHED);
                    pastTutorial = true;
                }
                Map = GameAtMap.TopMap();
            }
            Assert.True(Map != null, "the city map never came to the front: " + GameAtMap.Chain(App.GameLayer()));
        }

        public void Dispose()
        {
            GameAtMap.Release(Applet);
            Server.Stop();
        }
    }

    [CollectionDefinition("Online")]
    public sealed class OnlineCollection : ICollectionFixture<OnlineGame> { }
}
