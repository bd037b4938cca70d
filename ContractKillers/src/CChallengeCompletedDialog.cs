/*
 * Shows a challenge-completed dialog whose constructor stacks three windows in the background
 * image window: an 8%-high top strip, a content-sized middle holding two centred images, and a
 * 10%-high bottom strip. Either reply button drops the invite from the news feed and closes the
 * dialog.
 */
using DorreVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class CChallengeCompletedDialog : CTextDialog
{
	/// <summary>
	/// Held so that the same message can be removed from the news feed when a button is pressed.
	/// </summary>
	private SMissionInviteMessage m_message = null;

	public CChallengeCompletedDialog(SMissionInviteMessage message)
	{
		m_message = message;
		Window backgroundWindow = new Window(false);
		m_backgroundImageWindow.AddToFront(backgroundWindow);
		
		// split the window in three windows
		Window topWindow = new Window(false);
		backgroundWindow.AddToFront(topWindow, 0, 0);
		
		topWindow.SetPercentHeight(8, 0, 0);
		
		Window lowerWindow = new Window(false);
		backgroundWindow.AddToFront(lowerWindow, 0, 1);
		
		lowerWindow.SetHeightByContent(0, 0);
		
		ImageWindow	background = new ImageWindow();
		background.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		background.SetImageById("IDB_SHOP_BACKGROUND");
		background.SetLayoutType(ELayoutType.LT_ALIGN);
		background.SetAlign(Window.Flag_ALIGN_CENTER);
		background.SetOpacity(0.2f);
		
		lowerWindow.AddToFront(background);
		
		ImageWindow	symbol = new ImageWindow();
		symbol.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		symbol.SetImageById("IDB_COOP_COMPLETED_BG");
		symbol.SetLayoutType(ELayoutType.LT_ALIGN);
		symbol.SetAlign(Window.Flag_ALIGN_CENTER);
		
		// Added after the faded background, so AddToFront puts the symbol over it.
		lowerWindow.AddToFront(symbol);
		
		Window bottomWindow = new Window(false);
		backgroundWindow.AddToFront(bottomWindow, 0, 2);
		
		bottomWindow.SetPercentHeight(10, 0, 0);
	}
	
	override public void OnCommand(ref Event e)
	{
		base.OnCommand(ref e);
		
		uint cmd = e.m_cmd;
		switch (cmd)
		{
			case EvCmd.REP_BUTTON0:
			case EvCmd.REP_BUTTON1:
			App.NewsFeedManager().RemoveMessage(m_message);
			e.Clear();
			Close();
			break;
		}
	}
}
