/*
 * Builds a dialog window whose size comes from its background image and which is centered on the
 * app window. It holds a title, a message with an optional row of labels beneath it, an optional
 * side image and up to three buttons. After construction, callers set it up with SetTitleText,
 * SetMessageText, SetButtons and, if needed, SetButtonsCommands and SetButtonsCommandFirstParam.
 * The buttons stay hidden until SetButtons shows them. A button press reaches OnCommand as accept,
 * reject or extra, which fires the tunnel command stored for that button and then starts
 * EasyClose. Opening and closing slide and fade through easing, and OnEasyFinished closes the
 * window only once a closing animation has been started.
 */
using System;
using System.Text;

using com.zenmetor.shared;


// Базовый класс для всех диалогов
public class CDialogWindow : Window
{
    /// <summary>
    /// Button kinds that CreateButton turns into an image and caption. BUTTON_NONE is zero and
    /// tells SetButtons to leave that slot hidden, and every other value has its own case in
    /// CreateButton.
    /// </summary>
    public enum EDialogButton
    {
        BUTTON_NONE = 0,

        BUTTON_OK,
        CANCEL,

        BUY,
        ACCEPT,
        GET,
        LOCAL,
        SERVER,
        RECONNECT,
        PLAY_OFFLINE,
        HIRE,

        LATER,
        AMMO,
        WEAPON,
        HELP,

        EQUIP,
        FB_SHARE,

        LOGOUT_GC,
        LOGOUT_FB
    };
    
    public const int DIALOG_RESULT_CANCEL = 0;
    public const int DIALOG_RESULT_OK = 1;
    public const int DIALOG_RESULT_EXTRA = 2;

    /// <summary>
    /// Acquired from the surface manager in the constructor and released in Dispose; its pixel size
    /// fixes the dialog's size.
    /// </summary>
    protected ICRenderSurface m_imgBackground;
    protected ImageWindow m_extraImageWindow;
    protected ImageWindow m_backgroundImageWindow;
    /// <summary>
    /// Used only by the SetExtraImage(string) overload, which releases and recreates it on each
    /// call.
    /// </summary>
    protected ImageRes m_imgExtra = new ImageRes();

    /// <summary>
    /// Id of the surface acquired by SetExtraImageFromImageID; while it is non-null that surface is
    /// released before a replacement and again in Dispose.
    /// </summary>
    protected string m_imgExtraId;


    /// <summary>
    /// Screen-adapting offsets that place the side image, title, message area and button row;
    /// subclasses reuse them for their own layout.
    /// </summary>
    public static SScreenAdaptingConstant EXTRA_IMAGE_X = new SScreenAdaptingConstant(40, 60, -1);
    public static SScreenAdaptingConstant EXTRA_IMAGE_Y = new SScreenAdaptingConstant(30, 60, -1);
    public static SScreenAdaptingConstant TITLE_TEXT_X = new SScreenAdaptingConstant(75, 140, -1);
    public static SScreenAdaptingConstant TITLE_TEXT_Y = new SScreenAdaptingConstant(30, 40, -1);
    public static SScreenAdaptingConstant TEXT_X = new SScreenAdaptingConstant(150, 225, -1);
    public static SScreenAdaptingConstant TEXT_Y = new SScreenAdaptingConstant(60, 100, -1);
    public static SScreenAdaptingConstant BUTTON_OFFSET_DOWN = new SScreenAdaptingConstant(60, 55, -1);

    /// <summary>
    /// Zero offsets that dialogs without a side image, such as CTextDialog, use in place of
    /// TITLE_TEXT_X and TEXT_X.
    /// </summary>
    public static SScreenAdaptingConstant NO_IMAGE_TITLE_TEXT_X = new SScreenAdaptingConstant(  0,   0, -1);
    public static SScreenAdaptingConstant NO_IMAGE_TEXT_X =       new SScreenAdaptingConstant(  0,   0, -1);

    public static SScreenAdaptingConstant LABELS_CONTAINER_OUTSET_TOP = new SScreenAdaptingConstant(7, 30, -1);
    public static SScreenAdaptingConstant GSERVE_SELECT_TEXT_Y = new SScreenAdaptingConstant(40, 80, -1);

