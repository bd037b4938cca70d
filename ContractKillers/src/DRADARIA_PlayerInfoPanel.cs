/// <summary>
/// Menu panel that shows the player's name, level and successful bounty count beside an avatar
/// button. Paint reads the level and bounty count on every draw. Update refreshes the name string
/// and, during the tutorial, makes the avatar button blink when the tutorial asks for it. Positions
/// are fixed offsets times the app scale taken at construction.
/// </summary>
public class DRADARIA_PlayerInfoPanel : Window
{

	public DRADARIA_PlayerInfoPanel()
		: base(false)
	{
		m_avatarButton = null;
		SetLayoutType(ELayoutType.LT_SIMPLE);
		// ReleaseResources returns this surface when the panel is disposed.
		m_pFactionImage = App.SurfaceManager().CreateSurface("IDB_ICON_MAFIA");
		
		m_playerInfoStr = DRADARIA_Player.GetInstance().GetName() + " LVL ";
		bountiesStr = "BOUNTIES";
		m_scale = App.Scale();
	}

	public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
	{
		var infoFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
		var statsFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED);
		// Labels are drawn at x 120 and values at x 200, on rows at y 50, 70 and 90, all times
		// m_scale.
		DrawFontText(ref g, infoFont, m_playerInfoStr, (int)(120 * m_scale), (int)(50 * m_scale), 9);
		DrawFontText(ref g, infoFont, XString.ToString(DRADARIA_Player.GetInstance().GetLvl()), (int)(200 * m_scale), (int)(50 * m_scale), 9);
		DrawFontText(ref g, statsFont, bountiesStr, (int)(120 * m_scale), (int)(70 * m_scale), 9);
		DrawFontText(ref g, statsFont, XString.ToString(DRADARIA_Player.GetInstance().GetGameStats().GetSuccessBounties()), (int)(200 * m_scale), (int)(70 * m_scale), 9);
		DrawFontText(ref g, statsFont, badgesStr, (int)(120 * m_scale), (int)(90 * m_scale), 9);
	}

	protected virtual void ReleaseResources()
	{
		App.SurfaceManager().ReleaseSurface("IDB_ICON_MAFIA");
	}

	public override void Dispose()
	{
		ReleaseResources();
		base.Dispose();
	}

	public override void Update()
	{
		base.Update();

		m_playerInfoStr = DRADARIA_Player.GetInstance().GetName() + " LVL ";
		if (App.TutorialManager().IsPlayerInTutorial())
		{
			if (App.TutorialManager().IsAvatarChoicePressBlink())
			{
				// The tutorial blink reads m_avatarButton, so UpdateAvatar must have run before
				// this point.
				m_avatarButton.SetBlinking(true);
			}
			else
			{
				m_avatarButton.SetBlinking(false);
			}
		}
	}

	public void UpdateAvatar(CAvatar avatar)
	{
		if (m_avatarButton != null)
		{
			// The old button is closed before a new one is built, so the panel keeps one avatar
			// button.
			m_avatarButton.Close();
		}
		m_avatarButton = new DRADARIA_MenuButton();
		m_avatarButton.SetLayoutType(ELayoutType.LT_SIMPLE);
		m_avatarButton.setImage(App.RM().getResourceID(avatar.GetImageId()));
		m_avatarButton.setPressedImage("IDB_FRAME_SELECTED");
		m_avatarButton.setCommand((uint)EGameCommands.COMMAND_ON_CHANGE_AVATAR, null, null);
		m_avatarButton.SetCorner(0, 40 * App.Scale());
		AddToFront(m_avatarButton);
	}

	com.zenmetor.shared.ICRenderSurface m_pFactionImage;
	com.zenmetor.shared.CRectangle m_rect = new com.zenmetor.shared.CRectangle();
	DRADARIA_MenuButton m_avatarButton;
	XString m_playerInfoStr = new XString();
	XString bountiesStr = new XString();
	XString badgesStr = new XString();
	float m_scale;
}
