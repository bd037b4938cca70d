/*
 * A window that fills an inset rectangle with a solid color, frames it with border and corner
 * images, and acts as a tappable button. When a nonzero command is set, pointer events are
 * consumed, and a release that lands within 10 pixels of the press on both axes posts that command
 * through WindowApp.HandleEvent with this window's ID.
 */
using com.zenmetor.shared;

public class CDH_ItemSurfaceWidget : Window {
	
	public CDH_ItemSurfaceWidget() : base( false ){
		m_command = 0;			
		
		m_colorBG = new Color_A8R8G8B8( 0xff003030 );
		
		m_imgBorderLeft.Create( "SUR_ITEM_SIDE_LEFT" );
		m_imgBorderRight.Create( "SUR_ITEM_SIDE_RIGHT" );
		m_imgBorderTop.Create( "SUR_ITEM_SIDE_TOP" );
		m_imgBorderBottom.Create( "SUR_ITEM_SIDE_BOTTOM" );
		m_imgCornerLeftTop.Create( "SUR_ITEM_CORNER_LEFT_TOP" );
		m_imgCornerRightTop.Create( "SUR_ITEM_CORNER_RIGHT_TOP" );
		m_imgCornerLeftBottom.Create( "SUR_ITEM_CORNER_LEFT_BOTTOM" );
		m_imgCornerRightBottom.Create( "SUR_ITEM_CORNER_RIGHT_BOTTOM" );
		m_imgInner.Create( "SUR_ITEM_INNER" );
		
		// Uses the top border's height and the left border's width as the inset spacing.
		SetInsetSpacing(ImageHeight(m_imgBorderTop), ImageWidth(m_imgBorderLeft));
	}
	
    public static int BG_OFFSET = 7;
	
	public void setCommand( int command ){
		m_command = command;
	}
	
	public override void Paint( ref ICGraphics2d g ){

		// Paint the background
		CRectangle rect;
		// Shrinks the fill by BG_OFFSET on every side; a 100x60 widget fills 86x46 starting at
		// (7,7).
		rect = new CRectangle(BG_OFFSET, BG_OFFSET, Width() - (BG_OFFSET<<1), Height() - (BG_OFFSET<<1));
		CDrawUtil.FillRect(rect, m_colorBG.color);
		
		// Paint the border
		DrawBorderFillRect(ref g, m_imgBorderLeft, 
			m_imgCornerLeftTop, m_imgBorderTop, m_imgCornerRightTop, 
			m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, 
			m_imgCornerLeftBottom, (ImageRes)null, 0, 0, Width(), Height());
	}
	
	public override void OnPointerEvent( ref Event e ){
		
		switch( e.m_type ){
		case Event.EType.POINTER_PRESSED:
			{
				// With a zero command the widget is inert, and pointer events are left uncleared.
				if( m_command != 0 ){
					m_dragX = e.ParamsUint(0);
					m_dragY = e.ParamsUint(1);
					
					e.Clear();
				}	
			}
			break;
		case Event.EType.POINTER_DRAGGED:
			{
				if( m_command != 0 ){
					e.Clear();
				}
			}
			break;
		case Event.EType.POINTER_RELEASED:
			{
				if( m_command != 0 ){
					int dx = CMath.Abs(m_dragX - e.ParamsUint(0));
					int dy = CMath.Abs(m_dragY - e.ParamsUint(1));
					
					// Movement from press to release under 10 pixels on both axes counts as a tap;
					// a move of 3 and 12 pixels counts as a drag and sends nothing.
					if( dx < 10 && dy < 10 ){
						WindowApp.HandleEvent(Event.EType.COMMAND, (uint)m_command, getWindowID(), null , null );
					}
				}
			}
			break;
		}
	}
	
	public void setBackgroundColor( Color_A8R8G8B8 color ) { m_colorBG = color; }
	
	
	// Image resources
	private ImageRes m_imgBorderLeft = new ImageRes();
	private ImageRes m_imgBorderRight = new ImageRes();
	private ImageRes m_imgBorderTop = new ImageRes();
	private ImageRes m_imgBorderBottom = new ImageRes();
	
	private ImageRes m_imgCornerLeftTop = new ImageRes();
	private ImageRes m_imgCornerRightTop = new ImageRes();
	private ImageRes m_imgCornerLeftBottom = new ImageRes();
	private ImageRes m_imgCornerRightBottom = new ImageRes();
	
	// inner
	private ImageRes m_imgInner = new ImageRes();
	
	private Color_A8R8G8B8 m_colorBG = new Color_A8R8G8B8();
	
	private int m_command;
    private int m_dragX;
    private int m_dragY;

}