    public static SScreenAdaptingConstant BEFORE_HUNT_DIALOG_TEXT_SHIFT_X = new SScreenAdaptingConstant(30, 60, -1);

    public static SScreenAdaptingConstant ENERGY_LABEL_X = new SScreenAdaptingConstant(360, 720, -1);
    public static SScreenAdaptingConstant ENERGY_LABEL_Y = new SScreenAdaptingConstant(190, 380, -1);

    protected TextWindow m_titleTextWindow;
    protected Window m_messageContainerWindow;
    protected Window m_downMessageContainerWindow;
    /// <summary>
    /// Next free column in the label row; AddDownTextWithIcon places each label at this column and
    /// then increments it.
    /// </summary>
    protected int m_downMessageContainerWindowCol = 0;
    protected TextWindow m_messageTextWindow;
    protected TextWindow m_messageLeftTextWindow;
    protected TextWindow m_messageRightTextWindow;
    protected WindowTransparent m_pButtonsContainer;
    protected DRADARIA_MenuButton m_positiveButton;
    protected DRADARIA_MenuButton m_negativeButton;
    protected DRADARIA_MenuButton m_extraButton;
    /// <summary>
    /// Tunnel commands that OnCommand fires for accept, reject and extra; uint.MaxValue means no
    /// command is fired and the dialog just closes.
    /// </summary>
    protected uint m_yesButtonCommand;
    protected uint m_noButtonCommand;
    protected uint m_extraButtonCommand;
    protected uint m_yesButtonParam;
    protected uint m_noButtonParam;
    protected uint m_extraButtonParam;

    /// <summary>
    /// When true, the base SetButtons places the buttons at fixed offsets; CTextDialog clears it
    /// and positions them itself.
    /// </summary>
    protected bool m_isFixedButtonPositions;
    protected bool m_withExtraImage;
    /// <summary>
    /// Set by EasyClose so that OnEasyFinished can tell the closing animation from the opening one.
    /// </summary>
    protected bool m_isClosing;
    protected bool m_easyOnStart;
    protected bool m_easyOnClose;

