/*
 * Lists the player's sorted trophies as trophy buttons split across pages, which are stacked in a
 * scroll window under the title bar. FillTrophies fills a page until its auto-arranged window
 * refuses a button. It then opens a new page and puts the refused button there first. Closing the
 * window sends the command that reopens the menu window.
 */
using System.Collections.Generic;

public class CTrophiesWindow : CBaseScreen
{
    public static SScreenAdaptingConstant ITEMS_COUNT_VERT = new SScreenAdaptingConstant(3, -1, -1);
    public static SScreenAdaptingConstant ITEMS_COUNT_HORIZ = new SScreenAdaptingConstant(2, -1, -1);

    private void FillTrophies(CScrollWindow container)
    {        
        CTrophyItemButton trophy = null;
        CAutoArrangedWindow aaw = null;

        bool newPageNeeded = true;
        // An empty list creates no pages at all.
        List<CPlayerGameStats.STrophy> trophyList = DRADARIA_Player.GetInstance().GetGameStats().GetSortedTrophies();
        
        for(int i = 0; i < trophyList.Count; ++i)
        {
            if(newPageNeeded)
            {
                // Each page is as wide as the container and as tall as the screen minus the title
                // bar and a scaled 10-unit margin.
                aaw = new CAutoArrangedWindow(container.Width(), WindowApp.Height() - m_titleBarHeight - 10*App.Scale());
                container.Add(aaw);
                if(trophy != null)
                {
                    // A button carried over from a full page must fit on an empty one, which the
                    // assert checks.
                    bool successfulInsert = aaw.Add(trophy);

                    GlobalFunctions.ASSERT(successfulInsert, "To large window?");

                    trophy = null;
                }
                newPageNeeded = false;
            }

            if(trophy == null)
            {
                trophy = new CTrophyItemButton(trophyList[i]);
            }
            
            //////////////////////////////////
            //  Handle page splitting
            //////////////////////////////////
            if(aaw != null)
            {
                // A refused button stays in trophy, so the next pass adds it to the new page
                // before creating the button for that pass's trophy. For example, with three
                // trophies per page, the fourth is refused on page one, then placed first on page
                // two while the fifth is built.
                if(!aaw.Add(trophy))
                {
                    newPageNeeded = true;
                }
                else
                {
                    trophy = null;
                }
            }
        }

        // A last trophy that did not fit on the final page gets a page of its own.
        if(trophy != null)
        {
            aaw = new CAutoArrangedWindow(container.Width(), WindowApp.Height() - m_titleBarHeight - 10*App.Scale());
            container.Add(aaw);
            bool successfulInsert = aaw.Add(trophy);

            GlobalFunctions.ASSERT(successfulInsert, "To large window?");
        }
    }

    /******************************************************************************/
    /*   Overrides                                                                */
    /******************************************************************************/
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
    }

    public override void Update()
    {
        base.Update();
    }

    override public void OnClosed()
    {
        WindowApp.HandleTunnelCommand(eCKCommands.CK_CMD_OPEN_WINDOW_MENU, null, null, null);
    }
    
    /******************************************************************************/
    /*   Public                                                                   */
    /******************************************************************************/

    public CTrophiesWindow() :
        base(false, true, true, false, true)
    {
        SetTitleText(Window.ResString("IDS_TITLE_TROPHIES"));
        
        var container = new CScrollWindow(false);
        container.SetCorner(0, m_titleBarHeight);        
        container.SetLayoutType(Window.ELayoutType.LT_SIMPLE);

        FillTrophies(container);

        AddToFront(container);
    }
}
