/*
 * Shows a message panel with a scrollable text area, a vertical scrollbar and a single OK button,
 * and forwards one caller-chosen command when it is dismissed. The constructor builds the whole
 * layout, so SetMessageText can be called right after construction. SetCommand stores the value
 * that OnCommand tunnels to the application before closing. If SetCommand is never called, the
 * tunnelled value is the default zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using com.zenmetor.shared;
using System.Xml.Serialization;



public class CImportantDialog: CBloodWindow
{
	private const uint OK_CLOSE_BUTTON_PRESSED = 534625896u;
	private const uint CANCEL_BUTTON_PRESSED = 2535475076u;

	private TextWindow m_pTextWindow = null;
	private CImageButton m_pMainButton = null;
	/// <summary>
	/// Command tunnelled on dismissal; set through SetCommand.
	/// </summary>
	private uint m_command;

	private void CreateInteface()
	{
		Window w = new Window( false );
		w.SetPercentHeight(80);
		
		// The scrolling container sits in column 0, and the scrollbar built for it sits in column
		// 1 of the same row.
		ScrollingContainer sc = new ScrollingContainer();
		sc.SetCellPos( 0, 0, 1, 1 );
		sc.SetOutsetSpacing( 10, 10, 10, 10 );
		sc.SetPercentWidth(100);
		sc.SetPercentHeight(100);

		m_pTextWindow = new TextWindow( CFontMgr.GetInstance().GetFont( eGameFont.FONT_ITEMS_22_WHITE ) );
		m_pTextWindow.SetPercentWidth(100);
		m_pTextWindow.SetLayoutType( ELayoutType.LT_SIMPLE );
		sc.AddToFront( m_pTextWindow );
		
		w.AddToFront( sc );		
		
		
		VertScrollerSimpleRed verSc = new VertScrollerSimpleRed( sc );
		verSc.SetCellPos( 1, 0, 1, 1 );
		verSc.SetOutsetSpacing( 3, 5, 3, 4 );
		w.AddToFront( verSc );
		
		GetContentWindow().AddToFront( w, 0, 0 );

		Window wr1 = CreateButton( ResString("IDS_SK_OK") );
		wr1.SetAlign( CENTER | BOTTOM );
		// The button row goes in row 1, under the 80%-high text area.
		GetContentWindow().AddToFront( wr1, 0, 1 );
	}

	private Window CreateButton( XString caption )
	{
		Window w = new Window( false );
		
		m_pMainButton = new CImageButton();
		m_pMainButton.AddImage( "IDB_SHOP_MONEY_BUTTON", 0, 0 );
		m_pMainButton.SetLayoutType( ELayoutType.LT_ALIGN );
		m_pMainButton.SetAlign( CENTER | TOP );
		m_pMainButton.SetText( caption, CENTER | TOP, null, 0, 0 );
		m_pMainButton.SetOutsetSpacing( 0, 0, (int)new SScreenAdaptingConstant(10, 20, -1), 0);
		// The only command this button sends; OnCommand treats it the same as cancel.
		m_pMainButton.setCommand( OK_CLOSE_BUTTON_PRESSED, null, null, null );
		w.AddToFront( m_pMainButton );

		return w;
	}

	public override void OnCommand(ref Event e)
	{
		switch( e.m_cmd )
		{
			case OK_CLOSE_BUTTON_PRESSED:
			case CANCEL_BUTTON_PRESSED:
				// Tunnels the stored command first, then closes, for both the OK and the cancel
				// value.
				WindowApp.HandleTunnelCommand( m_command, null, null, null );
				Close();
				break;			
		};
	}

	public CImportantDialog()
	{		
		SetLayoutType( ELayoutType.LT_ALIGN );
		SetAlign( Window.CENTER | Window.TOP );
        CreateInteface();	
	}	

	/// <summary>
	/// Relies on the text window that CreateInteface built in the constructor.
	/// </summary>
	public void SetMessageText( XString messageText )
	{
		m_pTextWindow.SetText( messageText );
	}

	public void SetCommand( uint command )
	{
		m_command = command;
	}

}
