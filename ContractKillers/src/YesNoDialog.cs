/*
 * Confirmation dialogs built on SimpleDialog. YesNoDialog shows a message with Yes and No items
 * keyed by Result values, animates in centered on its parent and closes on any click.
 * GameStartSoundDialog uses it at start-up to switch sound and music on or off. It also overlays a
 * transparent window that records presses on the left and right thirds of the screen and enables
 * cheats when they match YesNoDialog.cheatTable. SimpleMessage replaces the two items with a
 * single OK item.
 */
using System.Linq;

using com.zenmetor.shared;

public class YesNoDialog : SimpleDialog
{
    /// <summary>
    /// Item keys are these values, so ClickItem can cast a key straight to Result; NOTHING is the
    /// state before any click.
    /// </summary>
    public enum Result : int
    {
        NOTHING = 0,
        YES,
        NO,
    };

    public YesNoDialog(XString p_message, uint p_yesCommand = 0, uint p_noCommand = 0, uint p_cancelCommand = 0, CFont font = null) : base(EDialogType.DT_COMPLEX)
    {
        // Falls back to the yellow game font when no font is passed.
        m_textArea.SetFont(font != null ? font : CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW));
        SetText(p_message);
                
        this.clickedKey = Result.NOTHING;
        this.yesCommand = p_yesCommand;
        this.noCommand = p_noCommand;
        this.cancelCommand = p_cancelCommand;
        this.isFired = false;

        XString yesText = ResString("IDS_YES");
        XString noText = ResString("IDS_NO");
        AddItem((int)Result.YES, yesText);
        AddItem((int)Result.NO, noText);
    }

    public override void Init()
    {
        base.Init();
        InitCenter();
        AdjustByDefRect();

        EasyParams easyparams = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
        easyparams.SetFullTime(0.7f);
        easyparams.SetDelayTimes(0.2f, 0.1f);
        easyparams.clearFlags[0] = 0x84000;
        easyparams.setFlags[1] = 0x84000;
        easyparams.opacity[0] = 0;
        // The opening animation runs under FLAG_OPENING, which OnLayout clears.
        StartEasy(ref easyparams, FLAG_OPENING);
    }

    public override void OnLayout()
    {
        ClearFlags(FLAG_OPENING);
        InitCenter();
        AdjustByDefRect();
        base.OnLayout();
    }

    public override void OnClosed()
    {
        FireCommand();
        base.OnClosed();
    }

    public override void OnLostFocus()
    {
        FireCommand();
        base.OnLostFocus();
    }

    protected void FireCommand()
    {
    }

    public virtual void InitCenter()
    {
        // Centers on the parent's midpoint: an 800 by 480 parent gives a center of 400, 240.
        SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
    }

    public override void ClickItem(int key, bool longClick = false)
    {
        // Any item closes the dialog; the clicked key is kept in clickedKey.
        clickedKey = (Result)key;
        StartClosing();
    }

    protected uint yesCommand;
    protected uint noCommand;
    protected uint cancelCommand;
    protected Result clickedKey;
    /// <summary>
    /// Press codes that the CheatsWindow history must match in full; cheatTableSize is their count
    /// and also caps how many presses the history keeps.
    /// </summary>
    public static int[] cheatTable ={ 1, 0, 1, 1, 0, 0, 1, 1, 1 };
    public static int cheatTableSize = cheatTable.Length;

    protected bool isFired;
};//YesNoDialog

public class GameStartSoundDialog : YesNoDialog
{
    protected class CheatsWindow : WindowTransparent
    {
        protected static string cheatTable;
        protected static int cheatTableSize;

        public CheatsWindow()
        {
            ClearFlags(FLAG_HANDLE_EVENTS_FOR_LOCAL_POINTER);

            SetOutsetSpacing(10);

            SetLayoutType(ELayoutType.LT_ALIGN);
            SetAlign(17);
            SetWidthByContent();
            SetHeightByContent();

            isProcessed = false;

            img[0].Create("SUR_ITEM_STATUS_LOCKED");
            img[1].Create("SUR_ITEM_STATUS_PURCHASED");
            img[2].Create("SUR_ITEM_STATUS_SEL_EQUIPED");
            ImageRes i = new ImageRes();
            imageWindow = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, i);
            imageWindow.SetCellPos(0, 0, 1, 1);
            AddToFront(imageWindow);
        }

