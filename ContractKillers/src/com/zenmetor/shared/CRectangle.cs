namespace com.zenmetor.shared
{
    /// <summary>
    /// Integer rectangle: corner m_x, m_y and size m_dx, m_dy. GetRight/GetBottom are one past the
    /// last column/row (m_x + m_dx). A value type, so copies are independent.
    /// </summary>
    public struct CRectangle
    {
        public int m_x;
        public int m_y;
        public int m_dx;
        public int m_dy;

        public CRectangle(int x, int y, int dx, int dy) { m_x = x; m_y = y; m_dx = dx; m_dy = dy; }

        public CRectangle(CRectangle r) { m_x = r.m_x; m_y = r.m_y; m_dx = r.m_dx; m_dy = r.m_dy; }

        public void Set(int x, int y, int dx, int dy) { m_x = x; m_y = y; m_dx = dx; m_dy = dy; }

        public void CopyFrom(CRectangle r) { this = r; }

        public void Clear() { m_x = m_y = m_dx = m_dy = 0; }

        public int GetLeft() { return m_x; }
        public int GetTop() { return m_y; }
        public int GetRight() { return m_x + m_dx; }
        public int GetBottom() { return m_y + m_dy; }
        public int GetCenterX() { return m_x + m_dx / 2; }
        public int GetCenterY() { return m_y + m_dy / 2; }

        public void Move(int dx, int dy) { m_x += dx; m_y += dy; }

        /// <summary>
        /// True if the two rectangles share at least one pixel.
        /// </summary>
        public bool Intersects(CRectangle r)
        {
            return m_x < r.m_x + r.m_dx && r.m_x < m_x + m_dx && m_y < r.m_y + r.m_dy && r.m_y < m_y + m_dy;
        }

        /// <summary>
        /// Cuts this rectangle down to its overlap with r; with no overlap the size becomes 0.
        /// </summary>
        public void Clip(CRectangle r)
        {
            int left = System.Math.Max(m_x, r.m_x);
            int top = System.Math.Max(m_y, r.m_y);
            int right = System.Math.Min(m_x + m_dx, r.m_x + r.m_dx);
            int bottom = System.Math.Min(m_y + m_dy, r.m_y + r.m_dy);
            m_x = left;
            m_y = top;
            m_dx = System.Math.Max(0, right - left);
            m_dy = System.Math.Max(0, bottom - top);
        }

        /// <summary>
        /// Grows this rectangle to also cover r. An empty rectangle (no width or height) just takes r.
        /// </summary>
        public void Combine(CRectangle r)
        {
            if (m_dx <= 0 || m_dy <= 0)
            {
                this = r;
                return;
            }
            int left = System.Math.Min(m_x, r.m_x);
            int top = System.Math.Min(m_y, r.m_y);
            int right = System.Math.Max(m_x + m_dx, r.m_x + r.m_dx);
            int bottom = System.Math.Max(m_y + m_dy, r.m_y + r.m_dy);
            Set(left, top, right - left, bottom - top);
        }
    }
}
