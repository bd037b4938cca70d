
using com.zenmetor.shared;

using System.Xml.Serialization;




#if ANDROID

using Android.Gms.Games;
#endif


public class CBeforeTargettingDialog : CDialogWindow
{
	private object m_pAvatarData;
	private uint m_avatarDataSize;
	private bool m_avatarRequested;
	private CNGSRemoteUser m_pUser;
	private CFriendAvatarWindow m_avatarWindow;

	public CBeforeTargettingDialog(CStrWChar uid) :
	base(true)
	{
		m_avatarRequested = false;

		m_avatarWindow = new CFriendAvatarWindow(uid);
		m_avatarWindow.SetLayoutType(ELayoutType.LT_ALIGN);
		m_avatarWindow.SetAlign(9);
		m_avatarWindow.SetDesiredWidth((int)new SScreenAdaptingConstant(50, 100, -1));
		m_avatarWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(50, 100, -1));
		m_avatarWindow.SetOutsetSpacing((int)new SScreenAdaptingConstant(75, 132, -1), 0, 0, (int)new SScreenAdaptingConstant(90, 144, -1));
		m_avatarWindow.setDebugBorders(true);
		m_avatarWindow.SetDefaultImage("IDB_TARGETTING_DEFAULT_AVATAR");
		AddToFront(m_avatarWindow);
	}

	public CBeforeTargettingDialog(int userId) :
		base(true)
	{
		m_avatarRequested = false;
		m_avatarWindow = new CFriendAvatarWindow( userId );
		m_avatarWindow.SetLayoutType(ELayoutType.LT_ALIGN);
		m_avatarWindow.SetAlign(9);
		m_avatarWindow.SetDesiredWidth((int)new SScreenAdaptingConstant(50, 100, -1));
		m_avatarWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(50, 100, -1));
		m_avatarWindow.SetOutsetSpacing((int)new SScreenAdaptingConstant(75, 132, -1), 0, 0, (int)new SScreenAdaptingConstant(90, 144, -1));
		m_avatarWindow.setDebugBorders( true );
		m_avatarWindow.SetDefaultImage("IDB_TARGETTING_DEFAULT_AVATAR");
		AddToFront(m_avatarWindow);
	}

	public override void Update()
	{
		if( m_avatarRequested )
		{
			CStrWChar friendId = m_pUser.GetIDForSocialNetwork( eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE );
			CNGSSocialInterface pSocialNetwork = CNGS_Platform.GetInstance().getSocialInterface( 6 );
		
			pSocialNetwork.getFriendPicWithID(friendId, out m_pAvatarData, out m_avatarDataSize);
			if( m_avatarDataSize > 0 || m_pAvatarData != null ) 
			{
				ICRenderSurface image = App.SurfaceManager().CreateSurface( (byte[])m_pAvatarData, m_avatarDataSize, 0xB7178678, 64, 64 );
				SetExtraImage( image );
				m_avatarRequested = false;
			}
		}
	}
	
	public override void SetMessageText( XString text, CFont pFont = null ) 
	{
		base.SetMessageText( text, pFont );
		m_messageTextWindow.SetDesiredHeight( (int)new SScreenAdaptingConstant(80, 130, -1) );
		m_messageTextWindow.SetOutsetSpacing( 0, 0, 0, (int)new SScreenAdaptingConstant(25, 50, -1) );
		m_messageTextWindow.setDebugBorders(true);
	}
}
