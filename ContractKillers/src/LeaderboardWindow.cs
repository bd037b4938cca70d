/*
 * Dialog that shows one leaderboard per tab: XP, headshots, total kills, contracts completed and
 * total captured. GetLeaderboard subscribes LeaderboardRetrieved to XNAConnect and starts an
 * asynchronous fetch for the selected tab. The callback rebuilds the content under a lock, turning
 * each item into a ScoreTextLine for a ScoreTextArea. The close button is hidden for 0.8 seconds
 * after opening and after each tab switch. Close unsubscribes the callback so later results do not
 * reach a closed dialog.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;

public class LeaderboardWindow : BaseDialog
{
    public const float CLOSE_BUTTON_TIMER = 0.8f;

    private float closeButtonTimer;
    private bool loadingLeaderboard;
    private object m_boardLock = new object();

    public LeaderboardWindow()
    {
        closeButtonTimer = 0.0f;

        AddTab(0, Window.ResString("IDS_XP_STRING"));
        AddTab(1, Window.ResString("IDS_HEADSHOT_STRING"));
        AddTab(2, Window.ResString("IDS_TOTAL_KILLS_STRING"));
        AddTab(3, Window.ResString("IDS_CONTRACTS_COMPLETED_STRING"));
        AddTab(4, Window.ResString("IDS_TOTAL_CAPTURED_STRING"));

        // Init also starts the first fetch, so the tabs must be added before it, as they are here.
        Init();
    }

    override public void Init()
    {
        base.Init();

        SetPercentWidth(90, 0, 0);
        SetPercentHeight(70, 0, 0);
        SetAlign(36);

        EnableCloseButton(false);
        closeButtonTimer = 0.0f;

        GetLeaderboard();
    }

    override public void Close()
    {
        XNAConnect.LeaderboardRetrieved -= LeaderboardRetrieved;

        base.Close();
    }

    override public void Update()
    {
        base.Update();

        // canClose comes from the base dialog. The timer only runs while closing is still
        // disabled.
        if (!canClose)
        {
            closeButtonTimer += WindowApp.DeltaTimeSec();
            if (closeButtonTimer >= CLOSE_BUTTON_TIMER)
            {
                closeButtonTimer = 0.0f;
                EnableCloseButton(true);
            }
        }
    }

    private void GetLeaderboard()
    {
        // Removing the handler before adding it keeps it subscribed only once, so repeated fetches
        // do not deliver the results twice.
        XNAConnect.LeaderboardRetrieved -= LeaderboardRetrieved;

        LeaderboardIdentity board_identity;

        switch (SelectedTab())
        {
            case 0:
                board_identity = XNAConnect.IdentityXP;
                break;
            case 1:
                board_identity = XNAConnect.IdentityHeadShots;
                break;
            case 2:
                board_identity = XNAConnect.IdentityTotalKills;
                break;
            case 3:
                board_identity = XNAConnect.IdentityContractsCompleted;
                break;
            // Tab 4 and any unexpected tab index fall back to the total-captured board.
            default:
                board_identity = XNAConnect.IdentityTotalCaptured;
                break;
        }

        XNAConnect.LeaderboardRetrieved += LeaderboardRetrieved;
        XNAConnect.GetLeaderboardAsync(board_identity, 20);
    }

    /// <summary>
    /// The content is reset before the new fetch, and the close delay restarts for the new tab.
    /// </summary>
    public override void OnTabSelected()
    {
        PopulateContentLayer();
        GetLeaderboard();
        EnableCloseButton(false);
        closeButtonTimer = 0.0f;
    }

    override protected void PopulateContentLayer()
    {
        base.PopulateContentLayer();
    }

    public void LeaderboardRetrieved(List<LeaderboardItem> items)
    {
        // A null list is treated as a connection failure and an empty list as an empty board.
        // Neither path resets the content layer.
        if (items == null)
        {
            AddText(Window.ResString("IDS_LIVE_CONNECT_FAIL"));
            return;
        }

        if (items.Count <= 0)
        {
            AddText(Window.ResString("IDS_LEADERBOARD_EMPTY"));
            return;
        }

        // The lock serialises content rebuilds between callbacks that take it, so two results are
        // not interleaved into the layer.
        lock (m_boardLock)
        {
            PopulateContentLayer();
            List<ScoreTextLine> lines = new List<ScoreTextLine>();

            for (int i = 0; i < items.Count; ++i)
            {
                LeaderboardItem item = items[i];

                ScoreTextLine line = new ScoreTextLine();
                line.Rank = item.Rank;
                line.Name = item.GamerTag;
                line.Score = item.Score;

                lines.Add(line);
            }

            AddTextLines(lines);
        }
    }

    protected void AddTextLines(List<ScoreTextLine> lines)
    {
        // The outset is twice the font height. For example, a font 22 pixels high gives 44.
        int padding = (int)((float)HELP_BODY_FONT().GetFontHeight() * 2.0f);

        ScoreTextArea textArea = new ScoreTextArea(HELP_BODY_FONT());
        textArea.SetIconsAndText(lines);
        textArea.SetPercentWidth(100, 0, 0);
        textArea.SetPercentHeight(100, 0, 0);
        textArea.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        textArea.SetAlign(36);
        textArea.SetOutsetSpacing(padding);

        m_contentLayer.AddToFront(textArea);
    }

    protected void AddText(string text)
    {
        int padding = (int)((float)HELP_BODY_FONT().GetFontHeight() * 2.0f);

        SimpleTextArea textArea = new SimpleTextArea(HELP_BODY_FONT());
        textArea.SetText(text);
        textArea.SetPercentWidth(100, 0, 0);
        textArea.SetPercentHeight(100, 0, 0);
        textArea.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        textArea.SetAlign(36);
        textArea.SetOutsetSpacing(padding);

        m_contentLayer.AddToFront(textArea);
    }

    public static com.zenmetor.shared.CFont HELP_BODY_FONT()
    {
        return CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
    }
}

public struct ScoreTextLine
{
    public int Rank
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public int Score
    {
        get;
        set;
    }
}

public class ScoreTextArea : SimpleTextArea
{
    protected List<ScoreTextLine> m_scoreTextLines = new List<ScoreTextLine>();
    private const int PADDING = 2;

    public ScoreTextArea(com.zenmetor.shared.CFont font)
        : base(font)
    {
    }

    /// <summary>
    /// Copies the list, so later changes to the caller's list do not affect what is drawn. A null
    /// list empties the area.
    /// </summary>
    public void SetIconsAndText(List<ScoreTextLine> lines)
    {
        if (lines == null)
        {
            m_scoreTextLines.Clear();
            return;
        }

        m_scoreTextLines = new List<ScoreTextLine>(lines);
    }

    public override int LinesNumber()
    {
        return m_scoreTextLines.Count;
    }

    /// <summary>
    /// Re-copies its own current lines; the line count is unchanged.
    /// </summary>
    public override void OnLayout()
    {
        SetIconsAndText(m_scoreTextLines);
    }

    /// <summary>
    /// Draws rank, name and score on line i at height ay. Rank and name go left to right; the score
    /// is drawn at the area's right edge with anchor 10 instead of 9. For example, rank 3 is shown
    /// as "3 .".
    /// </summary>
    public override void DrawLine(ref com.zenmetor.shared.ICGraphics2d g, float ay, int i)
    {
        int dx = 0;

        //Rank

        string rankStr = m_scoreTextLines[i].Rank + " .";
        string nameStr = m_scoreTextLines[i].Name;
        string scoreStr = "" + m_scoreTextLines[i].Score;

        DrawFontText(ref g, m_font, rankStr, dx, (int)ay, 9);

        // The name starts 2 pixels after the measured width of the rank text.
        dx += m_font.MeasureTextWidth(rankStr) + PADDING;

        //Name text
        DrawFontText(ref g, m_font, nameStr, dx, (int)ay, 9);

        dx = Width();

        //Score text
        DrawFontText(ref g, m_font, scoreStr, dx, (int)ay, 10);
    }
}