    /// <summary>
    /// withExtraImage decides whether the default side image is loaded, and when it is false
    /// SetButtons starts the fixed button row 60 units further left.
    /// </summary>
    public CDialogWindow(bool withExtraImage = true) : base(false)
    {
        m_positiveButton = null;
        m_negativeButton = null;
        // uint.MaxValue is the "no tunnel command" value that OnCommand checks before calling
        // HandleTunnelCommand.
        m_yesButtonCommand = uint.MaxValue;
        m_noButtonCommand = uint.MaxValue;
        m_imgExtraId = null;

        m_yesButtonParam = 0;
        m_noButtonParam = 0;
        m_extraButtonParam = 0;
        m_withExtraImage = withExtraImage;
        
        m_downMessageContainerWindowCol = 0;

        m_easyOnClose = true;
        m_easyOnStart = true;
        m_isClosing = false;
        m_isFixedButtonPositions = true;

        m_imgBackground = App.SurfaceManager().CreateSurface("IDB_DIALOG_WINDOW_BG", true);

        SetLayoutType(ELayoutType.LT_SIMPLE);
        // For example, a 1024x768 app window and a 600x400 background put the corner at (512-300,
        // 384-200+20) = (212, 204), so the dialog sits 20 pixels below true center.
        SetSize(ImageWidth(m_imgBackground), ImageHeight(m_imgBackground));
        SetCorner(WindowApp.Width() / 2 - Width() / 2, WindowApp.Height() / 2 - Height() / 2 + 20);

        m_backgroundImageWindow = new ImageWindow();
        m_backgroundImageWindow.SetImage(m_imgBackground);
        m_backgroundImageWindow.SetAlign(Window.ALIGN_ALL);
        m_backgroundImageWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_backgroundImageWindow.SetCorner(0, 0);
        AddToFront(m_backgroundImageWindow);

        m_extraImageWindow = new ImageWindow();
        m_extraImageWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_extraImageWindow.SetAlign(Window.ALIGN_ALL);
        m_extraImageWindow.SetCorner(EXTRA_IMAGE_X, EXTRA_IMAGE_Y);
        AddToFront(m_extraImageWindow);

        m_titleTextWindow = new TextWindow();
        m_titleTextWindow.SetLayoutType(ELayoutType.LT_ALIGN);
        m_titleTextWindow.SetAlign(Window.ALIGN_CENTER);
        m_titleTextWindow.SetOutsetSpacing(TITLE_TEXT_Y, 0, 0, TITLE_TEXT_X);
        AddToFront(m_titleTextWindow);

        m_messageContainerWindow = new WindowTransparent();
        m_messageContainerWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        // The message area is absolutely placed, takes 55% of the dialog width and grows in height
        // with its content.
        m_messageContainerWindow.SetCorner(TEXT_X, TEXT_Y);
        m_messageContainerWindow.SetPercentWidth(55);
        m_messageContainerWindow.SetHeightByContent();

        m_messageTextWindow = new TextWindow();
        m_messageTextWindow.SetPercentWidth(100);
        // The message text occupies cell (0,0) of its container, and the label row added below
        // goes into cell (0,1), so the labels always sit under the text.
        m_messageTextWindow.SetCellPos(0, 0, 1, 1);
        m_messageTextWindow.SetHeightByContent();
        m_messageContainerWindow.AddToFront(m_messageTextWindow);

        m_downMessageContainerWindow = new WindowTransparent();
        m_downMessageContainerWindow.SetPercentWidth(100);
        m_downMessageContainerWindow.SetHeightByContent();
        m_downMessageContainerWindow.SetAlign(Window.ALIGN_LEFT);

        // Обертка для интервала между texteWindow и labels.
        Window labelsContainer;
        // labelsContainer is kept only so the top outset can be applied to the wrapper instead of
        // to the label row itself.
        m_messageContainerWindow.AddToFront(labelsContainer = ServiceWindows.createTD(m_downMessageContainerWindow, 0, 1, ServiceWindows.CONTENT_BY_BOTH));
        labelsContainer.SetOutsetSpacing(LABELS_CONTAINER_OUTSET_TOP);
        AddToFront(m_messageContainerWindow);

        m_positiveButton = new DRADARIA_MenuButton();
        // All three buttons start invisible and untouchable; only SetButtons turns these flags on,
        // and OnCommand's close mapping relies on their commands still being zero until then.
        m_positiveButton.ClearFlags(Window.FLAG_VISIBLE | Window.FLAG_TOUCHABLE);
        AddToFront(m_positiveButton);

        m_negativeButton = new DRADARIA_MenuButton();
        m_negativeButton.ClearFlags(Window.FLAG_VISIBLE | Window.FLAG_TOUCHABLE);
        AddToFront(m_negativeButton);

        m_extraButton = new DRADARIA_MenuButton();
        m_extraButton.ClearFlags(Window.FLAG_VISIBLE | Window.FLAG_TOUCHABLE);
        AddToFront(m_extraButton);

        m_positiveButton.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_negativeButton.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_extraButton.SetLayoutType(ELayoutType.LT_SIMPLE);

        // The default side image goes through SetExtraImageFromImageID, so its id is tracked and
        // released in Dispose.
        if (withExtraImage)
            SetExtraImageFromImageID("IDB_DIALOG_TELEPHONE");
    }

    /// <summary>
    /// Releases the background surface and any surface acquired through SetExtraImageFromImageID
    /// before base disposal.
    /// </summary>
    public override void Dispose()
    {
        App.SurfaceManager().ReleaseSurface(m_imgBackground);
        if (m_imgExtraId != null)
            App.SurfaceManager().ReleaseSurface(m_imgExtraId);
        base.Dispose();
    }

    /// <summary>
    /// Switches the title and message to absolute placement and recenters the buttons horizontally
    /// while keeping their Top, so call it after SetButtons has fixed visibility and widths. With
    /// width 600 and 200-wide buttons, both visible gives negative at 300 and positive at 100,
    /// meeting at the center; positive alone lands at 200.
    /// </summary>
    public void CenterContent()
    {
        m_titleTextWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_titleTextWindow.SetCorner(0, TITLE_TEXT_Y);
        m_messageContainerWindow.SetPercentHeight(100);
        m_messageTextWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_messageTextWindow.SetCorner(new SScreenAdaptingConstant(15, 30, -1), 0);

        if (m_negativeButton.Flag(Window.FLAG_VISIBLE))
            m_negativeButton.SetCorner(Width() / 2, m_negativeButton.Top());

        if (m_positiveButton.Flag(Window.FLAG_VISIBLE) && m_negativeButton.Flag(Window.FLAG_VISIBLE))
            m_positiveButton.SetCorner(Width() / 2 - m_positiveButton.Width(), m_positiveButton.Top());
        else
            m_positiveButton.SetCorner(Width() / 2 - m_positiveButton.Width() / 2, m_positiveButton.Top());
    }

