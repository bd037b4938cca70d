/*
 * Runs a test applet that replaces device input with touch and mouse state set by the test, one
 * frame at a time. Its app records every touch message that reaches its listener in Events. It
 * also logs each executor step in Steps, which shows the update and render order and whether
 * suspend stops it. ResourceTests writes text databases under the content folder and resolves ids
 * through them with a CResourceManager_v3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests.Shell
{
    /// <summary>
    /// An app that runs its executor as CGameApp does (update, then render) and hears the touch
    /// events through a CEventListener, as CGameApp hears its events.
    /// </summary>
    sealed class ShellApp : CApp
    {
        public readonly List<string> Steps = new List<string>();
        /// <summary>
        /// Each entry holds the message id followed by the m_data of its first two parameters, and
        /// for touch events the second of these holds the packed coordinates.
        /// </summary>
        public readonly List<uint[]> Events = new List<uint[]>();
        readonly CEventListener listener = new CEventListener();

        public override uint OnInit()
        {
            m_executor = new CAppExecutor();
            m_executor.Init(Execute, () => AppDefs.SUCCESS, null);
            listener.Initialize(CHandleFactory.CreateHashKey("ShellApp"), this, (ev, data) =>
            {
                CMessage msg = (CMessage)ev;
                Events.Add(new uint[] { msg.GetId(), msg.GetParameter(0).m_data, msg.GetParameter(1).m_data });
                return true;
            });
            listener.Register(new uint[] { CEvent.EVENT_TOUCH_BEGAN, CEvent.EVENT_TOUCH_MOVE, CEvent.EVENT_TOUCH_ENDED, 0 });
            return AppDefs.SUCCESS;
        }

        public override void OnFree()
        {
            // Unregistering here stops the listener from receiving events for a freed app.
            listener.UnregisterAll();
        }

        void Execute()
        {
            // Each call logs the current mode and switches to the other one, so consecutive calls
            // alternate U and R.
            if (m_executor.GetMode() == CAppExecutor.Mode.UPDATE)
            {
                Steps.Add("U");
                m_executor.SetMode(CAppExecutor.Mode.RENDER);
            }
            else
            {
                Steps.Add("R");
                m_executor.SetMode(CAppExecutor.Mode.UPDATE);
            }
        }

        public override void OnSystemEvent(uint id, uint param1, uint param2)
        {
            // Every system event is wrapped in a CMessage with both params as constant parameters
            // and run, which is how the listener's handler receives touch events. The lifecycle
            // ids are only then passed on to the executor.
            new CMessage(this, id, 0, 2,
                new CMessage.Parameter(2065979161u, CMessage.Parameter.Access.CONSTANT, param1),
                new CMessage.Parameter(2065979161u, CMessage.Parameter.Access.CONSTANT, param2)).Run();
            if (id == CEvents.CAPP_START) m_executor.OnStart();
            if (id == CEvents.CAPP_SUSPEND) m_executor.OnSuspend();
            if (id == CEvents.CAPP_RESUME) m_executor.OnResume();
        }
    }

    /// <summary>
    /// The applet fed with input made in the test instead of the devices.
    /// </summary>
    sealed class ShellApplet : CApplet
    {
        /// <summary>
        /// These touches are sent for one frame only, because generateEvents clears the array after
        /// sending it, so a press is never repeated.
        /// </summary>
        public TouchLocation[] Touches = new TouchLocation[0];
        /// <summary>
        /// Unlike Touches, the mouse state persists across frames, so a held button stays pressed
        /// until the test changes it.
        /// </summary>
        public MouseState Mouse;

        public ShellApplet() : base(() => new ShellApp(), () => new CAppFactory())
        {
            // With a variable time step, each RunOneFrame call runs one update and draw pass
            // without waiting for a fixed interval.
            IsFixedTimeStep = false;
        }

        public ShellApp App { get { return (ShellApp)m_app; } }

        protected override void generateEvents()
        {
            SendTouches(new TouchCollection(Touches));
            SendMouse(Mouse);
            Touches = new TouchLocation[0];
        }
    }

    public sealed class ShellTests
    {
        static MouseState Left(int x, int y, bool down)
        {
            return new MouseState(x, y, 0, down ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        [Fact]
        public void TouchAndMouseReachTheAppAsTouchEvents()
        {
            using (ShellApplet applet = new ShellApplet())
            {
                applet.RunOneFrame();
                applet.Touches = new[] { new TouchLocation(7, TouchLocationState.Pressed, new Vector2(120, 45)) };
                applet.RunOneFrame();
                applet.Mouse = Left(300, 200, true);
                applet.RunOneFrame();
                applet.Mouse = Left(310, 190, true);
                applet.RunOneFrame();
                applet.Mouse = Left(310, 190, false);
                applet.RunOneFrame();

                List<uint[]> ev = applet.App.Events;
                // The four events are touch 7's press, then the mouse press at (300, 200), the
                // move to (310, 190) while held, and the release there. Touch 7 gets no ended
                // event once its array has been cleared.
                Assert.Equal(4, ev.Count);
                Assert.Equal(new uint[] { CEvent.EVENT_TOUCH_BEGAN, 7 }, new[] { ev[0][0], ev[0][1] });
                Assert.Equal(120, TouchUtil.TOUCH_EVENT_GET_X(ev[0][2]));
                Assert.Equal(45, TouchUtil.TOUCH_EVENT_GET_Y(ev[0][2]));
                Assert.Equal(new uint[] { CEvent.EVENT_TOUCH_BEGAN, CApplet.MOUSE_TOUCH_ID }, new[] { ev[1][0], ev[1][1] });
                Assert.Equal(CEvent.EVENT_TOUCH_MOVE, ev[2][0]);
                Assert.Equal(310, TouchUtil.TOUCH_EVENT_GET_X(ev[2][2]));
                Assert.Equal(CEvent.EVENT_TOUCH_ENDED, ev[3][0]);
                Assert.Equal(190, TouchUtil.TOUCH_EVENT_GET_Y(ev[3][2]));
            }
        }

        [Fact]
        public void ExecutorAlternatesUpdateAndRenderAndStopsWhileSuspended()
        {
            using (ShellApplet applet = new ShellApplet())
            {
                applet.RunOneFrame();
                applet.RunOneFrame();
                // Two frames give URUR, so each frame runs the executor callback twice, update
                // first and then render.
                Assert.Equal("URUR", string.Join("", applet.App.Steps));
                Assert.Equal(33, CApp.GetExecutor().GetElapsedUpdateTimeMillis());

                // While suspended, a frame adds no steps; after resume, the next frame adds UR
                // again.
                applet.App.OnSystemEvent(CEvents.CAPP_SUSPEND, 0, 0);
                applet.RunOneFrame();
                Assert.Equal("URUR", string.Join("", applet.App.Steps));
                applet.App.OnSystemEvent(CEvents.CAPP_RESUME, 0, 0);
                applet.RunOneFrame();
                Assert.Equal("URURUR", string.Join("", applet.App.Steps));
            }
        }
    }

    public sealed class ResourceTests
    {
        [Fact]
        public void IdResolvesThroughTheLatestDatabaseToItsData()
        {
            // Databases and files are read relative to the Content folder beside the test
            // binaries, so the test writes its own files there.
            string content = Path.Combine(AppContext.BaseDirectory, "Content");
            Directory.CreateDirectory(Path.Combine(content, "tests_shell"));
            File.WriteAllBytes(Path.Combine(content, "tests_shell", "blob.bin"), new byte[] { 1, 2, 3 });
            // Each line has the form kind NAME=value. The backslash-n written into IDS_HELLO comes
            // back as a newline, and a keyset lists other ids.
            File.WriteAllText(Path.Combine(content, "tests_shell", "base.txt"),
                "# base\ntext IDS_HELLO=Hello\\nworld\ntext IDS_BYE=Bye\nkeyset KEYSET_X=IDS_HELLO IDS_BYE\nfile BIN_BLOB=tests_shell/blob.bin\n");
            File.WriteAllText(Path.Combine(content, "tests_shell", "en.txt"), "text IDS_BYE=Good bye\n");

            CResourceManager_v3 rm = new CResourceManager_v3();
            Assert.True(rm.Initialize());
            // Databases are named without the .txt extension, and a missing one makes AddDatabase
            // return false.
            Assert.True(rm.AddDatabase("tests_shell/base"));
            Assert.True(rm.AddDatabase("tests_shell/en"));
            Assert.False(rm.AddDatabase("tests_shell/missing"));

            CResource res;
            rm.CreateResource("IDS_HELLO", out res);
            Assert.Equal("Hello\nworld", res.GetData());
            rm.CreateResource("IDS_BYE", out res);
            // The later en database overrides the IDS_BYE defined in base.
            Assert.Equal("Good bye", res.GetData());
            rm.CreateResource("KEYSET_X", out res);
            CKeysetResource keys = (CKeysetResource)res.GetData();
            Assert.Equal(2u, keys.GetCount());
            Assert.Equal("IDS_BYE", keys.GetKey(1));
            rm.CreateResource("BIN_BLOB", out res);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((CBinary)res.GetData()).GetData());
            string path;
            Assert.True(rm.SearchDatabaseRegistryForStreamValue("BIN_BLOB", out path));
            Assert.Equal("tests_shell/blob.bin", path);
            rm.CreateResource("IDS_NONE", out res);
            Assert.Null(res);

            // Counted: the resource stays loaded until its last reference is released.
            CResource again, held;
            // IDS_HELLO now has two references, from this creation and the earlier one. The
            // release by name leaves it loaded, and the release by reference drops the last one.
            // GetResource adds no reference, as the final null shows.
            rm.CreateResource("IDS_HELLO", out again);
            rm.ReleaseResource("IDS_HELLO");
            rm.GetResource("IDS_HELLO", out held);
            Assert.Same(again, held);
            rm.ReleaseResource(ref again);
            rm.GetResource("IDS_HELLO", out held);
            Assert.Null(held);
        }
    }
}
