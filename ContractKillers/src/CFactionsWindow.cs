/*
 * Builds a screen with one reputation bar per faction, two placeholder "???" rows, an overall
 * rating bar and a title for that rating. Title ranges are loaded from the rogue meter XML in the
 * constructor, before GetTitleForRating needs them. The faction bars are laid out in a two-column
 * grid. Below them come the placeholder rows, then the rating bar, then the title text. The
 * overall rating is a signed sum over the same faction types that the bars show, and it picks the
 * title shown beneath the rating bar. Paint tiles the background image under all child windows.
 */
using com.zenmetor.shared;

/// <summary>
/// Shows the reputation bar for each faction and an overall rating bar with a title looked up from
/// rogue_meter.xml.
/// </summary>
public class CFactionsWindow : CBaseScreen
{
    /// <summary>
    /// One entry per "title" item in the XML: a rating range and its resolved text.
    /// </summary>
    private class TRougueTitle
    {
        public int minRating;
        public int maxRating;
        public XString str = new XString();
    }

    internal static string ROGUE_METER_FILENAME = "res/common/configs/rogue_meter.xml";

    private CVector<TRougueTitle> m_titles = new CVector<TRougueTitle>();
    private ImageRes m_backgroundImage = new ImageRes();

    private void LoadTitleStrings()
    {
        // Each "title" item under "titlelist" carries max, min and a title attribute, and that
        // attribute is a resource key.
        XDictionary dictionary = DataLoader.Instance.LoadDictFromTextFile(ROGUE_METER_FILENAME, "titlelist");
        int count = dictionary.ItemCount("title");
        for (int i = 0; i < count; ++i)
        {
            XDictionary qdict = dictionary.GetListItem("title", i);
            TRougueTitle title = new TRougueTitle();
            title.maxRating = CXmlHelper.GetAttributeValue(qdict, "max").ToInt();
            title.minRating = CXmlHelper.GetAttributeValue(qdict, "min").ToInt();
            string titleRef = CXmlHelper.GetCharAttributeValue(qdict, "title");
            // ResString resolves the key, so m_titles stores display text rather than keys.
            title.str = ResString(titleRef);
            m_titles.AddElement(title);
        }
    }

    /// <summary>
    /// Ranges run from min inclusive to max exclusive, and the first match wins. A rating outside
    /// every range gets the fixed fallback.
    /// </summary>
    private XString GetTitleForRating(int rating)
    {
        // Entries are checked in file order. For example, with ranges 0 to 50 and 50 to 100, a
        // rating of 50 matches only the second.
        for (int i = 0; i < m_titles.Size(); ++i)
        {
            TRougueTitle title = m_titles.ElementAt(i);
            if (rating >= title.minRating && rating < title.maxRating)
            {
                return title.str;
            }
        }
        return (XString)"2";
    }

    /// <summary>
    /// Legal factions add their reputation and the others subtract it, so the result can be
    /// negative.
    /// </summary>
    private int CalculateOverallRating()
    {
        CVector<XString> out_typeIds = new CVector<XString>();
        // The faction list is filled through the ref parameter.
        App.FactionTypeManager().GetFactionTypeNames(ref out_typeIds);

        int rating = 0;
        for (int i = 0; i < out_typeIds.Size(); ++i)
        {
            XString typeId = out_typeIds.ElementAt(i);
            int reputation = DRADARIA_Player.GetInstance().GetReputation(typeId);
            // For example, a legal faction at 40 and a non-legal one at 25 give 40 - 25 = 15.
            if (App.FactionTypeManager().GetType(ref typeId).IsLegal())
            {
                rating += reputation;
            }
            else
            {
                rating -= reputation;
            }
        }
        return rating;
    }

