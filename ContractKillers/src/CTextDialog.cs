/*
 * A text-only dialog built on CDialogWindow without the side image. It centers the message area at
 * 60% width, moves the title to the no-image offset and narrows the label row to half width. It
 * also turns off the base class's fixed button layout, so its SetButtons override places the
 * buttons symmetrically around the center instead.
 */
using com.zenmetor.shared;


public class CTextDialog : CDialogWindow
{
    protected int m_buttonYOffset;

    public CTextDialog() : base(false)
    {
        m_buttonYOffset = 0;

        m_messageTextWindow.SetAlign(Window.ALIGN_CENTER_HORIZONTAL | Window.ALIGN_TOP);
        m_messageContainerWindow.SetLayoutType(ELayoutType.LT_ALIGN);
        m_messageContainerWindow.SetAlign(ALIGN_CENTER);
        m_messageContainerWindow.SetOutsetSpacing(TEXT_Y);
        m_messageContainerWindow.SetPercentWidth(60);

        m_titleTextWindow.SetOutsetSpacing(TITLE_TEXT_Y, 0, 0, NO_IMAGE_TITLE_TEXT_X);
        m_messageContainerWindow.SetCorner(NO_IMAGE_TEXT_X, TEXT_Y);

        m_downMessageContainerWindow.SetPercentWidth(50);

        m_isFixedButtonPositions = false;
    }

    /// <summary>
    /// The base call creates and shows the buttons, then this override moves them. When both report
    /// a non-negative type, each sits 10*Scale from the center: in a 600-wide dialog at scale 1
    /// with 200-wide buttons, they land at 90 and 310. Otherwise the positive button is centered
    /// and shifted down by m_buttonYOffset.
    /// </summary>
    public override void SetButtons(EDialogButton positiveButton, EDialogButton negativeButton = EDialogButton.BUTTON_NONE, EDialogButton extraButton = EDialogButton.BUTTON_NONE)
    {
        base.SetButtons(positiveButton, negativeButton, extraButton);

        if (m_positiveButton.GetButtonType() >= 0 && m_negativeButton.GetButtonType() >= 0)
        {
            m_positiveButton.SetCorner(Width() / 2 - m_positiveButton.Width() - 10 * App.Scale(), Height() - m_positiveButton.Height() - BUTTON_OFFSET_DOWN);
            m_negativeButton.SetCorner(Width() / 2 + 10 * App.Scale(), Height() - m_negativeButton.Height() - BUTTON_OFFSET_DOWN);
        }
        else
        {
            m_positiveButton.SetCorner(Width() / 2 - m_positiveButton.Width() / 2, Height() - m_positiveButton.Height() - BUTTON_OFFSET_DOWN + m_buttonYOffset);
        }
    }
}
