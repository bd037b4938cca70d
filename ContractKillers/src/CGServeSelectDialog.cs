/*
 * Lays out a dialog with a bottom-aligned, centred message at 80% width. It places its buttons by
 * hand, either as a centred pair or as a single centred button.
 */
using DorreVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class CGServeSelectDialog : CDialogWindow
{
	public CGServeSelectDialog() : base(false)
	{
		// keep the text contained
		m_messageTextWindow.SetAlign(Flag_ALIGN_CENTER);
		
		// message will be centered in this window and the text is inside
		// this window will set vertical position inside text window
		m_messageContainerWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		m_messageContainerWindow.SetAlign(Flag_ALIGN_BOTTOM);
		m_messageContainerWindow.SetOutsetSpacing((int)GSERVE_SELECT_TEXT_Y, 0, 0, 0);

		m_messageContainerWindow.SetPercentWidth(80, 0, 0);
		m_titleTextWindow.SetOutsetSpacing((int)TITLE_TEXT_Y, 0, 0, (int)NO_IMAGE_TITLE_TEXT_X);
		m_messageContainerWindow.SetCorner((int)NO_IMAGE_TEXT_X, (int)TEXT_Y);
		m_downMessageContainerWindow.SetPercentWidth(80, 0, 0);
		m_isFixedButtonPositions = false;
	}

	public override void SetButtons(EDialogButton positiveButton, EDialogButton negativeButton, EDialogButton extraButton)
	{
		base.SetButtons(positiveButton, negativeButton, extraButton);
		// When both button types are non-negative there are two buttons, and each sits 10*Scale
		// from the centre line. For example, width 400, button width 120 and scale 1 give x 70 and
		// 210. Otherwise only the positive button is placed, centred. Both sit BUTTON_OFFSET_DOWN
		// above the bottom edge, using the dialog size at the time of the call.
		if (m_positiveButton.GetButtonType() >= 0 && m_negativeButton.GetButtonType() >= 0)
		{
			m_positiveButton.SetCorner(Width()/2 - m_positiveButton.Width() - 10 * App.Scale(), Height()-m_positiveButton.Height()-(int)BUTTON_OFFSET_DOWN);
			m_negativeButton.SetCorner(Width()/2 + 10 * App.Scale(), Height()-m_negativeButton.Height()-(int)BUTTON_OFFSET_DOWN);
		}
		else
		{
			m_positiveButton.SetCorner(Width()/2 - m_positiveButton.Width()/2, Height()-m_positiveButton.Height()-(int)BUTTON_OFFSET_DOWN);
		}
	}
}