    public CFactionsWindow()
        : base(false, false, true, false, true)
    {             
        // Must run before GetTitleForRating is called near the end of this constructor, or every
        // rating gets the fallback.
        LoadTitleStrings();

                    // Paint tiles this image over the whole window.
                    m_backgroundImage.Create(BACKGROUND_ID);
                    SetTitleText(ResString("IDS_TITLE_FACTIONS"));

        GetContentContainter().SetLayoutType(Window.ELayoutType.LT_ALIGN);

        CVector<XString> typeIds = new CVector<XString>();
        App.FactionTypeManager().GetFactionTypeNames(ref typeIds);

        Window container = new Window(false);
        container.SetPercentHeight(70);

        int columns = 2;
        // Rounded up, so with an odd faction count the last faction still gets a cell.
        int rows = (typeIds.Size() + columns - 1) / columns;

        // item types
        int i, j = 0;
        // The outer loop walks columns and the inner loop walks rows, but each faction index is
        // computed row by row.
        for (i = 0; i < columns; i++)
        {
            for (j = 0; j < rows; j++)
            {
                // Skips the empty cell of an odd count. With 5 factions, rows is 3 and column 1,
                // row 2 gives index 5, which is skipped.
                if (j * columns + i < typeIds.Size())
                {
                    Window windowToAdd = new Window(false);
                    windowToAdd.SetLayoutType(Window.ELayoutType.LT_CELL);
                    windowToAdd.SetPercentHeight(40);
                    // Items go row by row: index j*2+i puts column i, row j at position j*2+i.
                    XString typeId = typeIds.ElementAt(j*columns+i);
                    CFactionType type = App.FactionTypeManager().GetType(ref typeId);

                    com.zenmetor.shared.CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
                    TextWindow textWin = new TextWindow(typeId.Upper().ToChar(), font);
                    textWin.SetCellPos(0, 0, 1, 1);
                    textWin.SetPercentHeight(40);
                    windowToAdd.AddToFront(textWin);

                    const int BAR_MIDDLE_LENGTH = 3;
                    const int BAR_MIN_LENGTH = 2;

                    // Legal factions get a bar built with 3 and the others with 2. The second
                    // argument is half this screen's width.
                    int barLength = type.IsLegal() ? BAR_MIDDLE_LENGTH : BAR_MIN_LENGTH;
                    DRADARIA_ProgressBar bar = new DRADARIA_ProgressBar(barLength, Width()/2);

                    bar.SetDescImage(type.GetSmallIconResId());
                    bar.SetDisplayMode(DRADARIA_ProgressBar.DISPLAY_RANGE);
                    bar.SetPercentHeight(60);

                    int limit = DRADARIA_Player.GetInstance().GetReputationLimit();
                    // The bar runs from 0 to 2*limit, with the midpoint standing for zero
                    // reputation. For example, with limit 100 and reputation -30 the bar shows 70
                    // of 200.
                    bar.SetMaxValue(limit * 2);
                    bar.SetCurrValue(limit + DRADARIA_Player.GetInstance().GetReputation(typeId));
                    bar.SetCellPos(0, 1, 1, 1);
                    windowToAdd.AddToFront(bar);

                    windowToAdd.SetCellPos(i, j, 1, 1);

                    container.AddToFront(windowToAdd);
                }
            }
        }

        // suspense/unknowns
        rows = j + 2;

        // When the loops above end, j equals their row count, so this adds two full rows of
        // placeholders below the factions. With 5 factions they fill rows 3 and 4. With no
        // factions, j stays 0 and the placeholders fill rows 0 and 1.
        for (; j < rows; j++)
        {
            for (int i2 = 0; i2 < columns; i2++)
            {
                Window windowToAdd = new Window(false);
                windowToAdd.SetLayoutType(Window.ELayoutType.LT_CELL);
                windowToAdd.SetPercentHeight(40);

                com.zenmetor.shared.CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
                TextWindow textWin = new TextWindow("???", font);
                textWin.SetCellPos(0, 0, 1, 1);
                textWin.SetPercentHeight(40);
                windowToAdd.AddToFront(textWin);

                const int BAR_MAX_LENGTH = 6;

                DRADARIA_ProgressBar bar = new DRADARIA_ProgressBar(BAR_MAX_LENGTH, Width()/2);
                bar.SetDescImage("IDB_IMAGE_SUSPENSE_ICON");
                bar.SetDisplayMode(DRADARIA_ProgressBar.DISPLAY_RANGE);
                bar.SetPercentHeight(60);
                bar.SetCellPos(0, 1, 1, 1);
                windowToAdd.AddToFront(bar);

                windowToAdd.SetCellPos(i2, j, 1, 1);

                container.AddToFront(windowToAdd);
            }
        }
        // typeIds is local and only needed for layout, so it is emptied once every cell is built.
        typeIds.RemoveAllElements();

        WindowTransparent zwindow = new WindowTransparent();
        zwindow.SetPercentHeight(30);
        zwindow.SetPercentWidth(100);
        // j now points just past the placeholder rows, which is row 5 for 5 factions. The rating
        // bar spans both columns there.
        zwindow.SetCellPos(0,(j), 2, 1);

        CRatingBar rank = new CRatingBar();
        int reputationLimit = DRADARIA_Player.GetInstance().GetReputationLimit();
        // The range is symmetric around zero to match the signed sum from CalculateOverallRating.
        rank.SetLimitValues(-reputationLimit, reputationLimit);
        // The same rating feeds both the bar here and the title text below it.
        int rating = CalculateOverallRating();
        rank.SetValue(rating);

        rank.SetPercentWidth(70);
        rank.setDebugBorders(true);

        zwindow.AddToFront(rank);

        com.zenmetor.shared.CFont title = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_29_WHITE);
        TextWindow str = new TextWindow(GetTitleForRating(rating), title);
        // The pre-increment puts the title one row below the rating bar, at row 6 in the 5-faction
        // example.
        str.SetCellPos(0,++j, 2, 1);
        str.SetOutsetSpacing(0, 50, 0, 0);
        str.SetPercentHeight(40);
        container.AddToFront(str);

        container.SetAlign(Window.EAlign.BOTTOM);
        container.AddToFront(zwindow);

        // The grid container becomes the screen's content only after every cell has been added.
        GetContentContainter().AddToFront(container);
    }

    /// <summary>
    /// Frees the title entries before the base dispose.
    /// </summary>
    public override void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR<TRougueTitle>(ref m_titles);
        base.Dispose();
    }

    override public void OnClosed()
    {
        // Tells listeners up the window tree that this screen has closed.
        WindowApp.HandleTunnelCommand(Commands.FactionsClosed);
    }

    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
    {
        // Drawn before base.Paint so that the child windows appear on top of the background.
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, 0, Width(), Height());
        base.Paint(ref g);
    }

}
