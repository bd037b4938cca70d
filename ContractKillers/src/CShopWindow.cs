

using com.zenmetor.shared;


using System.Xml.Serialization;


using Microsoft.Xna.Framework.Media;

#if ANDROID
using Android.Gms.Ads;
#endif

public class CShopWindow : CBaseScreen
{
	public enum ETab
	{
		TAB_CREDITS
		,TAB_WEAPONS
		,TAB_ENERGY
		,TAB_AMMO
		,TAB_MEDCITS
	};

	public static SScreenAdaptingConstant TAB_WINDOW_HEIGHT = new SScreenAdaptingConstant(440, 440, 710);
	public static SScreenAdaptingConstant ARRANGED_WINDOW_HEIGHT = new SScreenAdaptingConstant(220, 220, 550);
	public static SScreenAdaptingConstant MEDKIT_CAPTION_OUTSET_BOTTOM = new SScreenAdaptingConstant( 40, 80, -1 );

	public const int MONEY_BAR_WIDTH                = 100;
	public const int CREDITS_BAR_WIDTH              = 100;
	public const int BAR_SPACING                    = 5;
	public const int BAR_PANEL_SPACING_RIGHT        = 20;
	public const int BAR_PANEL_WIDTH                = 215;
	public const int BAR_PANEL_HEIGHT               = 30;

    private static CShopWindow m_instance = null;
	private CTabWindow m_tab;

	private ImageRes m_honeycombUp 				= new ImageRes();
	private ImageRes m_honeycombDown 				= new ImageRes();

	protected bool		m_adIsBeingShown;

#if ANDROID
	AdView m_adView = null;
#endif

	public CShopWindow()
		:
		base(false, false, true, false, true)
	{
		m_adIsBeingShown = false;

		SetTitleText( Window.ResString( "IDS_TITLE_SHOP" ) );
		m_tab = new CTabWindow(true);

		m_tab.SetRect(0,App.Height() - (int)TAB_WINDOW_HEIGHT,App.Width(),(int)TAB_WINDOW_HEIGHT, true);

		AddToFront(m_tab);
        m_honeycombUp.Create("SUR_MENU_HONEYCOMD_UP");
		m_honeycombDown.Create("SUR_MENU_HONEYCOMD_BOTTOM");
	}

    public override void Dispose()
	{
		App.SurfaceManager().ReleaseSurface("IDB_SHOP_ICOM_TAPJOY_WEAPON");
		base.Dispose();
	}

	override public void OnClosed() 
	{	
		m_adIsBeingShown = false;

#if NON_MARKET_BUILD
		WindowApp.HandleTunnelCommand (TUNNEL_CMD_HIDE_TAPJOY.MakeHash(), null, null, null);
#elif WINDOWS_IXTAREX
		WindowApp.HandleTunnelCommand (TUNNEL_CMD_HIDE_NATIVEX.MakeHash(), null, null, null);
#elif WINDOWS_PHONE
		WindowApp.HandleTunnelCommand (TUNNEL_CMD_HIDE_MICROSOFT_ADS.MakeHash(), null, null, null);
#elif ANDROID
		if ( m_adView != null)
		{
			m_adView.Pause();
			m_adView.Visibility = Android.Views.ViewStates.Invisible;
			((MainActivity)MainActivity.Instance).m_layout.RemoveView(m_adView);
			m_adView.Dispose();
			m_adView = null;
		}
#endif
	}

	public override void OnEnterForeground()
	{
		App.IAPCurrencyManager().UpdateIAPInfo(true);
	}

	public int GetTabLeft()
	{
		return m_tab.Left();
	}

	public int GetTabTop()
	{
		return m_tab.Top();
	}

	public void SetTab(CShopWindow.ETab idx)
	{
		SetTab((int)idx);
	}

	public void SetTab(int idx)
	{
		m_tab.SetCurrTab(idx, false);
	}

	public void SetTabLock(int idx, bool locked)
	{
		m_tab.SetTabLock(idx, locked);
	}

	public void UpdateTabInfo()
	{
		m_tab.UpdateInfoTab();
	}

	public void AddTab(XString caption, Window content, int outsetX)
	{
		m_tab.AddTab(caption, content, outsetX);
	}

	public void AddTab(XString caption, Window content, string surface = null, bool locked = false, int outsetX = -1)
	{
		m_tab.AddTab(caption, content, surface, locked, outsetX);
	}

	public override void AddModal(Window w)
	{
		m_adIsBeingShown = false;

#if ANDROID
		if ( m_adView != null)
		{
			m_adView.Pause();
			m_adView.Visibility = Android.Views.ViewStates.Invisible;
			((MainActivity)MainActivity.Instance).m_layout.RemoveView(m_adView);
			m_adView.Dispose();
			m_adView = null;
		}
#endif

		base.AddModal(w);
	}

	public override void Paint(ref ICGraphics2d g)
	{
		DrawTileImageHoriz( ref g, m_honeycombUp, 0, 0, Width() );
	}
}
