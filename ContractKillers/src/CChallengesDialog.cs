/*
 * Shows a dialog with two buttons pinned near its bottom edge: a view button that issues the
 * CHALLENGES command and a continue button that closes the menu. Above them is a message area with
 * a fixed header line read from a resource string and a challenge text that starts empty. Callers
 * fill the challenge text through SetChallengeText after construction.
 */
using com.zenmetor.shared;

public class CChallengesDialog : CTextDialog
{
	private TextWindow m_pHeaderText;
	private TextWindow m_pChallengesText;
	
	public CChallengesDialog() : base()
	{
		 // Local inset; both buttons are placed this far above the dialog's bottom edge, measured
		 // from the dialog height at construction time.
		 SScreenAdaptingConstant DEFAULT_INSET = new SScreenAdaptingConstant(20, 40, -1);
		
		SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		// Commands match the buttons in the same order as in SetButtons: the positive button runs
		// CHALLENGES, and the negative and third slots close the menu.
		SetButtonsCommands((int)ButtonMenuCommandIds.CHALLENGES, CBaseMenuCommandId.CLOSE_MENU, CBaseMenuCommandId.CLOSE_MENU);
		
		// Setup Buttons
		m_positiveButton.SetCorner(m_positiveButton.Left(), Height() - m_positiveButton.Height() - (int)DEFAULT_INSET);
		m_positiveButton.SetCaption("IDS_VIEW");
		
		// Uses the same bottom alignment as the positive button, and also swaps in its own normal
		// and pressed images.
		m_negativeButton.SetCorner(m_negativeButton.Left(), Height() - m_negativeButton.Height() - (int)DEFAULT_INSET);
		m_negativeButton.setImage("IDB_BUTTON_SET_BOUNTY");
		m_negativeButton.setPressedImage("IDB_BUTTON_SET_BOUNTY_ACTIVE");
		m_negativeButton.SetCaption("IDS_CONTINUE");
		
		// Setup Message container
		m_messageContainerWindow.SetPercentWidth(70, 0, 0);
		
		// Stacks the header in row 0 and the challenge text in row 1, both at full width with
		// height taken from content.
		Window leftTextWnd = new Window(false);
		leftTextWnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		leftTextWnd.SetAlign(12);
		leftTextWnd.SetPercentWidth(100, 0, 0);
		leftTextWnd.SetHeightByContent(0, 0);
		m_messageContainerWindow.AddToFront(leftTextWnd);
		
		// Setup Header text
		Window headerTextWnd = new Window(false);
		headerTextWnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		headerTextWnd.SetAlign(20);
		headerTextWnd.SetHeightByContent(0, 0);
		headerTextWnd.SetPercentWidth(100, 0, 0);
		
		CFont cFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		
		m_pHeaderText = new TextWindow(cFont);
		m_pHeaderText.SetHeightByContent(0, 0);
		m_pHeaderText.setDebugBorders(true);
		m_pHeaderText.SetPercentWidth(100, 0, 0);
		m_pHeaderText.SetAlign(36);
		m_pHeaderText.SetText(Window.ResString("IDS_CHALLENGE_NEW_CHALLENGES_TEXT"));
		headerTextWnd.AddToFront(m_pHeaderText);
		
		leftTextWnd.AddToFront(headerTextWnd, 0, 0);
		
		// Setup Challenges text
		Window challengesTextWnd = new Window(false);
		challengesTextWnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		challengesTextWnd.SetAlign(12);
		challengesTextWnd.SetHeightByContent(0, 0);
		
		m_pChallengesText = new TextWindow(CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		m_pChallengesText.SetAlign(1);
		m_pChallengesText.SetHeightByContent(0, 0);
		m_pChallengesText.SetPercentWidth(100, 0, 0);
		
		challengesTextWnd.AddToFront(m_pChallengesText);
		
		leftTextWnd.AddToFront(challengesTextWnd, 0, 1);
	}
	
	/// <summary>
	/// text is passed by ref but only read; the same font is reapplied together with the new text
	/// on each call.
	/// </summary>
	public void SetChallengeText(ref XString text)
	{
		CFont cFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		
		m_pChallengesText.SetText(text, cFont);
	}
}
