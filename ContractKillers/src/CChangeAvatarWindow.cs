/// <summary>
/// Builds a scrolling picker with one cell per avatar from the avatar manager, and lets the player
/// switch avatars from it. Each cell holds an image button with a frame overlay and a "LVL n" label
/// for the avatar's unlock level. Avatars above the player's level get the locked image and keep
/// the empty command set first. Other avatars post an event carrying their list index and their own
/// button. Cells fill fixed-height pages, and a new page starts whenever one rejects a cell.
/// OnCommand moves the hidden frame to the pressed button, applies the avatar to the player and
/// tunnels a follow-up command.
/// </summary>
public class CChangeAvatarWindow : CBaseScreen
{
	private int m_currAvatarId;

	private ImageWindow m_selection;

	private CImageButton m_currentButton;

	public CChangeAvatarWindow()
		: base(false)
	{
		SetTitleText(Window.ResString("IDS_CHANGE_AVATAR_TITLE"));
		CScrollWindow scrollWindow = new CScrollWindow(false);
		GetContentContainter().AddToFront(scrollWindow);
		CAutoArrangedWindow page = new CAutoArrangedWindow(scrollWindow.Width(), WindowApp.Height() - GetTitleBarHeight() - 20);
		scrollWindow.Add(page);
		CAvatar avatar = DRADARIA_Player.GetInstance().GetAvatar();
		m_currAvatarId = avatar.GetId();
		for (int i = 0; i < App.AvatarManager().GetAvatarsCount(); i++)
		{
			CAvatar avatarItem = App.AvatarManager().GetAvatar(i);
			WindowTransparent cell = new WindowTransparent();
			CImageButton cImageButton = new CImageButton();
			// Every button starts with an empty command, so a locked avatar, which skips both
			// branches below, stays inert.
			cImageButton.setCommand(0u, 0, null, null);
			cImageButton.AddImage(App.RM().getResourceID(avatarItem.GetImageId()));
			// m_selection is replaced on each pass, so afterwards it refers only to the last
			// cell's overlay. Each button reaches its own overlay through FrontChild.
			m_selection = new ImageWindow();
			m_selection.SetImageById("IDB_FRAME_UNLOCKED");
			cImageButton.AddToFront(m_selection);
			cImageButton.SetHeightByContent();
			cImageButton.SetWidthByContent();
			// An avatar is locked when its unlock level is above the player's level. For example,
			// unlock level 5 with a player at level 3 takes this branch.
			if (avatarItem.GetUnlockLvl() > DRADARIA_Player.GetInstance().GetLvl())
			{
				cImageButton.AddImage("IDB_FRAME_LOCKED");
			}
			else if (avatarItem.GetId() != m_currAvatarId)
			{
				cImageButton.setCommand(GlobalEventIds.EventId_EventIdAvatarButton, i, cImageButton);
			}
			else
			{
				cImageButton.setCommand(GlobalEventIds.EventId_EventIdAvatarButton, i, cImageButton);
				m_currentButton = cImageButton;
				// Hiding the frame overlay marks the avatar the player has now. OnCommand relies
				// on m_currentButton being set here.
				cImageButton.FrontChild().Hide();
			}
			cell.AddToFront(cImageButton);
			XString levelText = XString.Format("LVL {0}", avatarItem.GetUnlockLvl());
			TextWindow textWindow = new TextWindow(levelText, CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY));
			textWindow.SetAlign(20);
			textWindow.SetSize(0, 0);
			cell.AddToFront(textWindow);
			// The cell is as wide as the wider of the button and label, and as tall as both
			// stacked.
			cell.SetSize(com.zenmetor.shared.CMath.Max(cImageButton.Width(), textWindow.Width()), cImageButton.Height() + textWindow.Height());
			// A false return means the page has no room left. The full page goes into the scroll
			// window, and the cell starts a fresh page.
			if (!page.Add(cell))
			{
				scrollWindow.Add(page);
				page = new CAutoArrangedWindow(scrollWindow.Width(), WindowApp.Height() - GetTitleBarHeight() - 20);
				page.Add(cell);
			}
		}
		// The last page, which may be partly filled, is added after the loop.
		scrollWindow.Add(page);
	}

	public override void OnCommand(ref Event e)
	{
		if (e.m_cmd == 1716654844)
		{
			// Parameter 0 is the loop index the button was given, so the value stored here, and
			// used by GetAvatar below, is a list position.
			m_currAvatarId = e.ParamsUint(0);
			// The previous selection's frame is shown again before the new button's frame is
			// hidden, so exactly one overlay stays hidden.
			m_currentButton.FrontChild().Show();
			CImageButton cImageButton = (CImageButton)e.m_params[1];
			cImageButton.FrontChild().Hide();
			m_currentButton = cImageButton;
			CAvatar avatar = App.AvatarManager().GetAvatar(m_currAvatarId);
			DRADARIA_Player.GetInstance().SetAvatar(avatar);
			WindowApp.HandleTunnelCommand(19091182u);
		}
		base.OnCommand(ref e);
	}

	public override void Update()
	{
		if (App.TutorialManager().IsPlayerInTutorial() && App.TutorialManager().IsAvatarChoiceCloseBlink())
		{
			// Blinking is only switched on here, never off.
			m_pBackButton.SetBlinking(true);
		}
	}
}
