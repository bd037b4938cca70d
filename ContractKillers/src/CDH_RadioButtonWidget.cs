/*
 * Builds a clickable radio button from a state image in column 0 and a text label in column 1.
 * When pressed, it selects itself, plays a click sound and sends a command to its parent window.
 * The constructor loads both images, Init builds the child windows and SetValue swaps the image,
 * so Init must run before SetValue or any press.
 */
using System;

public class CDH_RadioButtonWidget : Window
{
	private static int DEFAULT_CIRCLES_GAP = 0;	//circles gap: default value

	private bool m_bBigCircles;						//big circles
	private int m_circles_gap;						//circles gap

	private ImageWindow m_Image;

	private ImageRes emptyImage;
	private ImageRes solidImage;

	public CDH_RadioButtonWidget() : base(false)
	{
		m_circles_gap = DEFAULT_CIRCLES_GAP;
		m_bBigCircles = true;
		
		// The size choice is made here from m_bBigCircles, so calling setBigCircles after
		// construction does not change the loaded images.
		String[] RADIO_IMAGE={"SUR_RADIO_BUTTON_OFF","SUR_RADIO_BUTTON_ON"};
		String[] BIG_RADIO_IMAGE={"SUR_RADIO_BUTTON_OFF","SUR_RADIO_BUTTON_ON"};

		emptyImage = new ImageRes((m_bBigCircles) ? BIG_RADIO_IMAGE[0] : RADIO_IMAGE[0]);
		solidImage = new ImageRes((m_bBigCircles) ? BIG_RADIO_IMAGE[1] : RADIO_IMAGE[1]);
	}

	public virtual void Init( bool value, XString text, eGameFont fontID )
	{
		m_Image = new ImageWindow();
		m_Image.SetImage(emptyImage);
		m_Image.SetDesiredWidth( ImageWidth(emptyImage) );
		m_Image.SetDesiredHeight( ImageHeight(emptyImage) );
		m_Image.SetAlign(1);
		m_Image.SetCellPos(0, 0, 1, 1);
		m_Image.SetOutsetSpacing( 0, 0, 15, 0 );
		AddToFront(m_Image);
		
		SetValue( value );
		
		TextWindow m_Text = new TextWindow( text,CFontMgr.GetInstance().GetFont(fontID) );
		m_Text.SetAlign(1);
		m_Text.SetCellPos(1, 0, 1, 1);
		AddToFront(m_Text);
	}

	public virtual void SetValue( bool value )
	{
		m_Image.SetImage( value ? solidImage : emptyImage );
	}
	
	public void setGap(int value)
	{
		this.m_circles_gap = value;
	}
	
	public void setBigCircles(bool bigCircles)
	{
		this.m_bBigCircles = bigCircles;
	}

	public override void OnPointerEvent( ref Event e )
	{
		Event.EType type = e.m_type;

		if ( type == Event.EType.POINTER_PRESSED ) 
		{
			// A press only ever selects. The widget never clears itself, so deselecting is left to
			// a call to SetValue(false), and e.Clear stops further handling of the press.
			SetValue( true );
			
			App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON",false,false);
			Parent().HandleEvent(Event.EType.COMMAND, GlobalEventIds.EventId_InputAction, getWindowID(), null, null);
			e.Clear();
		}
	}
}
