/*
 * Draws a centred meter: a background with end caps and a centre mark, then a fill whose length is
 * scaled against the limits from SetLimitValues. The fill is green to the right of centre for
 * positive values and red to the left for negative ones.
 */
using com.zenmetor.shared;


/** CRatingBar
    *  A horizontal meter that fills to the right for positive values and to the left for negative ones
    */
public class CRatingBar : Window
{
    private int m_minValue;
    private int m_maxValue;
    private int m_currValue;

    private ImageRes m_sideImage = new ImageRes();
    private ImageRes m_centerImage = new ImageRes();
    private ImageRes m_bgImage = new ImageRes();
    private ImageRes m_positiveFillImage = new ImageRes();
    private ImageRes m_negativeFillImage = new ImageRes();

    public CRatingBar() : base(false)
    {
        m_bgImage.Create("SUR_METER");
        m_centerImage.Create("SUR_METER_CENTER");
        m_sideImage.Create("SUR_METER_SIDE");
        m_positiveFillImage.Create("SUR_METER_GREEN");
        m_negativeFillImage.Create("SUR_METER_RED");

        // The height comes from the centre image, and the width already set is kept.
        SetSize(Width(), Window.ImageHeight(m_centerImage));
    }

    public void SetLimitValues(int minLimig, int maxLimit)
    {
        m_minValue = minLimig;
        m_maxValue = maxLimit;
    }

    public void SetValue(int value)
    {
        m_currValue = value;
    }

    public override void Paint(ref ICGraphics2d g)
    {
        DrawLineImageHoriz(ref g, m_sideImage, m_bgImage, m_sideImage, true, 0, 0, Width());
        DrawImage(ref g, m_centerImage, Width() / 2, 0, 0, 0);

        int percent = 0;
        if (m_currValue > 0)
        {
            // Each side is half the width and is scaled to its own limit. Example: width 200,
            // limits -50 and 100, and value 40 give 40 percent, a 40-pixel fill rightward from x
            // 100. Value -25 gives 50 percent, a 50-pixel fill from x 50 to 100. Zero draws no
            // fill. The matching limit must be non-zero, or the division fails.
            percent = m_currValue * 100 / m_maxValue;
        }
        else if (m_currValue < 0)
        {
            percent = CMath.Abs(m_currValue) * 100 / CMath.Abs(m_minValue);
        }

        int fillWidth = percent * (Width() / 2) / 100;
        int center = Width() / 2;

        if (m_currValue > 0)
        {
            DrawTileImageHoriz(ref g, m_positiveFillImage, center, 0, fillWidth);
            return;
        }
        if (m_currValue < 0)
        {
            DrawTileImageHoriz(ref g, m_negativeFillImage, center - fillWidth, 0, fillWidth);
        }
    }
}
