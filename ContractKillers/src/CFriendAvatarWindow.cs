
using com.zenmetor.shared;

using System.Xml.Serialization;




#if ANDROID

using System.Reflection.Emit;
#endif

public class CFriendAvatarWindow : Window
{
	private uint m_avatarDataSize;
	private bool m_avatarRequested;
	private bool m_avatarDownloaded;
	private bool m_showBorder;

	private CNGSRemoteUser m_pUser;
	private ImageWindow m_pImageWindow;
	private ImageWindow m_pBorder;
	private Window m_pWaitWindow;
	
	private string m_currImageResourceId;
	
	private void UpdateImage(ICRenderSurface image)
	{
		m_pImageWindow.SetImage( image );
	}

	private void ReleaseCurrImage()
	{	
		if( m_currImageResourceId != null )
		{
			App.SurfaceManager().ReleaseSurface( m_currImageResourceId );		
		}
	}

	private void Init( CStrWChar uid )
	{
		m_uid = uid;

		m_pUser = null;
		m_avatarRequested = false;

		m_currImageResourceId = null;

		m_avatarDownloaded = false;

		m_showBorder = false;

		// Horizontal container.
		Window hContainerWindow = new Window( false ); 
		hContainerWindow.SetLayoutType( ELayoutType.LT_ALIGN );
		hContainerWindow.SetAlign( 36 );
		hContainerWindow.SetHeightByContent();
		hContainerWindow.SetWidthByContent();
		AddToFront( hContainerWindow );

				m_pBorder = new ImageWindow();
				m_pBorder.SetFillType(ImageWindow.EFillType.FT_SINGLE);
				m_pBorder.SetImageById( "IDB_BOUNTY_MENU_FRIEND_USER_PIC" );
				m_pBorder. Hide();
				hContainerWindow.AddToFront(m_pBorder);

					m_pImageWindow = new ImageWindow();
					m_pImageWindow.SetLayoutType(ELayoutType.LT_ALIGN);
					m_pImageWindow.SetAlign(9);
					hContainerWindow.AddToFront(m_pImageWindow);
		//end of Horizontal container window

		m_pWaitWindow = new CWaitWindow();
		AddToFront( m_pWaitWindow );

		if( m_uid.GetLength() > 0 )
		{
			CNGSSocialInterface pSocialNetwork = CNGS_Platform.GetInstance().getSocialInterface( 6 );
		
			object pAvatarData = null;
			pSocialNetwork.getFriendPicWithID(uid, out pAvatarData, out m_avatarDataSize);
			if( m_avatarDataSize <= 0 || pAvatarData == null ) 
			{
				// try to request startup user avatar
				CStrWChar avatarSize = new CStrWChar("square");	  // Don't need imageURL
				pSocialNetwork.requestFriendPicWithID(uid, avatarSize);
				m_avatarRequested = true;
			}
			else
			{
				ICRenderSurface image = App.SurfaceManager().CreateSurface((byte[])pAvatarData, m_avatarDataSize, 0xB7178678, 64, 64 );
			
				m_pImageWindow.SetScale(FLAG_CLR_CANCEL_DIALOG, FLAG_CLR_CANCEL_DIALOG);
				UpdateImage( image );
				m_avatarRequested = false;
				m_avatarDownloaded = true;
				m_pWaitWindow.Close();
				
				if(m_showBorder)
				{
					m_pImageWindow.SetOutsetSpacing((int)new SScreenAdaptingConstant(10, 20, -1), 0, 0, (int)new SScreenAdaptingConstant(10, 20, -1));
					m_pBorder.Show();
				}
			}
		}
		else
		{
			StopLoadAvatarImpl();
		}	
	}

	private void StopLoadAvatarImpl()
	{
		m_avatarRequested = false;
		m_avatarDownloaded = false;
		if( m_pWaitWindow != null )
			m_pWaitWindow.Close();
	}

	private CStrWChar m_uid = new CStrWChar();

	public CFriendAvatarWindow(int userId) :
		base(false)
	{
		CStrWChar uid = new CStrWChar();

		if( userId > 0 )
		{
			// our friend
			m_pUser = CNGS.GetInstance().GetLocalUser().getFriendList().findRemoteUserByID( userId );
			if( m_pUser == null )
			{
				Init( uid );
				return;
			}
		
			uid = m_pUser.GetIDForSocialNetwork( eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE );
		}
		
		Init( uid );
	}

	public CFriendAvatarWindow( CStrWChar uid ) :
		base(false)
	{
		Init( uid );
	}
	
	public override void Dispose()
	{	
		ReleaseCurrImage();
		base.Dispose();
	}

	public void SetDefaultImage( string imageId )
	{
		ReleaseCurrImage();

		m_currImageResourceId = imageId;	
		ICRenderSurface surf = App.SurfaceManager().CreateSurface( imageId, true );
		SetDesiredWidth( Window.ImageWidth( surf ) );
		SetDesiredHeight( Window.ImageHeight( surf ) );

		if( !m_avatarDownloaded )
			UpdateImage( surf );
	}
	
	public void ShowBorder()
	{
		m_showBorder = true;

		if( !m_avatarRequested && m_avatarDownloaded )
		{
			m_pImageWindow.SetOutsetSpacing((int)new SScreenAdaptingConstant(10, 20, -1), 0, 0, (int)new SScreenAdaptingConstant(10, 20, -1));
			m_pBorder.Show();
		}
	}

	public override void Update()
	{
		if( m_avatarRequested )
		{
			CNGSSocialInterface pSocialNetwork = CNGS_Platform.GetInstance().getSocialInterface( 6 );
		
			object pAvatarData = null;
			pSocialNetwork.getFriendPicWithID(m_uid, out pAvatarData, out m_avatarDataSize);
			if( m_avatarDataSize > 0 || pAvatarData != null ) 
			{
				ICRenderSurface image = App.SurfaceManager().CreateSurface( (byte[])pAvatarData, m_avatarDataSize, 0xB7178678, 64, 64 );
			
				m_pImageWindow.SetScale(FLAG_CLR_CANCEL_DIALOG, FLAG_CLR_CANCEL_DIALOG);
				UpdateImage( image );
				m_avatarRequested = false;
				m_avatarDownloaded = true;
				m_pWaitWindow.Close();
                
				if(m_showBorder)
				{
					m_pImageWindow.SetOutsetSpacing((int)new SScreenAdaptingConstant(10, 20, -1), 0, 0, (int)new SScreenAdaptingConstant(10, 20, -1));
					m_pBorder.Show();
				}
			}
			else
			{
				StopLoadAvatarImpl();
			}
		}
	}
	
	
}