    /// <summary>
    /// With closing animation enabled, it slides the dialog below its parent's bottom edge while
    /// fading it out, and Close runs later from OnEasyFinished; otherwise it closes at once.
    /// </summary>
    public virtual void EasyClose()
    {
        if (m_easyOnClose)
        {
            m_isClosing = true;

            EasyParams easy = new EasyParams(this, EasyLib.EMethod.IN_BACK);
            // The move keeps the x position and ends at y = Parent().Height(), just past the
            // parent's visible area, so the window must already have a parent.
            easy.SetMoving(Left(), Top(), Left(), Parent().Height());
            easy.SetFullTime(DLG_MOVE_TIME_SEC);
            // The delay equals the full move time, so the slide starts 0.4 seconds after the call.
            easy.SetDelayTime(DLG_MOVE_TIME_SEC);
            easy.SetOpacity(1f, 0f);
            StartEasy(ref easy, FLAG_OPENING);
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// onStart is read in OnStartupEasy and onClose in EasyClose, so each flag must be set before
    /// the matching moment to take effect.
    /// </summary>
    public void SetEasyStyle(bool onStart, bool onClose)
    {
        m_easyOnClose = onClose;
        m_easyOnStart = onStart;
    }

    /// <summary>
    /// Shows a surface the caller supplies; neither m_imgExtra nor m_imgExtraId changes, so
    /// releasing this surface stays with the caller.
    /// </summary>
    public void SetExtraImage(ICRenderSurface imageSurface)
    {
        m_extraImageWindow.SetImage(imageSurface);
    }

    public void SetExtraImage(string surfaceId)
    {
        // Releasing first lets repeated calls swap images without keeping the previous resource.
        m_imgExtra.Release();
        m_imgExtra.Create(surfaceId);
        m_extraImageWindow.SetImage(m_imgExtra);
    }

    /// <summary>
    /// A null id asserts and returns, leaving the current image. Otherwise the previous surface is
    /// released before the new one is acquired, so exactly one surface is held per id recorded in
    /// m_imgExtraId.
    /// </summary>
    public void SetExtraImageFromImageID(string imageId)
    {
        if (imageId == null)
        {
            GlobalFunctions.ASSERT(false, "wrong image id");
            return;
        }

        if (m_imgExtraId != null)
            App.SurfaceManager().ReleaseSurface(m_imgExtraId);

        m_imgExtraId = imageId;

        if (m_imgExtraId != null)
            m_extraImageWindow.SetImage(App.SurfaceManager().CreateSurface(m_imgExtraId));
    }

    public void SetTitleText(string textId)
    {
        // Looks the id up as a localized string and passes it to the XString overload.
        SetTitleText(new XString(CUtility.GetString(textId)));
    }

    public void SetTitleText(XString text)
    {
        // Titles are always upper-cased and drawn in the fixed 29-size white title font.
        m_titleTextWindow.SetText((String)(text.Upper()), CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_29_WHITE));
    }
    /// <summary>
    /// With no font given, the standard 22-size white font is used and the height follows the
    /// content. Passing a font also pins the text window's desired height to a screen-adapting
    /// value.
    /// </summary>
    public virtual void SetMessageText(XString text, CFont pFont = null)
    {
        if (pFont == null)
            pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        else
            m_messageTextWindow.SetDesiredHeight(new SScreenAdaptingConstant(130, 200, -1));
        m_messageTextWindow.SetText((String)text, pFont);
    }

    /// <summary>
    /// Each call adds a new text window in cell (0,0) of the label row, and the field keeps only
    /// the most recent one.
    /// </summary>
    public void SetMessageLeftText(XString text)
    {
        m_messageLeftTextWindow = new TextWindow();
        m_messageLeftTextWindow.SetHeightByContent();
        m_messageLeftTextWindow.SetCellPos(0, 0, 1, 1);
        m_downMessageContainerWindow.AddToFront(m_messageLeftTextWindow);

        m_messageLeftTextWindow.SetText((String)text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
    }

    public void SetMessageRightText(XString text)
    {
        m_messageRightTextWindow = new TextWindow();
        // The right-hand text takes half the row's width in cell (1,0), beside the left text.
        m_messageRightTextWindow.SetPercentWidth(50, 0, 0);
        m_messageRightTextWindow.SetHeightByContent();
        m_messageRightTextWindow.SetCellPos(1, 0, 1, 1);
        m_downMessageContainerWindow.AddToFront(m_messageRightTextWindow);

        m_messageRightTextWindow.SetText((String)text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
    }

    /// <summary>
    /// Appends a label with an optional icon to the label row, one column per call; three calls
    /// fill columns 0, 1 and 2 of row 0.
    /// </summary>
    public void AddDownTextWithIcon(XString text, string imgId = null, bool textFirst = true, bool hasOutset = true, eGameFont font = eGameFont.FONT_ITEMS_22_WHITE)
    {
        LabelWithIcon label = new LabelWithIcon(imgId, text, textFirst, CFontMgr.GetInstance().GetFont(font));
        if (hasOutset)
        {
            // With hasOutset, later columns use the two-value outset form and column 0 uses the
            // explicit four-value form; both carry a 4*Scale spacing.
            if (m_downMessageContainerWindowCol != 0)
                label.SetOutsetSpacing(0, 4 * App.Scale());
            else
                label.SetOutsetSpacing(0, 4 * App.Scale(), 0, 0);
        }
        m_downMessageContainerWindow.AddToFront(label, m_downMessageContainerWindowCol++, 0);
    }

    /// <summary>
    /// Shows and labels each slot whose type is not BUTTON_NONE, assigns it the accept, reject or
    /// extra window command that OnCommand dispatches on, and lays the row out when fixed positions
    /// are on. Example at scale 2 with a side image, positive and negative, and a 200-wide
    /// positive: positive at x 300 and negative at 300+200+40 = 540.
    /// </summary>
    public virtual void SetButtons(EDialogButton positiveButton, EDialogButton negativeButton = EDialogButton.BUTTON_NONE, EDialogButton extraButton = EDialogButton.BUTTON_NONE)
    {
        if (positiveButton != EDialogButton.BUTTON_NONE)
        {
            CreateButton(m_positiveButton, positiveButton);
            m_positiveButton.setCommand(WindowApp.WINDOW_COMMAND_ACCEPT);
            m_positiveButton.SetFlags(FLAG_VISIBLE | FLAG_TOUCHABLE);
        }

        if (negativeButton != EDialogButton.BUTTON_NONE)
        {
            CreateButton(m_negativeButton, negativeButton);
            m_negativeButton.setCommand(WindowApp.WINDOW_COMMAND_REJECT);
            m_negativeButton.SetFlags(FLAG_VISIBLE | FLAG_TOUCHABLE);
        }



        if (extraButton != EDialogButton.BUTTON_NONE)
        {
            CreateButton(m_extraButton, extraButton);
            m_extraButton.setCommand(WindowApp.WINDOW_COMMAND_EXTRA);
            m_extraButton.SetFlags(FLAG_VISIBLE | FLAG_TOUCHABLE);
        }

        // All rows sit BUTTON_OFFSET_DOWN above the dialog's bottom edge, measured from each
        // button's own height.
        if (m_isFixedButtonPositions == true)
        {
            // The base x of 150 becomes 90 when there is no side image, and it is scaled by
            // App.Scale below.
            int x = 150;
            if (m_withExtraImage == false)
                x = x - 60;
            if (positiveButton != EDialogButton.BUTTON_NONE && negativeButton != EDialogButton.BUTTON_NONE)
            {
                if (extraButton != EDialogButton.BUTTON_NONE)
                {
                    // With three buttons the gap is 5*Scale; with two it is 20*Scale.
                    m_positiveButton.SetCorner(x * App.Scale(), Height() - m_positiveButton.Height() - BUTTON_OFFSET_DOWN);
                    m_negativeButton.SetCorner(m_positiveButton.Left() + m_positiveButton.Width() + 5 * App.Scale(), Height() - m_negativeButton.Height() - BUTTON_OFFSET_DOWN);
                    m_extraButton.SetCorner(m_negativeButton.Left() + m_negativeButton.Width() + 5 * App.Scale(), Height() - m_extraButton.Height() - BUTTON_OFFSET_DOWN);
                }
                else
                {
                    m_positiveButton.SetCorner(x * App.Scale(), Height() - m_positiveButton.Height() - BUTTON_OFFSET_DOWN);
                    m_negativeButton.SetCorner(m_positiveButton.Left() + m_positiveButton.Width() + 20 * App.Scale(), Height() - m_negativeButton.Height() - BUTTON_OFFSET_DOWN);
                }
            }
            else if (positiveButton != EDialogButton.BUTTON_NONE)
            {
                // A single button is centered: in a 600-wide dialog a 200-wide button gets x = 300
                // - 100 = 200.
                m_positiveButton.SetCorner(Width() / 2 - m_positiveButton.Width() / 2, Height() - m_positiveButton.Height() - BUTTON_OFFSET_DOWN);
            }
            else if (negativeButton != EDialogButton.BUTTON_NONE)
            {
                m_negativeButton.SetCorner(Width() / 2 - m_negativeButton.Width() / 2, Height() - m_negativeButton.Height() - BUTTON_OFFSET_DOWN);
            }
        }
    }

    /// <summary>
    /// Records the button type and then picks its image and caption resource ids. Several types
    /// share the same image; PLAY_OFFLINE reuses the OK caption.
    /// </summary>
    protected void CreateButton(DRADARIA_MenuButton button, EDialogButton type)
    {
        // The type is stored before the switch, so a value that has no case still gets its type
        // set but no image or caption.
        button.SetButtonType((int)type);
        switch (type)
        {
            case EDialogButton.BUY:
                button.setImage("IDB_DIALOG_BUY_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_BUY");
                break;

            case EDialogButton.ACCEPT:
                button.setImage("IDB_DIALOG_BUY_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_ACCEPT");
                break;

            case EDialogButton.CANCEL:
                button.setImage("IDB_DIALOG_IGNORE_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_IGNORE");
                break;

            case EDialogButton.BUTTON_OK:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_SK_OK");
                break;

            case EDialogButton.GET:
                button.setImage("IDB_DIALOG_BUY_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_GET");
                break;

            case EDialogButton.LATER:
                button.setImage("IDB_DIALOG_IGNORE_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_LATER");
                break;

            case EDialogButton.AMMO:
                button.setImage("IDB_DIALOG_BUY_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_AMMO");
                break;

            case EDialogButton.WEAPON:
                button.setImage("IDB_DIALOG_BUY_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_WEAPON");
                break;
            case EDialogButton.EQUIP:
                button.setImage("IDB_BUTTON_SET_BOUNTY");
                button.SetCaption("IDS_EQUIP");
                break;
            case EDialogButton.LOCAL:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_CHOOSE_LOCAL_SAVE");
                break;

            case EDialogButton.SERVER:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_CHOOSE_SERVER_SAVE");
                break;

            case EDialogButton.RECONNECT:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_RETRY");
                break;

            case EDialogButton.PLAY_OFFLINE:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_SK_OK");
                break;

            case EDialogButton.HIRE:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_FRIENDS_HIRE_FRIEND");
                break;

            case EDialogButton.HELP:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_MENU_HELP");
                break;

            case EDialogButton.FB_SHARE:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_DIALOG_BUTTON_FB_SHARE");
                break;

            case EDialogButton.LOGOUT_GC:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_ACCOUNT_LOGOUT_GC");
                break;
            case EDialogButton.LOGOUT_FB:
                button.setImage("IDB_DIALOG_OK_BUTTON");
                button.SetCaption("IDS_ACCOUNT_LOGOUT_FB");
                break;

            default: break;
        }
    }

    /// <summary>
    /// Sets the tunnel commands OnCommand fires; any argument left at uint.MaxValue makes that
    /// button only close the dialog.
    /// </summary>
    public void SetButtonsCommands(uint yesCommand, uint noCommand = uint.MaxValue, uint extraCommand = uint.MaxValue)
    {
        m_yesButtonCommand = yesCommand;
        m_noButtonCommand = noCommand;
        m_extraButtonCommand = extraCommand;
    }

    /// <summary>
    /// These are the parameters passed with the matching command to HandleTunnelCommand; they
    /// default to 0.
    /// </summary>
    public void SetButtonsCommandFirstParam(uint yesParam, uint noParam = 0, uint extraParam = 0)
    {
        m_yesButtonParam = yesParam;
        m_noButtonParam = noParam;
        m_extraButtonParam = extraParam;
    }

    /// <summary>
    /// A close-dialog request is first offered to the game when it reports shown dialogs, then
    /// mapped onto the first configured button. Accept, reject and extra each fire their stored
    /// command if one is set and start EasyClose. Any other command returns untouched.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        if (e.m_cmd == WindowApp.WINDOW_COMMAND_CLOSEDIALOG)
        {
            // обработка запроса ближайшего диалога.
            if (App.DGH().getCSwerveGame() != null && App.DGH().getCSwerveGame().m_shownDialogsCount > 0)
            {
                App.DGH().getCSwerveGame().OnCommand(ref e);
                e.Clear();
            }
            // если он есть окрываем его крестиком
            if (m_extraButton.GetCommand() != 0)
                e.m_cmd = WindowApp.WINDOW_COMMAND_EXTRA;
            //иначе если есть негативная кнопка закрываем крестиком ее
            else if (m_negativeButton.GetCommand() != 0)
                e.m_cmd = WindowApp.WINDOW_COMMAND_REJECT;
            // иначе закрываем нажатием на кнопку
            else if (m_positiveButton.GetCommand() != 0)
                e.m_cmd = WindowApp.WINDOW_COMMAND_ACCEPT;
            //иначе ничего не закрываем
        }

        switch (e.m_cmd)
        {
            case WindowApp.WINDOW_COMMAND_ACCEPT:
                // A null m_window means no window has taken the event yet; setting it to this
                // below makes any later handler skip it.
                if (e.m_window == null)
                {
                    if (m_yesButtonCommand != uint.MaxValue)
                        WindowApp.HandleTunnelCommand(m_yesButtonCommand, m_yesButtonParam);

                    EasyClose();
                    e.m_window = this;
                }
                break;

            case WindowApp.WINDOW_COMMAND_REJECT:
                if (e.m_window == null)
                {
                    if (m_noButtonCommand != uint.MaxValue)
                        WindowApp.HandleTunnelCommand(m_noButtonCommand, m_noButtonParam);

                    EasyClose();
                    e.m_window = this;
                }
                break;

            case WindowApp.WINDOW_COMMAND_EXTRA:
                if (e.m_window == null)
                {
                    if (m_extraButtonCommand != uint.MaxValue)
                        WindowApp.HandleTunnelCommand(m_extraButtonCommand, m_extraButtonParam);

                    EasyClose();
                    e.m_window = this;
                }
                break;
            default:
                // Commands other than the three button commands are left for other handlers.
                return;
        }
    }

    public Window GetBackgroundImage()
    {
        return m_backgroundImageWindow;
    }

    /// <summary>
    /// Used both as the slide duration and as the delay before the closing slide.
    /// </summary>
    public const float DLG_MOVE_TIME_SEC = 0.4f;
    public const int DLG_SHIFT_Y = 20;

    /// <summary>
    /// Unless disabled by SetEasyStyle, slides the dialog up from its parent's bottom edge to its
    /// current corner while fading it in, after a 0.1-second delay.
    /// </summary>
    public override void OnStartupEasy()
    {
        if (!m_easyOnStart)
            return;

        EasyParams easy = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
        easy.SetMoving(Left(), Parent().Height(), Left(), Top());
        easy.SetFullTime(DLG_MOVE_TIME_SEC);
        easy.SetDelayTime(0.1f);
        easy.SetOpacity(0f, 1f);
        StartEasy(ref easy, FLAG_OPENING);
    }

    /// <summary>
    /// The opening animation also ends here, but only the closing path set m_isClosing, so only
    /// that one closes the window.
    /// </summary>
    public override void OnEasyFinished()
    {
        if (m_isClosing)
            Close();
    }
}