        /// <summary>
        /// Until cheats are enabled, a press in the left third of the app width appends 1 and a
        /// press in the right third appends 0, while middle presses add nothing. The history is
        /// trimmed from the front to the table length and then checked.
        /// </summary>
        public override void OnPointerPressed(ref Event e)
        {
            base.OnPointerPressed(ref e);

            if (!isProcessed)
            {
                if (!e.IsClear())
                {
                    bool res = false;
                    int wid = WindowApp.Width() / 3;
                    int px = LocalToGlobalX(e.ParamsUint(0));
                    if (px < wid)
                    {
                        cheatPressed.AddElement(1);
                        res = true;
                    }
                    else if (px > WindowApp.Width() - wid)
                    {
                        cheatPressed.AddElement(0);
                        res = true;
                    }

                    while (cheatPressed.Size() > YesNoDialog.cheatTableSize)
                    {
                        cheatPressed.RemoveElementAt(0);
                        res = true;
                    }
                    if (res)
                    {
                        bool checked_ = CheckCheatTable(YesNoDialog.cheatTableSize);
                        if (checked_)
                        {
                            // A full match enables cheats, shows img[2] and stops all further
                            // press handling.
                            App.Settings().SetCheatsEnabled(true);
                            imageWindow.SetImage(img[2]);
                            isProcessed = true;
                        }
                        else
                        {
                            ImageRes imgr = new ImageRes();
                            imageWindow.SetImage(imgr);
                            // Without a full match, the feedback image comes from the longest
                            // leading part of the table that the latest presses end with. With 9
                            // entries, lengths 8 down to 4 are tried: 7 or 8 shows img[1], 4 to 6
                            // shows img[0], and anything shorter leaves the image empty.
                            for (int i = YesNoDialog.cheatTableSize - 1; i > YesNoDialog.cheatTableSize / 3; --i)
                            {
                                if (CheckCheatTable(i))
                                {
                                    if (i > (YesNoDialog.cheatTableSize * 2 / 3))
                                    {
                                        imageWindow.SetImage(img[1]);
                                    }
                                    else
                                    {
                                        imageWindow.SetImage(img[0]);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the last size presses with the first size table entries. With size 4 and 6
        /// recorded presses, presses 2 to 5 are checked against cheatTable entries 0 to 3. With
        /// fewer presses than size, it returns false.
        /// </summary>
        protected bool CheckCheatTable(int size)
        {
            int start = cheatPressed.Size() - size;
            if (start >= 0)
            {
                for (int i = 0; i < size; ++i)
                {
                    if (cheatPressed.ElementAt(start + i) != YesNoDialog.cheatTable[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        protected ImageRes[] img = new ImageRes[3];
        protected CVector<sbyte> cheatPressed = new CVector<sbyte>();

        protected ImageWindow imageWindow;

        protected bool isProcessed;
    };//CheatsWindow

    public GameStartSoundDialog()
        : base(ResString("IDS_ENABLE_SOUND_TEXT"))
    {
    }

    public override void Init()
    {
        base.Init();
        // Sound stays off while the question is shown; Shutdown reactivates the media player when
        // the dialog goes away.
        com.zenmetor.shared.ICMediaPlayer.GetInstance().SetSoundEnabled(false);
        AddToFront(new CheatsWindow());
    }

    public override void Shutdown()
    {
        App.Media().SetActivated(true);
        base.Shutdown();
    }

    public override void ClickItem(int key, bool longClick = false)
    {
        // Key 1 is Result.YES and enables both sound and music; any other key disables both.
        if( key == 1 )
        {
            App.Settings().SetSoundEnabled(true);
            App.Settings().SetMusicEnabled(true);
        }
        else
        {
            App.Settings().SetSoundEnabled(false);
            App.Settings().SetMusicEnabled(false);
        }
        StartClosing();
    }

    public override void CancelDialog()
    {
        // Cancelling this start-up dialog exits the application.
        ICCore.GetInstance().ExitApp();
    }
};//GameStartSoundDialog

public class SimpleMessage : YesNoDialog
{
    public SimpleMessage(ref XString text, uint commandOnClose = 0)
        : base(text, commandOnClose)
    {
        // Uses the white font in place of the yellow one, and swaps the base dialog's Yes and No
        // items for a single OK item keyed 1.
        m_textArea.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE));
        m_items.Close();
        m_items = null;
        XString okText = ResString("IDS_SK_OK");
        AddItem(1, okText);

    }
};//SimpleMessage
