/*
 * Draws a busy indicator of eight dots on a circle around the window center, each fading between
 * black and white. Update advances every dot by the frame's elapsed time. Paint places dot i at
 * angle i times 45 and draws it with its current brightness. The dots start 125 ms apart in their
 * cycles, so the brightness appears to travel round the circle.
 */
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using Color = com.zenmetor.shared.Color;
using MediaPlayer = Microsoft.Xna.Framework.Media.MediaPlayer;
using Song = Microsoft.Xna.Framework.Media.Song;

public class CWaitWindow : Window
{
    public static SScreenAdaptingConstant DOT_RADIUS = new SScreenAdaptingConstant(1, 2, -1);
    public static SScreenAdaptingConstant CIRCLE_RADIUS = new SScreenAdaptingConstant(10, 20, -1);
    public const int DOTS_COUNT = 8;
    public const int DOTS_TIME = 1000;
    public const int DOTS_GAP = 125;

    private CVector<CDot> m_dots = new CVector<CDot>();

    private Color_A8R8G8B8 m_color = new Color_A8R8G8B8();

    private int m_dotInterval;

    public override void Paint(ref ICGraphics2d g)
    {
        // A zero color, the constructor's default, means no background fill.
        if (m_color.color > 0)
        {
            CDrawUtil.FillRect(Left(), Top(), Width(), Height(), m_color.color);
        }

        int angle = 0;
        for (int i = 0; i < m_dots.Size(); ++i)
        {
            int centerX = Width() / 2;
            int centerY = Height() / 2;

            int radius = CIRCLE_RADIUS;

            CDot dot = m_dots.ElementAt(i);
            // The sine is negated because screen y grows downward, so increasing angles go up from
            // the center.
            dot.Paint(ref g, (int)(centerX + MathLib.Cos(angle) * radius), (int)(centerY + -MathLib.Sin(angle) * radius));

            angle += m_dotInterval;
        }
    }

    public override void Update()
    {
        uint delta = (uint)WindowApp.DeltaTimeMS();
        for (int i = 0; i < m_dots.Size(); ++i)
        {
            CDot dot = m_dots.ElementAt(i);
            dot.Update((int)delta);
        }
    }

    public CWaitWindow() 
        : base(false)
    {
        m_color = new Color_A8R8G8B8(0);

        m_dotInterval = 45;

        int accumulateGap = 0;
        uint curTime = ICStdUtil.GetUpTimeMS();
        for (int i = 0; i < DOTS_COUNT; ++i)
        {
            var dot = new CDot(DOT_RADIUS, DOTS_TIME, accumulateGap);
            m_dots.AddElement(dot);

            // Offsets run 0, 125, ..., 875, spreading the eight dots over the first 1000 ms of a
            // cycle.
            accumulateGap += DOTS_GAP;
        }
    }

    public override void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_dots);

        base.Dispose();
    }

    public void SetBackgroundColor(Color_A8R8G8B8 color)
    {
        m_color = color;
    }

    #region CDot

    private class CDot
    {
        private int m_x;
        private int m_y;
        private int m_radius;
        private int m_gap;

        private int m_duration;
        private uint m_startTime;
        private uint m_timeElapsed;
        private float m_t;

        public CDot(int radius, int duration, int gap)
        {
            m_radius = radius;
            m_duration = duration;
            m_startTime = (uint)gap;
            m_timeElapsed = (uint)gap;
        }

        public void Paint(ref ICGraphics2d g, int x, int y)
        {
            // Brightness scales the grey level at full alpha, from black at t 0 to white at t 1.
            var color = (int)(255f * m_t);
            App.DGH().DrawCircle(x, y, m_radius, new Color_A8R8G8B8(255, color, color, color).color, true);
        }

        public void Update(int delta)
        {
            m_timeElapsed += (uint)delta;
            m_t = m_timeElapsed / (float)m_duration;

            // t rises over one duration and falls over the next, making a 2000 ms cycle; for
            // example, 2100 ms wraps to 100 and gives t 0.1, while 1500 ms gives 1.5, which is
            // mirrored to 0.5.
            if(m_t > 2.0f)
            {
                m_timeElapsed %= (uint)(2 * m_duration);
                m_t = m_timeElapsed / (float)m_duration;
            }

            //Clamp and reverse to iterate the opposite way back
            if (m_t > 1.0f)
            {
                m_t = 1.0f - (m_t - 1.0f);
            }            
        }
    }

    #endregion
}
