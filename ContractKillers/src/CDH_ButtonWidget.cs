/*
 * Implements a clickable button window that sends a command when pressed. The constructors and
 * setters only store settings: background image ID, text, font, alignment, offset, width and
 * command. Init later turns those settings into child windows inside an inner container, so any
 * setter must run before Init to take effect. The child windows are a background image, an
 * optional text window and a disabled overlay. SetType applies preset image, text and command
 * bundles. SetEnable toggles the overlay. A pointer press tunnels m_command together with this
 * window's ID through WindowApp.
 */
using System;
using System.Text;
using com.zenmetor.shared;

//POPUPS//

public class CDH_ButtonWidget : Window
{
	public static int FONT_BUTTON_DEFAULT = 5;
	private static int OUTSET_GAP = 4;

	public enum button_type_t
	{
		BUTTON_TYPE_CUSTOM,
		BUTTON_TYPE_BUY,
		BUTTON_TYPE_INFO
	}

	private Window m_container;
	private TextWindow m_textWindow;
	private int m_fontID;
	private string m_imageID;
	/// <summary>
	/// Command ID sent on a press; init never sets it, so it stays 0 unless setCommand or SetType
	/// assigns one.
	/// </summary>
	private uint m_command;
	private int m_textAlign;
	private int m_textOffset;
	/// <summary>
	/// Zero makes Init size the text window to its content; any other value is passed as the
	/// desired width.
	/// </summary>
	private int m_textWidth;
	private bool m_enable;

	private XString m_text = new XString();

	private HorizImageWindow m_disabledImage;

	public CDH_ButtonWidget() : base(false)
	{
		init("", FONT_BUTTON_DEFAULT, "SUR_BUTTON_TILE");
	}
	public CDH_ButtonWidget( string imageID ) : base( false )
	{
		init( "", FONT_BUTTON_DEFAULT, imageID );
	}
	public CDH_ButtonWidget( XString text, int fontID ) : base(false)
	{
		init(text, fontID, null);
	}
	public void setFont( int fontID )
	{
		m_fontID = fontID;
	}
	public void setText( XString text )
	{
		m_text = text;
	}
	public void setCommand( uint command)
	{
		m_command = command;
	}
	public void setText( string textID )
	{
		// The string overload treats its argument as a string ID and resolves it through
		// CUtility.GetString before storing it; SetType's "+" also goes through this lookup.
		setText( (XString)CUtility.GetString( textID ).ToString() );
	}
	public void setImage( string imageID )
	{
		m_imageID = imageID;
	}
	public void setTextAlign( int align)
	{
		m_textAlign = align;
	}
	public void setTextWidth( int width )
	{
		m_textWidth = width;
	}
	public void setTextWidthByString( XString str )
	{
		// Measures with the font held in m_fontID at call time, so call setFont first when
		// changing both.
		setTextWidth( CFontMgr.GetInstance().GetFont( m_fontID ).MeasureTextWidth( str ) );
	}
	public void setTextOffset( int textOffset )
	{
		m_textOffset = textOffset;
	}
	public void setContainerAlign( int align )
	{
		// Needs m_container, so it is only usable after init has created the container.
		m_container.SetAlign(align);
	}
	public void SetEnable( bool enable )
	{
		SetFlag( 8194, enable );
		// The overlay's flag 1 is set while disabled and cleared while enabled, the reverse of the
		// button's own flag.
		if( m_disabledImage != null )
		{
			m_disabledImage.SetFlag( 1, !enable );
		}
	}
	public void SetType( button_type_t type )
	{
		switch( (button_type_t)type )
		{
			// BUTTON_TYPE_CUSTOM reaches this default and returns, leaving image, text and command
			// as they are.
			default:
				return;
			case button_type_t.BUTTON_TYPE_BUY:
				setImage( "SUR_BUTTON_GREEN_TILE" );
				setText( "+" );
				setCommand( 1913978637 );
				break;
			case button_type_t.BUTTON_TYPE_INFO:
				setImage( "SUR_BUTTON_BLUE_TILE" );
				setText( ResString( "IDS_BTN_INFO" ) );
				setCommand( GlobalEventIds.EventId_InputLeft );
				break;
		}
	}

