using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Microsoft.Phone.Info;
using System;
using System.Diagnostics;

namespace Belvefen.GARRENOR.XNA
{
    public class GARRENORInfoComponent : DrawableGameComponent
    {
        // Members
        private static GARRENORInfoComponent instance;

        private SpriteBatch batch;
        private SpriteFont font;

        private Stopwatch stopwatch;

        private int frames;
        private float fps;

        private Vector2 textPosition;

        /// <summary>
        /// True only when this component created its own SpriteBatch, in which case Draw calls
        /// Begin and End itself. Otherwise the caller must already have begun the shared batch
        /// before Draw runs.
        /// </summary>
        private bool useOwnBatch;


        protected GARRENORInfoComponent(Game game, SpriteFont font, SpriteBatch batch)
            : base (game)
        {            
            this.font = font;

            if (batch == null)
            {
                this.batch = new SpriteBatch(game.GraphicsDevice);
                useOwnBatch = true;
            }
            else
            {
                this.batch = batch;
                useOwnBatch = false;
            }

            this.stopwatch = new Stopwatch();
            this.stopwatch.Reset();
            this.stopwatch.Start();            
        }

        /// <summary>
        /// Replaces any earlier instance; GetInstance returns null until this has run.
        /// </summary>
        public static void Initialise(Game game, SpriteFont font, SpriteBatch batch)
        {
            instance = new GARRENORInfoComponent(game, font, batch);

            instance.Initialize();
        }

        public static GARRENORInfoComponent GetInstance()
        {
            return instance;
        }

        public event EventHandler<EventArgs> DrawInfoEvent;

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        
        public override void Draw(GameTime gameTime)
        {
            this.frames++;
            long currentMS = this.stopwatch.ElapsedMilliseconds;
            // The frame count is divided by the real elapsed time, so 62 frames in 1034 ms gives
            // 62 / 1.034 ≈ 59.96, shown as "60.0".
            if (currentMS >= 1000)
            {
                this.stopwatch.Reset();
                this.stopwatch.Start();
                float secs = ((float)currentMS) / 1000.0f;
                this.fps = ((float)this.frames) / secs;
                this.frames = 0;
            }

            // Device Status
            long peakMem = DeviceStatus.ApplicationPeakMemoryUsage / 1000000;
            // Integer division by 1,000,000 truncates, so 45,800,000 bytes shows as 45 MB.
            long currMem = DeviceStatus.ApplicationCurrentMemoryUsage / 1000000;
            long memLim = DeviceStatus.ApplicationMemoryUsageLimit / 1000000;

            // Reset every frame, so the built-in lines land at y = 10, 30, 50 and 70, and
            // subscriber lines continue from 90.
            textPosition = new Vector2(10, 10);

            if (useOwnBatch)
            {
                batch.Begin();
            }

            // Draw FPS
            DrawInfo("FPS: " + String.Format("{0:0.0}", this.fps));
            DrawInfo("Peak Mem: " + peakMem.ToString() + " MB");
            DrawInfo("Current Mem: " + currMem.ToString() + " MB");
            DrawInfo("Mem Limit: " + memLim.ToString() + " MB");

            // Raised between Begin and End so handlers can call DrawInfo.
            OnDrawInfo();

            if (useOwnBatch)
            {
                batch.End();
            }

            base.Draw(gameTime);
        }

        public void DrawInfo(String s)
        {
            // Any exception from DrawString is discarded so the remaining lines still draw. The
            // position has already advanced, because GetNextTextPosition runs as an argument
            // before the call.
            try
            {
                batch.DrawString(this.font, s, GetNextTextPosition(), Color.White);
            }
            catch
            {

            }
        }

        protected virtual void OnDrawInfo()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate even if a handler unsubscribes in between.
            EventHandler<EventArgs> handler = DrawInfoEvent;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the current position and moves the next one 20 pixels down.
        /// </summary>
        private Vector2 GetNextTextPosition()
        {
            Vector2 temp = textPosition;
            textPosition = new Vector2(textPosition.X, textPosition.Y + 20);
            return temp;
        }
    }
}
