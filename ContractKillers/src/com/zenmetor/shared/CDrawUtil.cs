using System;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Filled rectangles, lines and frames in 0xAARRGGBB colours, drawn through ICGraphics2d with
    /// its current transform, clip and states.
    /// </summary>
    public static class CDrawUtil
    {
        public enum eDrawFrameFlags
        {
            kNone = 0,
            /// <summary>The frame's width lies inside the rectangle; otherwise around it.</summary>
            kFill = 1
        }

        /// <summary>
        /// Fills from (x1, y1) up to, not including, (x2, y2).
        /// </summary>
        public static void FillRect(int x1, int y1, int x2, int y2, uint color)
        {
            ((CGraphics2d)ICGraphics2d.GetInstance()).FillRect(x1, y1, x2 - x1, y2 - y1, color);
        }

        public static void FillRect(int x1, int y1, int x2, int y2, Color_A8R8G8B8 color)
        {
            FillRect(x1, y1, x2, y2, color.color);
        }

        public static void FillRect(CRectangle rect, uint color)
        {
            FillRect((int)rect.m_x, (int)rect.m_y, (int)rect.m_x + (int)rect.m_dx, (int)rect.m_y + (int)rect.m_dy, color);
        }

        /// <summary>
        /// A one-pixel line from (x1, y1) to (x2, y2), both ends included.
        /// </summary>
        public static void FillLine(int x1, int y1, int x2, int y2, uint color)
        {
            ICGraphics2d g = ICGraphics2d.GetInstance();
            int dx = x2 - x1, dy = y2 - y1;
            g.PushTransform();
            g.Translate(x1 * 65536f, y1 * 65536f);
            g.Rotate((float)(Math.Atan2(dy, dx) * 180.0 / Math.PI * 65536.0));
            ((CGraphics2d)g).FillRect(0, 0, (int)Math.Round(Math.Sqrt(dx * dx + dy * dy)) + 1, 1, color);
            g.PopTransform();
        }

        public static void DrawFrame(CRectangle rect, uint color, int width)
        {
            DrawFrame(rect, color, width, eDrawFrameFlags.kNone);
        }

        public static void DrawFrame(CRectangle rect, uint color, int width, eDrawFrameFlags flags)
        {
            int x1 = (int)rect.m_x, y1 = (int)rect.m_y;
            int x2 = x1 + (int)rect.m_dx, y2 = y1 + (int)rect.m_dy;
            if ((flags & eDrawFrameFlags.kFill) == 0)
            {
                x1 -= width; y1 -= width; x2 += width; y2 += width;
            }
            FillRect(x1, y1, x2, y1 + width, color);
            FillRect(x1, y2 - width, x2, y2, color);
            FillRect(x1, y1 + width, x1 + width, y2 - width, color);
            FillRect(x2 - width, y1 + width, x2, y2 - width, color);
        }
    }
}
