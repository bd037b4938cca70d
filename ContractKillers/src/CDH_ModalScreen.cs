/*
 * Shows a modal dialog with a message and two buttons, and ends with an accepted or canceled
 * result. The setters look up localized strings by id and store them, so they must run before
 * Init, which builds the widgets from the stored text and commands. A button press arrives as a
 * command, and OnCommand maps it to the interrupt result.
 */
using System.Text;
using com.zenmetor.shared;

public class CDH_ModalScreen : CDH_WidgetScreen
{
  private enum eFlags { FLAG_DISABLED = 0 }  // Window has no such bit and nothing reads it
  string m_caption;
  string m_text;

  string m_buttonLeft;
  string m_buttonRight;

  /// <summary>
  /// By default the left button sends the advance command and the right button sends a command that
  /// OnCommand treats as cancel. Commands set through setButtonsCommands produce a result only if
  /// they are among the ids OnCommand handles.
  /// </summary>
  uint m_buttonLeftCommand = GlobalEventIds.EventId_WidgetAdvance;
  uint m_buttonRightCommand = 555763780u;

  public CDH_ModalScreen()
  {
    SetAlign((int)(ALIGN_LEFT | ALIGN_TOP));
  }

  // Operations
  public void setTitle(string strID)
  {
    m_caption = CUtility.GetString(strID);
  }

  public void setText(string strID)
  {
    m_text = CUtility.GetString(strID);
  }

  public void setButtons(string buttonLeftID, string buttonRightID)
  {
    m_buttonLeft = CUtility.GetString(buttonLeftID);
    m_buttonRight = CUtility.GetString(buttonRightID);
  }

  public void setButtonsCommands(uint commandLeft, uint commandRight)
  {
    m_buttonLeftCommand = commandLeft;
    m_buttonRightCommand = commandRight;
  }

  /// <summary>
  /// Places the message in the centre and a button row at the bottom. The row is a grid with the
  /// left button in cell 0, the right button in cell 2, and a full-width empty window in cell 1
  /// pushing them apart.
  /// </summary>
  public override void Init()
  {
    base.Init();

    CFont headFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD);
    TextWindow headWindow = new TextWindow(m_text, headFont);
    headWindow.SetAlign((int)(ALIGN_HCENTER));
    headWindow.SetWidthByContent(0, 0);
    headWindow.SetHeightByContent(0, 0);

    CDH_ButtonWidget _leftButton = new CDH_ButtonWidget();
    _leftButton.SetAlign((int)ALIGN_LEFT);
    _leftButton.setText(m_buttonLeft);
    _leftButton.setCommand(m_buttonLeftCommand);

    CDH_ButtonWidget _rightButton = new CDH_ButtonWidget();
    _rightButton.SetAlign((int)ALIGN_RIGHT);
    _rightButton.setText(m_buttonRight);
    _rightButton.setCommand(m_buttonRightCommand);

    Window buttons = new Window(false);
    _leftButton.SetCellPos(0, 0, 1, 1);
    _rightButton.SetCellPos(2, 0, 1, 1);
    buttons.AddToFront(_leftButton);
    buttons.AddToFront(_rightButton);
    buttons.SetWidthByContent(0, 0);
    buttons.SetHeightByContent(0, 0);

    Window layer = new Window(false);
    layer.SetPercentWidth(100, 0, 0);
    layer.SetCellPos(1, 0, 1, 1);
    buttons.AddToFront(layer);

    setLayoutWidget(headWindow, eLayoutPosition.LAYOUT_CENTER);
    setLayoutWidget(buttons, eLayoutPosition.LAYOUT_BOTTOM);
  }

  /// <summary>
  /// Yes and advance end the dialog as ACCEPTED, while the default right-button command and No end
  /// it as CANCELED. The event is cleared in both cases, and other commands pass through untouched.
  /// </summary>
  public override void OnCommand(ref Event e)
  {
    switch (e.m_cmd)
    {
      case GlobalEventIds.EventId_WidgetYes:
      case GlobalEventIds.EventId_WidgetAdvance:
        SetInterrupt(IResult.ACCEPTED);
        e.Clear();
        break;
      case 555763780u:
      case GlobalEventIds.EventId_WidgetNo:
        SetInterrupt(IResult.CANCELED);
        e.Clear();
        break;
    }
  }

  public override void OnLostFocus()
  {
    ClearFlags((int)eFlags.FLAG_DISABLED);
  }

  public override void OnGetFocus()
  {
    SetFlags((int)eFlags.FLAG_DISABLED);
  }
}
