/*
 * A menu dialog built from parallel lists of item labels, icon names and integer ids, each id
 * derived from its label by CStringToKey. Callers fill the lists with setMenuItems, and
 * PopulateContent then adds one resource item per label. A click is mapped back to the item's
 * index, which getSelection reports after the dialog is accepted. The back softkey or a CMD_BACK
 * command cancels the dialog instead.
 */
using System;
using System.Collections.Generic;

using com.zenmetor.shared;
public class CDH_MenuScreen : MenuWindow.MenuDialog
{
    public CDH_MenuScreen()
        : base(null)
    {
        m_selectedItemNumber = -1;
        m_bBackBtn = true;
        SetFlags(FLAG_SCROLLABLE);
    }

    /// <summary>
    /// A call with no arguments resolves to the parameterless constructor above, so this one runs
    /// only when a style is passed, and it is the constructor that calls setStyle.
    /// </summary>
    public CDH_MenuScreen(SimpleDialog.EDialogStyle style = EDialogStyle.DS_RETRO)
        : base(null)
    {
        m_selectedItemNumber = -1;
        m_bBackBtn = true;
        setStyle((int)style);
        SetFlags(FLAG_SCROLLABLE);
    }

    public int getSelection() { return m_selectedItemNumber; }
    public void setBackButton(bool bBackBtn = true) { m_bBackBtn = bBackBtn; }

    public override SoftkeysContainer PopulateSofkeys()
    {
        SoftkeysContainer softkeys = new SoftkeysContainer(this);

        // Both constructors enable this button; setBackButton(false) removes it if called before
        // the softkeys are populated.
        if (m_bBackBtn)
        {
            ButtonWindow btn = App.NewSoftkeyButton(ResString("IDS_SK_BACK"), Commands.CMD_BACK, App.SoftkeyMenuBackAlign());
            softkeys.AddToFront(btn);
        }

        return softkeys;
    }

    /// <summary>
    /// Appends rather than replaces, so repeated calls add more items; itemsCount must not exceed
    /// the array length. Every item gets the same default icon.
    /// </summary>
    public void setMenuItems(ref string[] items, int itemsCount)
    {
        for (int i = 0; i < itemsCount; i++)
        {
            m_menuItems.Add(items[i]);
            m_menuItemIds.Add((int)(new CStringToKey(items[i])).m_key);
        }

        for (int i = 0; i < itemsCount; i++)
        {
            m_menuItemIcons.Add("SUR_MI_MINIGAMES");
        }

    }

    public void setMenuItems(ref string[] items, string[] icons, int itemsCount)
    {
        for (int i = 0; i < itemsCount; i++)
        {
            m_menuItems.Add(items[i]);
            m_menuItemIds.Add((int)(new CStringToKey(items[i])).m_key);
        }

        for (int i = 0; i < itemsCount; i++)
        {
            m_menuItemIcons.Add(icons[i]);
        }
    }

    public void setTitleDelayed(string titleResID)
    {
        m_title = ResString(titleResID);
    }

    public void setTitleDelayed(XString title)
    {
        m_title = title;
    }

    public override void InitCenter()
    {
        if (getStyle() == (int)EDialogStyle.DS_RETRO)
        {
            SetCorner(0, 0);
        }
        else
        {
            // Centres on the parent, raised 30 px: a 480x320 parent gives a centre of (240, 130).
            SetCenter(Parent().Width() / 2, (Parent().Height() / 2) - 30);
        }
    }

    public override void PopulateContent()
    {
        for (int i = 0; i < m_menuItems.Count; i++)
        {
            ImageRes iconRes = new ImageRes();
            iconRes.Create(m_menuItemIcons[i]);

            // The same icon resource is passed for both image arguments.
            AddResourceItem(m_menuItems[i], ref iconRes, ref iconRes, m_menuItemIds[i], 0);
        }
        App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
    }

    public override void ClickItem(int key, bool isPointerClick)
    {
        if (m_menuItems.Count > 0)
        {
            m_selectedItemNumber = 0;
            // Linear search for the clicked id: with duplicate ids the first wins, and if none
            // matches the index ends equal to the item count. With no items, the raw key is stored
            // as the selection instead.
            while (m_selectedItemNumber < m_menuItems.Count)
            {
                if (m_menuItemIds[m_selectedItemNumber] == key)
                {
                    break;
                }
                m_selectedItemNumber++;
            }
        }
        else
        {
            m_selectedItemNumber = key;
        }

        App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
        SetInterrupt(IResult.ACCEPTED);
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case Commands.CMD_BACK:

                SetInterrupt(IResult.CANCELED);
                e.Clear(); // prevent duplicated commands from being propagated through the windows
                break;
        }
    }

    public override void OnGetFocus()
    {
        // Sets flag value 1 while focused; OnLostFocus clears it.
        SetFlags(1);
    }

    public override void OnLostFocus()
    {
        ClearFlags(1);
    }

    private int m_selectedItemNumber;
    private List<string> m_menuItems = new List<string>();
    private List<string> m_menuItemIcons = new List<string>();
    private List<int> m_menuItemIds = new List<int>();
    private bool m_bBackBtn;
}
