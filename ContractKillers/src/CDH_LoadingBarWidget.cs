/*
 * Draws a thin progress bar along the bottom of the screen with a status line above it, which can
 * blink. setState picks the text and whether it blinks, setPercent sets the fill, Update advances
 * the blink timer and Paint reads it.
 */
using com.zenmetor.shared;

public class CDH_LoadingBarWidget : Window
{
    public CDH_LoadingBarWidget()
        : base(false)
    {
        m_percent = 0;
        m_font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        setState(eState.STATE_LOADING);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public void setState(eState state)
    {
        m_state = state;
        switch (m_state)
        {
            case eState.STATE_LOADING:
                m_bUseBlinker = false;
                CUtility.GetString(ref m_pText, "IDS_LOADING");
                break;
            case eState.STATE_CONNECTING:
                m_bUseBlinker = true;
                m_pText = ResString("IDS_CONNECTING"); // localizable string
                break;
            case eState.STATE_WAITING_FOR_INPUT:
                m_bUseBlinker = true;
                // Only this state resets the timer, to 0, which is the hidden half of the cycle,
                // so the prompt first shows after about 400 ms.
                m_blinkTimer = 0;
                CUtility.GetString(ref m_pText, "IDS_TAP_TO_CONTINUE");
                break;
        }
        // Paint draws exactly this many characters, so the length is refreshed whenever the text
        // changes.
        m_textLength = m_pText.Length;

    }

    /// <summary>
    /// Stored as given; Paint fills barWidth * percent / 100 pixels, so 50 on a 480 px screen fills
    /// 225 of 450.
    /// </summary>
    public void setPercent(int percent)
    {
        m_percent = percent;
    }

    public int getPercent()
    {
        return m_percent;
    }

    public override void Paint(ref ICGraphics2d g)
    {
        int screenWidth = App.DGH().GetScreenWidth();
        int screenHeight = App.DGH().GetScreenHeight();

        int barWidth = screenWidth - 30;
        int barHeight = 2;
        // Subtraction binds tighter than the shift, so this is (screenWidth - barWidth) / 2,
        // always 15; on a 480 px screen the bar spans x 15 to 465.
        int barX = screenWidth - barWidth >> 1;
        int barY = screenHeight - 5;
        int textY = barY - m_font.GetFontHeight();

        // background bar
        FillRect(ref g, barX, barY, barWidth, barHeight, COLOR_1);

        // loading bar
        FillRect(ref g, barX, barY, ((barWidth * m_percent) / 100), barHeight, COLOR_2);

        // text
        if (!m_bUseBlinker || m_blinkTimer < 0)
        {
            m_font.PaintText(m_pText, m_textLength, barX, textY);
        }
    }

    public override void Update()
    {
        base.Update();

        if (m_bUseBlinker)
        {
            m_blinkTimer += WindowApp.DeltaTimeMS();
            // The timer cycles from -400 to just over 400 ms, and Paint shows blinking text only
            // while it is negative.
            if (m_blinkTimer > BLINK_PERIOD)
            {
                m_blinkTimer = -BLINK_PERIOD;
            }
        }
    }

    public enum eState
    {
        STATE_LOADING = 0,
        STATE_CONNECTING,
        STATE_WAITING_FOR_INPUT
    }

    private static int BLINK_PERIOD = 400;

    private string m_pText;
    private CFont m_font;
    private int m_textLength;
    private int m_blinkTimer;
    private int m_percent;

    private static Color_A8R8G8B8 COLOR_1 = new Color_A8R8G8B8(0xFF, 0x24, 0x10, 0x08);
    private static Color_A8R8G8B8 COLOR_2 = new Color_A8R8G8B8(0xFF, 0xAC, 0x03, 0x00);

    private eState m_state;
    private bool m_bUseBlinker;
};
