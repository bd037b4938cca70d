/*
 * Builds the player statistics screen from the player singleton's current data. It shows the
 * avatar, name and level, friend-bounty count, the top sorted trophy, and bars for experience,
 * energy, money and credits, with trophy and career buttons along the bottom. The constructor
 * places three panels in a two-column grid below the title bar and adds the button row aligned to
 * the bottom. Button commands open the trophies, career or avatar-change window as a modal, and
 * the avatar-changed command rebuilds the avatar button inside the container kept for it. Values
 * are read once at construction, Paint tiles backgrounds behind the children, and closing sends
 * the shop command.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using com.zenmetor.shared;
using System.Xml.Serialization;
using System.IO;


public class CStatWindow : CBaseScreen
{
    /// <summary>
    /// Screen-adapting sizes: the content height as a percent, plus the pixel heights of the
    /// content background and of the bottom button strip that Paint draws.
    /// </summary>
    public static SScreenAdaptingConstant CONTENT_HEIGHT_PERCENT = new SScreenAdaptingConstant(60, 60, 50);
    public static SScreenAdaptingConstant CONTENT_BG_HEIGHT = new SScreenAdaptingConstant(170, 350, 350);
    public static SScreenAdaptingConstant BUTTON_BG_HEIGHT = new SScreenAdaptingConstant(65, 130, -1);
    /// <summary>
    /// Bar width before scaling; CreateBarsWin multiplies it by App.Scale().
    /// </summary>
    public const int PROGRESS_BAR_WIDTH = 120;

    /// <summary>
    /// Commands matched in OnCommand; OPEN_SHOP is not matched there and is only sent, from
    /// OnClosed.
    /// </summary>
    private const uint OPEN_TROPHIES_COMMAND = 744928369u;
    private const uint OPEN_CAREER_COMMAND = 643458269u;
    private const uint OPEN_AVATAR_WIN = 507724962u;
    private const uint ON_AVATAR_CHANGED = 19091182u;
    private const uint OPEN_SHOP = 1882956918u;

    private DRADARIA_ProgressBar m_pXPBar = null;
    private DRADARIA_ProgressBar m_pEnergyBar = null;
    /// <summary>
    /// Kept so that ON_AVATAR_CHANGED can remove the old avatar button and insert a rebuilt one in
    /// the same container.
    /// </summary>
    private Window m_avatarButtonContainer = null;
    private CImageButton m_avatarButton = null;


    private ImageRes m_backgroundImage = new ImageRes();
    private ImageRes m_backgroundImageLine = new ImageRes();


    public CStatWindow()
        : base(false, false, true, false, true)
    {
        SetTitleText(ResString("IDS_TITLE_INFO"));
        m_backgroundImage.Create(BACKGROUND_ID);
        m_backgroundImageLine.Create("SUR_BG_BORDER");


        Window w1 = CreatePlayerInfoWin(); //Name Level
        Window w2 = CreateBestBountyWin();
        w2.SetOutsetSpacing(0, 10 * App.Scale());
        Window w3 = CreateBarsWin(); //xp,money, energy and credis

        // Cell positions are column, row: player info at the top left, bars below it, and the
        // best-bounty panel in column 1 spanning both rows.
        w1.SetCellPos(0, 0, 1, 1);
        w3.SetCellPos(0, 1, 1, 1);

        w2.SetCellPos(1, 0, 1, 2);

        w2.SetHeightByContent();
        w2.SetPercentWidth(42);
        w3.SetHeightByContent();
        w3.SetPercentHeight(35);

        w1.SetHeightByContent();
        w1.SetWidthByContent();

        Window contW = new Window(false);
        contW.AddToFront(w1);
        contW.AddToFront(w3);
        contW.AddToFront(w2);
        // A top outset of the title bar height plus 5 keeps the content clear of the title bar,
        // which Paint's content background also starts below.
        contW.SetOutsetSpacing((int)(m_titleBarHeight + 5), 0, 0, 20);
        contW.SetPercentHeight((int)CONTENT_HEIGHT_PERCENT);

        AddToFront(contW);

        // The button row is added after the content and aligned to the bottom centre.
        Window w5 = CreateButtonsWin();
        w5.SetLayoutType(ELayoutType.LT_ALIGN);
        w5.SetHeightByContent();
        w5.SetAlign(Window.CENTER | Window.BOTTOM);
        AddToFront(w5);
    }

    /// <summary>
    /// Two-column grid. Column 0 holds the avatar container spanning six rows. Column 1 stacks an
    /// empty spacer (row 0), name and level (1), a separator (2), the friend-bounty row (3), a
    /// separator (4) and an empty spacer (5).
    /// </summary>
    private Window CreatePlayerInfoWin()
    {
        CFont ft_txt = CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT);
        CFont ft_wht = CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE);
        CFont ft_st = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
        CFont ft_st_r = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED);

        Window w = new Window();
        Window wr1 = new Window();
        wr1.SetAlign(Window.CENTER | Window.TOP);

        wr1.SetCellPos(0, 0, 1, 6);
        wr1.SetWidthByContent();
        wr1.SetHeightByContent();


        m_avatarButton = CreateAvatarButton();
        wr1.AddToFront(m_avatarButton);
        // Remember the container so OnCommand can swap the button inside it later.
        m_avatarButtonContainer = wr1;

        // Caption fixed in code, placed in the container's row 1 under the button.
        TextWindow ww = new TextWindow(new XString("Change avatar"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
        ww.SetLayoutType(ELayoutType.LT_CELL);
        ww.SetCellPos(0, 1, 1, 1);
        ww.SetAlign(CENTER);
        wr1.AddToFront(ww);
        w.AddToFront(wr1);
        wr1 = new Window();
        wr1.SetCellPos(1, 0, 1, 1);

        w.AddToFront(wr1);

        //name LVL
        XString txt = DRADARIA_Player.GetInstance().GetName() + " " + ResString("IDS_MENU_LVL") + " ";
        // The level is appended after the localized level label; for level 7 the text ends with
        // the label, a space and 7.
        txt += new XString(DRADARIA_Player.GetInstance().GetLvl());

        wr1 = new TextWindow(txt, ft_st);
        wr1.SetAlign(Window.CENTER | Window.TOP);
        wr1.SetCellPos(1, 1, 1, 1);
        wr1.SetPercentHeight(30);
        w.AddToFront(wr1);

        //separator
        wr1 = new SeparateLineRed();
        wr1.SetAlign(Window.CENTER | Window.TOP);
        wr1.SetPercentWidth(80);
        wr1.SetPercentHeight(2);
        wr1.SetCellPos(1, 2, 1, 1);
        w.AddToFront(wr1);


        // Three cells: an empty cell, the localized label, and the success-bounty count turned
        // into text.
        wr1 = new WindowTransparent();
        wr1.SetAlign(Window.CENTER | Window.TOP);
        wr1.SetPercentWidth(80);
        wr1.SetHeightByContent();
        wr1.SetCellPos(1, 3, 1, 1);

        Window wt = new Window();
        wt.SetCellPos(0, 0, 1, 1);
        wr1.AddToFront(wt);

        wt = new TextWindow(ResString("IDS_MENU_FRIEND_BOUNTIES"), ft_st_r);
        wt.SetAlign(Window.CENTER | Window.VCENTER);
        wt.SetCellPos(1, 0, 1, 1);
        wr1.AddToFront(wt);
        txt = new XString(DRADARIA_Player.GetInstance().GetGameStats().GetSuccessBounties() + "");
        wt = new TextWindow(txt, ft_st_r);
        wt.SetAlign(Window.CENTER | Window.VCENTER);
        wt.SetCellPos(2, 0, 1, 1);
        wr1.AddToFront(wt);

        w.AddToFront(wr1);

        wr1 = new SeparateLineRed();
        wr1.SetAlign(Window.CENTER | Window.TOP);
        wr1.SetPercentWidth(80);
        wr1.SetPercentHeight(2);
        wr1.SetCellPos(1, 4, 1, 1);
        w.AddToFront(wr1);

        wr1 = new Window();
        wr1.SetCellPos(1, 5, 1, 1);
        w.AddToFront(wr1);

        return w;
    }

    /// <summary>
    /// One-column stack built with a running row counter, so the rows shift by one when there is no
    /// trophy. With a trophy the rows are icon 0, name and level 1, separator 2, status 3,
    /// separator 4, cause 5. Without one, the name starts at row 0 and the cause lands on row 4.
    /// </summary>
    private Window CreateBestBountyWin()
    {
        Window w = new Window();
        CFont ft_title = CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT);
        CFont ft_name = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
        CFont ft_txt_grey = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
        CFont ft_r = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED);

        int row = 0;

        CPlayerGameStats.STrophy trophy = null;

        // Only the first entry of the sorted trophy list is shown; an empty list leaves trophy
        // null.
        if (DRADARIA_Player.GetInstance().GetGameStats().GetSortedTrophies().Count > 0)
            trophy = DRADARIA_Player.GetInstance().GetGameStats().GetSortedTrophies()[0];

        if (trophy != null)
        {
            // The icon comes from the faction type looked up by the trophy's faction name, which
            // is passed by reference.
            string img = App.FactionTypeManager().GetType( ref trophy.factionName ).GetSmallIconResId();            
            Window wr1 = new ImageWindowWithIcon("IDB_BOUNTY_MENU_FRIEND_USER_PIC", img);            
			wr1.SetAlign(Window.CENTER | Window.TOP);
            w.AddToFront(ServiceWindows.createTD(wr1, 0, row++, ServiceWindows.CONTENT_BY_BOTH));
        }
        Window b_w = new WindowTransparent();
        b_w.SetAlign(Window.CENTER | Window.TOP);
        b_w.SetCellPos(0, row++, 1, 1);
        b_w.SetPercentHeight(40);

        // With no trophy this shows placeholder dashes, centred. Otherwise it shows the
        // upper-cased target name, left-aligned, with the level right-aligned in the same row.
        XString name = new XString("---------");
        if (trophy != null)
            name = trophy.targetName.Upper();
        Window wr2 = new TextWindow(name, ft_txt_grey);
        wr2.SetLayoutType(ELayoutType.LT_ALIGN);
        wr2.SetAlign(Window.LEFT | Window.TOP);
        if (trophy == null)
            wr2.SetAlign(Window.CENTER | Window.TOP);
        wr2.SetHeightByContent();

        b_w.AddToFront(wr2);
        name = new XString("");
        if (trophy != null)
            name = "LVL " + new XString(trophy.lvl);
        Window wr3 = new TextWindow(name, ft_txt_grey);
        wr3.SetHeightByContent();
        wr3.SetLayoutType(ELayoutType.LT_ALIGN);
        wr3.SetAlign(Window.RIGHT | Window.TOP);
        b_w.AddToFront(wr3);

        w.AddToFront(b_w);


        b_w = new SeparateLineRed();
        b_w.SetAlign(Window.CENTER | Window.TOP);
        b_w.SetPercentWidth(80);
        b_w.SetPercentHeight(2);
        b_w.SetCellPos(0, row++, 1, 1);
        w.AddToFront(b_w);


        b_w = new WindowTransparent();
        b_w.SetAlign(Window.CENTER | Window.TOP);
        b_w.SetCellPos(0, row++, 1, 1);
        b_w.SetPercentHeight(26);

        XString txt = new XString("");
        if (trophy != null)
            txt = new XString(trophy.isCaptured ? "STATUS:CAPTURED" : "STATUS:KILLED");
        Window wr4 = new TextWindow(txt, ft_r);
        
        wr4.SetLayoutType(ELayoutType.LT_ALIGN);
        wr4.SetAlign(Window.CENTER | Window.TOP);
        b_w.AddToFront(wr4);
        w.AddToFront(b_w);

        b_w = new SeparateLineRed();
        b_w.SetAlign(Window.CENTER | Window.TOP);
        b_w.SetPercentWidth(80);
        b_w.SetPercentHeight(2);
        b_w.SetCellPos(0, row++, 1, 1);
        w.AddToFront(b_w);


        b_w = new WindowTransparent();
        b_w.SetAlign(Window.CENTER | Window.TOP);
        b_w.SetCellPos(0, row++, 1, 1);
        b_w.SetPercentHeight(26);

        string cause = "";
        // The player label when the trophy's isPlayer flag is set, otherwise the upper-cased
        // faction name followed by the boss label.
        if (trophy != null)
            cause = trophy.isPlayer ? ResString("IDS_MENU_PLAYER") : trophy.factionName.Upper().ToString() + " " + ResString("IDS_MENU_BOSS");
        Window wr5 = new TextWindow(new XString(cause), ft_r);
        wr5.SetLayoutType(ELayoutType.LT_ALIGN);
        wr5.SetAlign(Window.CENTER | Window.TOP);
        b_w.AddToFront(wr5);
        w.AddToFront(b_w);


        return w;
    }

    /// <summary>
    /// A 2x2 grid of bars, by column then row: experience (0,0), energy (1,0), money (0,1), credits
    /// (1,1), each PROGRESS_BAR_WIDTH times App.Scale() wide.
    /// </summary>
    private Window CreateBarsWin()
    {
        Window w = new Window();

        m_pXPBar = new DRADARIA_ProgressBar(BaseProgressBar.DisplayModeFlags.DISPLAY_CURR_VALUE_AND_DESC, PROGRESS_BAR_WIDTH * App.Scale(), -1);
        // The experience bar fills against the amount needed for the next level and shows its
        // current value with a description.
        m_pXPBar.SetMaxValue(DRADARIA_Player.GetInstance().GetXpForNextLvl());
        m_pXPBar.SetCurrValue(DRADARIA_Player.GetInstance().GetXp());
        m_pXPBar.SetDescImage("IDB_HUD_ICON_EXP");
        w.AddToFront(m_pXPBar, 0, 0);

        // The energy bar shows no text, only its fill from current against maximum energy.
        m_pEnergyBar = new DRADARIA_ProgressBar(BaseProgressBar.DisplayModeFlags.DISPLAY_NONE, PROGRESS_BAR_WIDTH * App.Scale(), -1);
        m_pEnergyBar.SetMaxValue(DRADARIA_Player.GetInstance().GetMaxEnergy());
        m_pEnergyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetEnergy());
        m_pEnergyBar.SetDescImage("IDB_HUD_ICON_ENERGY");
        w.AddToFront(m_pEnergyBar, 1, 0);

        // The money and credits bars switch to showing the current value, right-aligned; no
        // maximum is set on them here.
        m_pMoneyBar = new DRADARIA_ProgressBar(BaseProgressBar.DisplayModeFlags.DISPLAY_NONE, PROGRESS_BAR_WIDTH * App.Scale(), -1);
        m_pMoneyBar.SetDisplayMode(BaseProgressBar.DisplayModeFlags.DISPLAY_CURR_VALUE);
        m_pMoneyBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
        m_pMoneyBar.SetDescImage("IDB_HUD_ICON_MONEY");
        w.AddToFront(m_pMoneyBar, 0, 1);


        m_pCreditsBar = new DRADARIA_ProgressBar(BaseProgressBar.DisplayModeFlags.DISPLAY_NONE, PROGRESS_BAR_WIDTH * App.Scale(), -1);
        m_pCreditsBar.SetDisplayMode(BaseProgressBar.DisplayModeFlags.DISPLAY_CURR_VALUE);
        m_pCreditsBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
        m_pCreditsBar.SetDescImage("IDB_HUD_ICON_CREDITS");
        w.AddToFront(m_pCreditsBar, 1, 1);


        return w;
    }

    /// <summary>
    /// A single row of four cells: empty, trophies button, career button, empty; the empty windows
    /// flank the two buttons.
    /// </summary>
    private Window CreateButtonsWin()
    {
        Window w = new Window();

        Window w2 = new Window();

        w.AddToFront(w2, 0, 0);

        DRADARIA_MenuButton wr = new DRADARIA_MenuButton();
        wr.SetLayoutType(ELayoutType.LT_CELL);
        wr.setImage("IDB_BUTTON_TROPHIES");
        wr.SetCaption("IDS_BUTTON_TROPHIES");
        wr.setCommand(OPEN_TROPHIES_COMMAND, null, null, null);
        wr.SetDesiredSizes();

        w.AddToFront(wr, 1, 0);

        wr = new DRADARIA_MenuButton();
        wr.SetLayoutType(ELayoutType.LT_CELL);
        wr.setImage("IDB_BUTTON_CAREER");
        wr.SetCaption("IDS_BUTTON_CAREER");
        wr.setCommand(OPEN_CAREER_COMMAND, null, null, null);
        wr.SetDesiredSizes();
        w.AddToFront(wr, 2, 0);

        Window wr3 = new Window();
        w.AddToFront(wr3, 3, 0);


        return w;
    }

    private CImageButton CreateAvatarButton()
    {
        CImageButton btn = new CImageButton();
        CAvatar avatar = DRADARIA_Player.GetInstance().GetAvatar();

        // The image is the avatar's image id mapped through the resource manager, so a rebuilt
        // button shows whichever avatar the player has at that moment.
        btn.AddImage(App.RM().getResourceID(avatar.GetImageId()), 0, 0);
        btn.SetLayoutType(ELayoutType.LT_CELL);
        btn.setCommand(OPEN_AVATAR_WIN, null, null, null);
        btn.SetCellPos(0, 0, 1, 1);

        return btn;
    }

    /// <summary>
    /// Each handled case breaks out of the switch, and every command, handled or not, is then
    /// passed to the base class.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case OPEN_TROPHIES_COMMAND:
                {
                    CTrophiesWindow won = new CTrophiesWindow();
                    AddModal(won);
                    break;
                }

            case OPEN_CAREER_COMMAND:
                {
                    CCareerWindow won = new CCareerWindow();
                    AddModal(won);
                    break;
                }
            case OPEN_AVATAR_WIN:
                {
                    CChangeAvatarWindow won = new CChangeAvatarWindow();                    
                    AddModal(won);
                    break;
                }


            case ON_AVATAR_CHANGED:
                {
                    // Remove the old button from its container, build a new one from the current
                    // avatar, and add it back to the same container.
                    m_avatarButtonContainer.Remove(m_avatarButton);                    
                    m_avatarButton = CreateAvatarButton();
                    m_avatarButtonContainer.AddToFront(m_avatarButton);

                    break;
                }


        }
        base.OnCommand(ref e);

    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnClosed()
    {
        // Sends the shop command through the tunnel once this screen has closed.
        WindowApp.HandleTunnelCommand(OPEN_SHOP, null, null, null);
    }



    /// <summary>
    /// Backgrounds are drawn first so that base.Paint draws the children on top. These are a tiled
    /// content background running CONTENT_BG_HEIGHT pixels down from the title bar, a border line
    /// right above the bottom strip, and the bottom strip itself, BUTTON_BG_HEIGHT high.
    /// </summary>
    public override void Paint(ref ICGraphics2d g)
    {
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, m_titleBarHeight, Width(), (int)CONTENT_BG_HEIGHT);
        // The line's y is the window height minus the strip height minus the line image height;
        // with a 480 window, a 65 strip and a 4-pixel line, it starts at 411.
        DrawTileImageHoriz(ref g, m_backgroundImageLine, 0, Height() - (int)BUTTON_BG_HEIGHT - ImageHeight(m_backgroundImageLine), Width());
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, Height() - (int)BUTTON_BG_HEIGHT, Width(), (int)BUTTON_BG_HEIGHT);

        base.Paint(ref g);
    }


    public override void Dispose()
    {
        CAvatar avatar = DRADARIA_Player.GetInstance().GetAvatar();

        base.Dispose();
    }

}
