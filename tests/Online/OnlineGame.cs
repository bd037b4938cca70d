using System;
using System.Globalization;
using System.IO;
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
    public class OnlineGame : IDisposable
    {
        public readonly GameServer.Server Server;
        public PXNA.CGameApplet Applet;
        public DRADARIA_GPSMap Map;
        // The requests the server was sent while the first start logged in, one a line.
        public readonly StringWriter Login = new StringWriter();
        // Whether the game offered to play offline on its way to the map.
        public bool OfferedOffline;

        /// <summary>Starts a new install.</summary>
        public OnlineGame()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Forget();
            Server = new GameServer.Server(GameServer.Program.ServicesUrl("XboxLIVESettings.xml"));
            Server.Log = TextWriter.Synchronized(Login);
            Server.Start();
            Start(null);
            Server.Log = null;
            Assert.True(Map != null, "the city map never came to the front: " + GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>
        /// Starts the game and runs it until the map is in front; answer, if given, sees the game layer each frame and
        /// may tap the dialogs on the way.
        /// </summary>
        public void Start(Action<Window> answer)
        {
            // As Program.Main: the game sets the invariant culture, which has no name, at its start.
            if (CultureInfo.CurrentCulture.Name == "") CultureInfo.CurrentCulture = new CultureInfo("en-US");
            if (CultureInfo.CurrentUICulture.Name == "") CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            Guide.SimulateTrialMode = false;
            Applet = new PXNA.CGameApplet();
            OfferedOffline = false;
            RunToMap(answer);
        }

        /// <summary>Runs the game until a map other than the last one is in front; answer as for Start.</summary>
        void RunToMap(Action<Window> answer)
        {
            Applet.IsFixedTimeStep = false;
            DRADARIA_GPSMap last = Map;
            Map = null;
            bool pastTutorial = false;
            for (int frame = 0; frame < 4000 && Map == null; frame++)
            {
                Applet.RunOneFrame();
                Window layer = App.GameLayer();
                if (layer == null) continue;
                OfferedOffline |= GameAtMap.Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)CDialogWindow.EDialogButton.PLAY_OFFLINE) != null;
                answer?.Invoke(layer);
                if (!pastTutorial && App.TutorialManager().Flag(Window.FLAG_ENABLE_UPDATE))
                {
                    DRADARIA_Player.GetInstance().SetTutorialState((int)ETutorialStateId.TSTATE_FINISHED);
                    pastTutorial = true;
                }
                Map = GameAtMap.TopMap() == last ? null : GameAtMap.TopMap();
            }
            // Windows slide on the real clock (Window.EasyTime): from here frames take real time, one update each.
            Applet.IsFixedTimeStep = true;
            Applet.MaxElapsedTime = Applet.TargetElapsedTime;
        }

        /// <summary>Taps the button when it and its dialog have come in.</summary>
        public void TapWhenIn(Window button)
        {
            if (button == null || button.IsEasyRunning() || button.Parent().IsEasyRunning()) return;
            GameAtMap.TapAt(Applet, button.LocalToGlobalX(button.Width() / 2), button.LocalToGlobalY(button.Height() / 2));
        }

        /// <summary>Ends the game, as its process ends.</summary>
        public void End()
        {
            GameAtMap.Release(Applet);
        }

        /// <summary>Deletes the application data, as a new install on the phone has none.</summary>
        public static void Forget()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames("*")) store.DeleteFile(file);
                foreach (string dir in store.GetDirectoryNames("*")) DeleteDirectory(store, dir);
            }
            typeof(IsolatedStorageSettings).GetField("applicationSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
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
