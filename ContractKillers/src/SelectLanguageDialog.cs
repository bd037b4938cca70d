/*
 * Runs a language-picker dialog built on SimpleDialog. Construction writes the game-running file,
 * turns sound off and loads a white font for selected items and a yellow one for normal items.
 * ClickItem stores the picked key and starts closing. Shutdown then applies that key as the locale
 * and, if the parent is still open, adds a GameStartSoundDialog as a modal. Init calls Close right
 * after the base setup, so when no item has been clicked selectKey stays -1 and Shutdown leaves
 * the locale unchanged.
 */
using System;

using com.zenmetor.shared;

//--- SelectLanguageDialog

public class SelectLanguageDialog : SimpleDialog
{
	///*
	// * Constructor
	// *

    protected CFont m_selectedItem;
    protected CFont m_normalItem;
    protected int selectKey;

    public SelectLanguageDialog() : base(SimpleDialog.EDialogType.DT_COMPLEX)
    {
        App.CreateGameRunningFile();
        ICMediaPlayer.GetInstance().SetSoundEnabled(false);
        
        m_selectedItem = CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE);
        m_normalItem = CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW);
        selectKey = -1;
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * ItemFontsByIndex                                              *
    // *     SimpleDialog method override                              *
    // * i: Index of item.                                             *
    // *****************************************************************
    public override SimpleDialog.ItemFonts ItemFontsByIndex(float i)
    {
        // Every index gets the same font pair regardless of i.
        return new SimpleDialog.ItemFonts(m_selectedItem, m_normalItem);
    }

    public virtual void InitCenter()
    {
        // Centres on the parent: a parent of 800 by 480 gives a centre of (400, 240).
        SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * AdjustByDefRect                                               *
    // *     SimpleDialog method override                              *
    // *     Adjusts the modal dialog to fit screen.                   *
    // *****************************************************************
    public override void AdjustByDefRect()
    {
        int width, height;
        if (Parent() != null)
        {
            width = Parent().Width();
            height = Parent().Height();
        }
        else
        {
            width = WindowApp.Width();
            height = WindowApp.Height();
        }
        // The dialog is inset by twice m_sideSpace on the left and on the right: with a width of
        // 480 and m_sideSpace of 10, it starts at x 20 and is 440 wide.
        AdjustByRect(m_sideSpace * 2, 0, width - m_sideSpace * 4, height);
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Init                                                          *
    // *     SimpleDialog method override                              *
    // *****************************************************************
    public override void Init()
    {
        base.Init();
        
        CApp.GetResourceManager();
        Close();
    }

    public override void Shutdown()
    {
        if (selectKey >= 0) {
            App.Settings().SetLocale((CGameApp.localeType) selectKey);
        }
        if (!Parent().IsClosed())
        {
            Parent().AddModal(new GameStartSoundDialog());
        }
        base.Shutdown();
    }

    
    public override void OnStartupEasy()
    {
        EasyParams eParam = new EasyParams(this, EasyLib.EMethod.OUT_BOUNCE, EasyLib.EMethod.IN_BACK);
        eParam.SetFullTimes(1.05f, 0.7f);
        // The dialog starts at the parent's bottom edge and moves up to its current top while
        // fading from transparent to opaque.
        eParam.SetMoving(Left(), Parent().Height(), Left(), Top());
        eParam.SetOpacity(0.0f, 1.0f);
        this.StartEasy(ref eParam, FLAG_OPENING);
    }

    
    public override void ClickItem(int key, bool pointerPressed)
    {
        selectKey = key;

        this.StartClosing();
    }
};
