/*
 * Shows a text dialog whose buttons stay hidden and unclickable until a given delay has passed.
 * Update counts the delay down by each frame's elapsed time and switches the buttons on when it
 * runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using DorreVan;

class CDialogWithDelayedButtons : CTextDialog
{
	public static SScreenAdaptingConstant DELAYED_BUT_DIALOG_TEXT_Y = new SScreenAdaptingConstant(50, 110, -1);
	public static SScreenAdaptingConstant DELAYED_BUT_DIALOG_TITLE_TEXT_Y = new SScreenAdaptingConstant(25, 60, -1);
	
	/// <summary>
	/// Remaining milliseconds. Once it is at or below zero it stops dropping, so 40 less a 50 ms
	/// frame leaves -10.
	/// </summary>
	private int m_delayMS = 0;
	
	public CDialogWithDelayedButtons(int delayMS)
	{
		m_delayMS = delayMS;
		
		m_messageContainerWindow.SetPercentWidth(78, 0, 0);
		m_buttonYOffset = (int)new SScreenAdaptingConstant(7, 14, -1);
		
		m_messageContainerWindow.SetOutsetSpacing((int)DELAYED_BUT_DIALOG_TEXT_Y, 0, 0, (int)new SScreenAdaptingConstant(10, 20, -1));
		
		m_messageTextWindow.SetAlign(1);
		m_titleTextWindow.SetOutsetSpacing((int)DELAYED_BUT_DIALOG_TITLE_TEXT_Y, 0, 0, (int)NO_IMAGE_TITLE_TEXT_X);
	}
	
	public override void Update()
	{
		if (m_delayMS > 0)
			m_delayMS -= WindowApp.DeltaTimeMS();
		
		// Checked after subtracting, so the frame that crosses zero already shows the buttons.
		if (m_delayMS > 0)
		{
			SetFlag(FLAG_CHILD_ENABLE_EVENTS, false);
			if (m_positiveButton != null)
				m_positiveButton.Hide();
			if (m_negativeButton != null)
				m_negativeButton.Hide();
			if (m_extraButton != null)
				m_extraButton.Hide();
		}
		else
		{
			SetFlag(FLAG_CHILD_ENABLE_EVENTS, true);
			if (m_positiveButton != null)
				m_positiveButton.Show();
			if (m_negativeButton != null)
				m_negativeButton.Show();
			if (m_extraButton != null)
				m_extraButton.Show();
		}
	}
}
