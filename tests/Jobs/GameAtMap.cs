using System;
using System.Globalization;
using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Tests.Jobs
{
    /// <summary>
    /// The real game, started once for every job test as Program.Main starts it, with a paid copy (a test's own call
    /// to the store stand-in), driven frame by frame to the city map. Each job test goes from the map and back to it.
    /// </summary>
    public class GameAtMap : IDisposable
    {
        public PXNA.CGameApplet Applet { get; private set; }
        public DRADARIA_GPSMap Map;

        public GameAtMap() : this((int)ETutorialStateId.TSTATE_FINISHED) { }

        /// <summary>The helpers over a game already started (an online one).</summary>
        internal GameAtMap(PXNA.CGameApplet applet) { Applet = applet; }

        /// <summary>The game with the player's tutorial set to a state once the game data is loaded. The map of a player
        /// still in the tutorial opens the step's windows over itself: the start then ends once the map is there.</summary>
        protected GameAtMap(int tutorialState)
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            if (CultureInfo.CurrentCulture.Name == "") CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Guide.SimulateTrialMode = false;
            Applet = new PXNA.CGameApplet();
            // The game counts a fixed 33 ms step per update (CAppExecutor), so frames need not wait for the clock
            // while the version check to the unanswered ServicesURL runs out.
            Applet.IsFixedTimeStep = false;
            bool tapped = false, pastTutorial = false;
            int shown = 0;
            for (int frame = 0; frame < 1500 && Map == null && !LeftTutorialState(pastTutorial, tutorialState); frame++)
            {
                Applet.RunOneFrame();
                Window layer = App.GameLayer();
                if (layer == null) continue;
                DRADARIA_MenuButton offline = tapped ? null : Find<DRADARIA_MenuButton>(layer, b => b.GetButtonType() == (int)CDialogWindow.EDialogButton.PLAY_OFFLINE);
                if (offline != null)
                {
                    // Windows slide on the real clock (Window.EasyTime): from here frames take real time, one update each.
                    Applet.IsFixedTimeStep = true;
                    Applet.MaxElapsedTime = Applet.TargetElapsedTime;
                    if (++shown < 3 || offline.Parent().IsEasyRunning()) continue;
                    Tap(offline);
                    tapped = true;
                    continue;
                }
                // A new player's first map auto-starts the tutorial's hunt: the job tests have a player past the tutorial,
                // set once the game data is loaded (App.InitGameData enables the tutorial manager).
                if (!pastTutorial && App.TutorialManager().Flag(Window.FLAG_ENABLE_UPDATE))
                {
                    DRADARIA_Player.GetInstance().SetTutorialState(tutorialState);
                    pastTutorial = true;
                }
                Map = tutorialState == (int)ETutorialStateId.TSTATE_FINISHED ? TopMap() : Find<DRADARIA_GPSMap>(layer, m => true);
            }
            Assert.True(tapped, "no connection dialog with PLAY OFFLINE");
            Assert.True(Map != null || LeftTutorialState(pastTutorial, tutorialState), "the city map never came to the front: " + Chain(App.GameLayer()));
        }

        /// <summary>A new player's first map is gone as soon as it opens: it starts the tutorial's hunt, the next step.</summary>
        static bool LeftTutorialState(bool set, int state) => set && DRADARIA_Player.GetInstance().GetTutorialState() != state;

        /// <summary>The map when its chain of screens is in front and has come in, else null (windows that the map
        /// opens itself, such as its one-time introductions, may still stand in front of it).</summary>
        public static DRADARIA_GPSMap TopMap()
        {
            DRADARIA_GPSMap map = Find<DRADARIA_GPSMap>(App.GameLayer(), m => true);
            if (map == null || map.IsEasyRunning()) return null;
            Window a = map;
            while (a.Parent() != App.GameLayer() && a.Parent().FrontChild() == a) a = a.Parent();
            return a.Parent() == App.GameLayer() ? map : null;
        }

        /// <summary>The first visible window of type T under w (front to back, depth first) that fits.</summary>
        public static T Find<T>(Window w, Func<T, bool> fits) where T : Window
        {
            for (Window c = w.FrontChild(); c != null; c = c.Next())
            {
                if (c is T t && c.Flag(Window.FLAG_VISIBLE) && fits(t)) return t;
                T inner = Find(c, fits);
                if (inner != null) return inner;
            }
            return null;
        }

        public static string Chain(Window w)
        {
            string s = "";
            for (; w != null; w = w.FrontChild()) s += w.GetType().Name + " > ";
            return s;
        }

        /// <summary>The game layer's front window when it is a T that has come in, else null.</summary>
        public static T Top<T>() where T : Window
        {
            Window front = App.GameLayer().FrontChild();
            return front is T t && !t.IsEasyRunning() ? t : null;
        }

        public static object Field(object o, Type type, string name) =>
            type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

        public static uint Command(DRADARIA_Button b) => (uint)Field(b, typeof(DRADARIA_Button), "m_command");

        /// <summary>A tap at the window's centre, sent as CApplet sends a touch.</summary>
        public void Tap(Window w)
        {
            TapAt(w.LocalToGlobalX(w.Width() / 2), w.LocalToGlobalY(w.Height() / 2));
        }

        /// <summary>A tap at a screen point, sent as CApplet sends a touch.</summary>
        public void TapAt(int x, int y) => TapAt(Applet, x, y);

        public static void TapAt(Microsoft.Xna.Framework.Game applet, int x, int y)
        {
            uint at = TouchUtil.TOUCH_EVENT_PARAM(x, y);
            CApp.GetInstance().OnSystemEvent(CEvent.EVENT_TOUCH_BEGAN, 1, at);
            applet.RunOneFrame();
            CApp.GetInstance().OnSystemEvent(CEvent.EVENT_TOUCH_ENDED, 1, at);
            applet.RunOneFrame();
        }

        /// <summary>
        /// A finger from (x0, y0) to (x1, y1) in the given steps, a frame each, held there until it lifts at the last frame,
        /// sent as CApplet sends touches.
        /// </summary>
        public void Drag(int x0, int y0, int x1, int y1, int steps = 9, int frames = 10) => Drag(Applet, x0, y0, x1, y1, steps, frames);

        public static void Drag(Microsoft.Xna.Framework.Game applet, int x0, int y0, int x1, int y1, int steps = 9, int frames = 10)
        {
            for (int i = 0; i <= frames; i++)
            {
                CApp.GetInstance().OnSystemEvent(i == 0 ? CEvent.EVENT_TOUCH_BEGAN : i < frames ? CEvent.EVENT_TOUCH_MOVE : CEvent.EVENT_TOUCH_ENDED, 1,
                    TouchUtil.TOUCH_EVENT_PARAM(x0 + (x1 - x0) * System.Math.Min(i, steps) / steps, y0 + (y1 - y0) * System.Math.Min(i, steps) / steps));
                applet.RunOneFrame();
            }
        }

        /// <summary>Runs frames until the condition holds (true) or the frames run out (false).</summary>
        public bool RunUntil(Func<bool> condition, int frames = 300)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Applet.RunOneFrame();
            }
            return condition();
        }

        /// <summary>The back buffer's pixels; saved as PNG when CK_SCREENSHOT names a folder.</summary>
        public XnaColor[] BackBuffer(string name) => BackBuffer(Applet, name);

        public static XnaColor[] BackBuffer(Microsoft.Xna.Framework.Game applet, string name)
        {
            GraphicsDevice device = applet.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth, height = device.PresentationParameters.BackBufferHeight;
            XnaColor[] pixels = new XnaColor[width * height];
            device.GetBackBufferData(pixels);
            if (Environment.GetEnvironmentVariable("CK_SCREENSHOT") is string folder)
            {
                using (Texture2D shot = new Texture2D(device, width, height))
                using (System.IO.Stream file = System.IO.File.Create(System.IO.Path.Combine(folder, name + ".png")))
                {
                    shot.SetData(pixels);
                    shot.SaveAsPng(file, width, height);
                }
            }
            return pixels;
        }

        public void Dispose()
        {
            Release(Applet);
        }

        /// <summary>The next start: this game ends as its process ends and a new one starts on the same data, as Program.Main
        /// starts it; the tests after go on with it.</summary>
        public void NextStart()
        {
            Release(Applet);
            GameAtMap next = new GameAtMap();
            Applet = next.Applet;
            Map = next.Map;
        }

        /// <summary>Whether the window lies inside the other on the screen.</summary>
        public static bool Within(Window w, Window r) => w.LocalToGlobalX(0) >= r.LocalToGlobalX(0) && w.LocalToGlobalX(w.Width()) <= r.LocalToGlobalX(r.Width())
            && w.LocalToGlobalY(0) >= r.LocalToGlobalY(0) && w.LocalToGlobalY(w.Height()) <= r.LocalToGlobalY(r.Height());

        /// <summary>Ends a game started in this process, so that a later one starts afresh.</summary>
        public static void Release(PXNA.CGameApplet applet)
        {
            applet.Dispose();
            // Its listener of the system's events goes with its process (CApplet.OnExiting frees it): a later game got each touch twice.
            ((CEventListener)Field(CApp.GetInstance(), typeof(CGameApp), "m_listener")).UnregisterAll();
            Guide.SimulateTrialMode = true;
            // Drop the game's managers as its own restart does, so a later game in this process starts afresh.
            if (App.Instance() != null) App.ClearGameData();
            // A modal dialog may have stopped the game's time (App.SetTimeSpeed(0)); a new process runs it at 1.
            App.SetTimeSpeed(1);
            // The game bound the m3g engine and Graphics3D to its device; free them for a later device (as Tests.M3G does).
            com.zenmetor.m3g.impl.engine.Engine.Destroy();
            typeof(com.zenmetor.m3g.Graphics3D).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // MonoGame shut OpenAL down with the game; let the next game's first sound start it again.
            typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            // So are the fonts, through its content manager: a later game loads them again.
            typeof(CFontMgr).GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // m3g's Appearance keeps the render states (blend, depth, cull, sampler) it made on that device: drop them too.
            foreach (string cache in new[] { "s_blendCache", "s_depthCache", "s_cullCache", "s_samplerCache" })
            {
                object states = typeof(com.zenmetor.m3g.Appearance).GetField(cache, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                states.GetType().GetMethod("SetCount").Invoke(states, new object[] { 0 });
            }
            com.zenmetor.m3g.Appearance.ResetCache();
            // A new process starts the player, the avatars' numbering, the flag of a save sent to the server and the online
            // service's message poll clock and singletons afresh.
            CNGSServerRequest.ClearAllMessages();
            typeof(CNGS).GetField("timeSinceLastMessagePoll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0u);
            foreach (Type type in typeof(CNGS).Assembly.GetTypes())
            {
                System.Reflection.FieldInfo instance = type.GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                if (instance != null && !type.ContainsGenericParameters) instance.SetValue(null, null);
            }
            typeof(DRADARIA_Player).GetField("m_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            CGameApp.syncServerFlag = false;
            typeof(DorreVan.CAvatarContent).GetField("gUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        }
    }

    [CollectionDefinition("Game")]
    public sealed class GameCollection : ICollectionFixture<GameAtMap> { }
}