	protected void init( XString text, int fontID, string imageID )
	{
		setText(text);
		m_fontID = fontID;
		setImage(imageID);
		SetType( button_type_t.BUTTON_TYPE_CUSTOM );

		// The container is created before setContainerAlign below, which calls into it.
		m_container = new Window(false);
		AddToFront(m_container);

		setTextAlign(36);
		setTextOffset(0);
		setContainerAlign(36);
		setTextWidth(0);
		m_textWindow = null;
		m_disabledImage = null;

		m_disabledImage = new HorizImageWindow(new ImageRes("SUR_BUTTON_DISABLED_LEFT"),
			new ImageRes("SUR_BUTTON_DISABLED_TILE"),
			new ImageRes("SUR_BUTTON_DISABLED_RIGHT"), false);
		// Starts with flag 1 cleared, matching the enabled state that SetEnable(true) also
		// produces.
		m_disabledImage.ClearFlags( 1 );
	}
	public override void Init()
	{
		base.Init();
		
		// Text padding is m_textOffset plus the left cap width; for example, an offset of 2 and a
		// 10-pixel left cap give 12.
		int leftPadding = m_textOffset;
		if( m_imageID == "SUR_BUTTON_TILE" )
		{
			ImageRes left = new ImageRes("SUR_BUTTON_LEFT");
			HorizImageWindow container = new HorizImageWindow(left, new ImageRes("SUR_BUTTON_TILE"), new ImageRes("SUR_BUTTON_RIGHT"), false);
			leftPadding += ImageWidth(left);
			m_container.AddToFront(container);
		}
		else if( m_imageID == "SUR_BUTTON_GREEN_TILE" )
		{
			ImageRes left = new ImageRes("SUR_BUTTON_GREEN_LEFT");
			HorizImageWindow container = new HorizImageWindow(left, new ImageRes("SUR_BUTTON_GREEN_TILE"), new ImageRes("SUR_BUTTON_GREEN_RIGHT"), false);
			leftPadding += ImageWidth(left);
			m_container.AddToFront(container);
		}
		else if( m_imageID == "SUR_BUTTON_BLUE_TILE" )
		{
			ImageRes left = new ImageRes("SUR_BUTTON_BLUE_LEFT");
			HorizImageWindow container = new HorizImageWindow(left, new ImageRes("SUR_BUTTON_BLUE_TILE"), new ImageRes("SUR_BUTTON_BLUE_RIGHT"), false);
			leftPadding += ImageWidth(left);
			m_container.AddToFront(container);
		}
		else if( m_imageID != null )
		{
			// Any other non-null ID becomes one unstretched image; a null ID, as from the
			// text-and-font constructor, adds no background.
			m_container.AddToFront(new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes(m_imageID)));
		}

		// A text window is only built for non-empty text, so m_textWindow stays null otherwise.
		if( m_text != "" )
		{
			m_textWindow = new TextWindow(m_text, CFontMgr.GetInstance().GetFont(m_fontID) );
			m_textWindow.SetAlign(m_textAlign);
			if( m_textWidth == 0 )
			{
				m_textWindow.SetWidthByContent(0, 0);
			}
			else
			{
				m_textWindow.SetDesiredWidth(m_textWidth);
			}
			m_textWindow.SetHeightByContent(0, 0);
			m_textWindow.SetOutsetSpacing(0, leftPadding);
			m_container.AddToFront(m_textWindow);
		}				
		// The disabled overlay is added after the background and text.
		m_container.AddToFront(m_disabledImage);

		// The container is sized to its children first, then the button to the container.
		m_container.SetWidthByContent(0, 0);
		m_container.SetHeightByContent(0, 0);
		SetWidthByContent(0, 0);
		SetHeightByContent(0, 0);
	}
	public override void OnPointerEvent( ref Event e )
	{
		Event.EType t = e.m_type;
		switch ( t )
		{
			case Event.EType.POINTER_PRESSED:
			{
				// Only a press is handled; it forwards m_command as a tunnel command and clears
				// the event so it goes no further.
				WindowApp.HandleEvent(Event.EType.TUNNEL_COMMAND, m_command, getWindowID(), null, null);
				e.Clear();
				break;
			}
		}
	}
	public override void SetRect(int p_x, int p_y, int p_width, int p_height, Boolean forceLayout = false)
	{
		base.SetRect(p_x, p_y, p_width, p_height, forceLayout);
	}
}
