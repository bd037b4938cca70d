using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// The game's server stand-in, started in this process at ServicesURL of XboxLIVESettings.xml, and the real game
    /// started on it as Program.Main starts it (a paid copy), driven frame by frame through the online login to the map.
    /// A test may end that game and start another on the same server.
    /// </summary>
    public sealed class OnlineGame : IDisposable
    {
        public readonly GameServer.Server Server;
        public PXNA.CGameApplet Applet;
        public DRADARIA_GPSMap Map;
        // Whether the game offered to play offline on its way to the map.
        public bool OfferedOffline;

        public OnlineGame()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Server = new GameServer.Server(GameServer.Program.ServicesUrl("XboxLIVESettings.xml"));
            Server.Start();
            Start(null);
            Assert.True(Map != null, "the city map never came to the front: " + GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>
        /// Starts the game and runs it until the map is in front, or until answer (called each frame with the game
        /// layer) returns true.
        /// </summary>
        public void Start(Func<Window, bool> answer)
        {
            // As Program.Main: the game sets the invariant culture, which has no name, at its start.
            if (CultureInfo.CurrentCulture.Name == "") CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Guide.SimulateTrialMode = false;
            Applet = new PXNA.CGameApplet();
            Applet.IsFixedTimeStep = false;
            Map = null;
            OfferedOffline = false;
            bool pastTutorial = false;
            for (int frame = 0; frame < 4000 && Map == null; frame++)
            {
                Applet.RunOneFrame();
                Window layer = App.GameLayer();
                if (layer == null) continue;
                OfferedOffline |= GameAtMap.Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)CDialogWindow.EDialogButton.PLAY_OFFLINE) != null;
                if (answer != null && answer(layer)) return;
                if (!pastTutorial && App.TutorialManager().Flag(Window.FLAG_ENABLE_UPDATE))
                {
                    DRADARIA_Player.GetInstance().SetTutorialState((int)ETutorialStateId.TSTATE_FINISHED);
                    pastTutorial = true;
                }
                Map = GameAtMap.TopMap();
            }
            // Windows slide on the real clock (Window.EasyTime): from here frames take real time, one update each.
            Applet.IsFixedTimeStep = true;
            Applet.MaxElapsedTime = Applet.TargetElapsedTime;
        }

        /// <summary>Ends the game and deletes its application data, as a new install on the phone has none.</summary>
        public void EndAndForget()
        {
            GameAtMap.Release(Applet);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames("*")) store.DeleteFile(file);
                foreach (string dir in store.GetDirectoryNames("*")) DeleteDirectory(store, dir);
            }
            typeof(IsolatedStorageSettings).GetField("applicationSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // A new process would also start the online service's singletons afresh.
            CNGSServerRequest.ClearAllMessages();
            foreach (Type type in typeof(CNGS).Assembly.GetTypes())
            {
                System.Reflection.FieldInfo instance = type.GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                if (instance != null && !type.ContainsGenericParameters) instance.SetValue(null, null);
            }
        }

        static void DeleteDirectory(IsolatedStorageFile store, string dir)
        {
            foreach (string file in store.GetFileNames(dir + "/*")) store.DeleteFile(dir + "/" + file);
            foreach (string sub in store.GetDirectoryNames(dir + "/*")) DeleteDirectory(store, dir + "/" + sub);
            store.DeleteDirectory(dir);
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
