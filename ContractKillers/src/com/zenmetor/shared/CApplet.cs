using System;
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace com.zenmetor.shared
{
    /// <summary>
    /// The XNA game that hosts the app: the phone's 800x480 landscape screen at 30 frames a second.
    /// It makes the app and its factory through the two delegates, initialises the app and sends
    /// it CAPP_START. Each frame it turns the input into app events (generateEvents) and runs the
    /// app's timer: the executor updates in Update and renders in Draw. Activation, deactivation
    /// and exit become CAPP_RESUME, CAPP_SUSPEND and CAPP_STOP. Content is loaded through one of
    /// several content managers (one per surface cache, CGameApplet.ContentType).
    /// </summary>
    public class CApplet : Game
    {
        public const int SCREEN_WIDTH = 800;
        public const int SCREEN_HEIGHT = 480;
        public const string CONTENT_ROOT = "Content";

        // Touch id the mouse's left button is sent with.
        public const uint MOUSE_TOUCH_ID = 0x4D4F5553u;

        private static CApplet s_instance;

        public GraphicsDeviceManager GraphicsMgrXNA;
        public GamerServicesComponent m_gamerServicesComponent;

        // Set by the game to leave at the next update, when back was pressed on its top screen.
        public bool backKeyExit;
        // True during the frame in which the back key went down.
        public bool backKeyPressed;
        // Set when LIVE asks for a game update; cleared once the update prompt is answered.
        public bool m_updateAvailable;
        public bool isLiveEnabled;
        public SigninStatus signinStatus;

        protected CApp m_app;
        protected CAppFactory m_factory;

        private ContentManager[] m_contentManagers;
        private int m_curContentMgr;
        private bool m_started;
        private bool m_backWasDown;
        private bool m_mouseWasDown;
        private int m_mouseX;
        private int m_mouseY;

        public CApplet(Func<CApp> appCreator, Func<CAppFactory> factoryCreator)
        {
            s_instance = this;

            GraphicsMgrXNA = new GraphicsDeviceManager(this);
            GraphicsMgrXNA.PreferredBackBufferWidth = SCREEN_WIDTH;
            GraphicsMgrXNA.PreferredBackBufferHeight = SCREEN_HEIGHT;
            GraphicsMgrXNA.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            IsMouseVisible = true;

            m_gamerServicesComponent = new GamerServicesComponent(this);
            Components.Add(m_gamerServicesComponent);
            isLiveEnabled = true;
            signinStatus = SigninStatus.None;

            m_contentManagers = new ContentManager[] { new ContentManager(Services, CONTENT_ROOT) };
            m_curContentMgr = 0;

            m_factory = factoryCreator();
            m_app = appCreator();
        }

        public static CApplet GetInstance()
        {
            return s_instance;
        }

        protected override void Initialize()
        {
            base.Initialize();

            m_app.OnInit();
            if (m_app.m_executor != null)
            {
                m_app.m_executor.SetTimeStepMillis((int)TargetElapsedTime.TotalMilliseconds);
            }
            m_app.OnSystemEvent(CEvents.CAPP_START, 0, 0);
            m_started = true;
        }

        protected override void Update(GameTime gameTime)
        {
            if (backKeyExit)
            {
                Exit();
                return;
            }

            // Work that other threads handed to the game's thread (System.Windows dispatcher).
            Deployment.Current.Dispatcher.RunPending();

            try
            {
                base.Update(gameTime);
            }
            catch (GameUpdateRequiredException e)
            {
                HandleGameUpdateRequired(e);
            }

            generateEvents();

            // A frame whose draw XNA skipped leaves the executor on render; that render is dropped.
            CAppExecutor executor = m_app.m_executor;
            if (executor != null && executor.GetMode() == CAppExecutor.Mode.RENDER)
            {
                executor.SetMode(CAppExecutor.Mode.UPDATE);
            }
            m_app.OnTimer();
        }

        protected override void Draw(GameTime gameTime)
        {
            CAppExecutor executor = m_app.m_executor;
            if (executor != null && executor.GetMode() == CAppExecutor.Mode.RENDER)
            {
                m_app.OnTimer();
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Sends the app the touches, the mouse (its left button is a touch: DesktopGL makes no
        /// touches from the mouse) and the back key (Escape or the pad's Back button).
        /// </summary>
        protected virtual void generateEvents()
        {
            SendTouches(TouchPanel.GetState());
            if (IsActive)
            {
                SendMouse(Mouse.GetState());
            }
            SendBackKey(GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                        || Keyboard.GetState().IsKeyDown(Keys.Escape));
        }

        protected void SendTouches(TouchCollection touches)
        {
            foreach (TouchLocation touch in touches)
            {
                uint position = TouchUtil.TOUCH_EVENT_PARAM((int)touch.Position.X, (int)touch.Position.Y);
                switch (touch.State)
                {
                    case TouchLocationState.Pressed:
                        m_app.OnSystemEvent(CEvent.EVENT_TOUCH_BEGAN, (uint)touch.Id, position);
                        break;
                    case TouchLocationState.Moved:
                        m_app.OnSystemEvent(CEvent.EVENT_TOUCH_MOVE, (uint)touch.Id, position);
                        break;
                    case TouchLocationState.Released:
                        m_app.OnSystemEvent(CEvent.EVENT_TOUCH_ENDED, (uint)touch.Id, position);
                        break;
                }
            }
        }

        /// <summary>
        /// The left button down is a touch beginning at the cursor, moving with it and ending
        /// where the button comes up.
        /// </summary>
        protected void SendMouse(MouseState mouse)
        {
            bool down = mouse.LeftButton == ButtonState.Pressed;
            uint position = TouchUtil.TOUCH_EVENT_PARAM(mouse.X, mouse.Y);
            if (down && !m_mouseWasDown)
            {
                m_app.OnSystemEvent(CEvent.EVENT_TOUCH_BEGAN, MOUSE_TOUCH_ID, position);
            }
            else if (down && (mouse.X != m_mouseX || mouse.Y != m_mouseY))
            {
                m_app.OnSystemEvent(CEvent.EVENT_TOUCH_MOVE, MOUSE_TOUCH_ID, position);
            }
            else if (!down && m_mouseWasDown)
            {
                m_app.OnSystemEvent(CEvent.EVENT_TOUCH_ENDED, MOUSE_TOUCH_ID, position);
            }
            m_mouseWasDown = down;
            m_mouseX = mouse.X;
            m_mouseY = mouse.Y;
        }

        protected void SendBackKey(bool down)
        {
            backKeyPressed = down && !m_backWasDown;
            m_backWasDown = down;
        }

        /// <summary>
        /// LIVE refused the sign-in until the game is updated.
        /// </summary>
        public virtual void HandleGameUpdateRequired(GameUpdateRequiredException e)
        {
            m_updateAvailable = true;
            signinStatus = SigninStatus.UpdateNeeded;
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            if (m_started)
            {
                m_app.OnSystemEvent(CEvents.CAPP_RESUME, 0, 0);
            }
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            if (m_started)
            {
                m_app.OnSystemEvent(CEvents.CAPP_SUSPEND, 0, 0);
            }
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            if (m_started)
            {
                m_started = false;
                m_app.OnSystemEvent(CEvents.CAPP_STOP, 0, 0);
                m_app.OnFree();
            }
            base.OnExiting(sender, args);
        }

        public ContentManager GetCurContentMgr()
        {
            return m_contentManagers[m_curContentMgr];
        }

        public void SetCurContentMgr(int index)
        {
            m_curContentMgr = index;
        }

        /// <summary>
        /// Keeps the managers below num (and what they loaded), makes new ones up to num and unloads
        /// the ones past it.
        /// </summary>
        public void SetNumContentManagers(int num)
        {
            ContentManager[] managers = new ContentManager[num];
            for (int i = 0; i < m_contentManagers.Length; i++)
            {
                if (i < num)
                {
                    managers[i] = m_contentManagers[i];
                }
                else
                {
                    m_contentManagers[i].Unload();
                }
            }
            for (int i = m_contentManagers.Length; i < num; i++)
            {
                managers[i] = new ContentManager(Services, CONTENT_ROOT);
            }
            m_contentManagers = managers;
            if (m_curContentMgr >= num)
            {
                m_curContentMgr = 0;
            }
        }

        /// <summary>
        /// Unloads everything loaded through manager index.
        /// </summary>
        public void ReleaseContent(int index)
        {
            m_contentManagers[index].Unload();
        }
    }
}
