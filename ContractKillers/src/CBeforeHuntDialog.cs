/*
 * Dialog whose message area is narrowed to 48 percent, shifted right by a fixed offset, with the
 * lower message sized to content.
 */
using System.Windows;

using com.zenmetor.shared;


public class CBeforeHuntDialog : CDialogWindow
{
	public CBeforeHuntDialog() : base( true )
	{
		m_messageContainerWindow.SetPercentWidth(48);
		m_messageContainerWindow.SetCorner( m_messageContainerWindow.Left() + (int)BEFORE_HUNT_DIALOG_TEXT_SHIFT_X, m_messageContainerWindow.Top() );
		m_downMessageContainerWindow.SetWidthByContent();
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
