/*
 * Implements a vertical or horizontal slider drawn as a track image with a thumb image; its value
 * is a progress figure in 0..1. The constructor sizes the window to the track, and
 * CalcPositionRange turns track size and padding into a pixel range along the moving axis. Paint
 * maps progress into that range, places the thumb and records its centre, which IsPointerOnSlider
 * then hit-tests. Pressing the thumb starts a drag that moves progress by pointer deltas while the
 * pointer stays on the track; pressing anywhere else jumps progress to the touched point.
 */
using com.zenmetor.shared;
using com.zenmetor.m3g;


public class CSliderControl : Window
{
    public enum ESliderType 
    {
        VERTICAL   = 0,
        HORIZONTAL = 1
    };
    
	private ICRenderSurface	        m_pImageSlider;
	private ICRenderSurface	        m_pImageTrack;

	private ImageRes                m_resSlider = new ImageRes();
	private ImageRes                m_resTrack = new ImageRes();

	private ESliderType             m_orientation;			//orientation

	private Point					m_sizeTrack = new Point();			//width and height of track
	private Point					m_sizeSlider = new Point();			//width and height of slider

	private Point					m_sliderPostion = new Point();		//center of slider

	/// <summary>
	/// Paint adds this offset into m_sliderPostion, so hit-testing sees the shifted thumb, while
	/// the progress-to-pixel mapping ignores the offset.
	/// </summary>
	private Point					m_sliderOffset = new Point();

	private int						m_fixedPosition;		//fixed direction coordinate
	private int						m_variablePositionMin;	//minimum in variable direction coordinate
	private int						m_variablePositionMax;	//maximum in variable direction coordinate
	/// <summary>
	/// Computed as max - min + 1 and forced to at least 1, so it is never zero when used as a
	/// divisor.
	/// </summary>
	private int						m_variablePositionRange;	//maximum-minimum

	/// <summary>
	/// x holds the padding at the minimum end of the track and y the padding at the maximum end.
	/// </summary>
	private Point					m_padding = new Point();			//padding in variable direction

	private float                   m_sliderProgress;		//result

	//touch
	private int						m_savedPosX;
	/// <summary>
	/// The last pointer position seen during a drag, so each drag event moves the thumb only by the
	/// change since the previous one.
	/// </summary>
	private int						m_savedPosY;
	private bool					m_bIsSliderPressed;

	public CSliderControl(ImageRes resSlider, ImageRes resTrack, ESliderType type) : base( false )
	{

		m_resSlider = resSlider;
		m_resTrack = resTrack;
		
		m_pImageSlider = m_resSlider.Surface;
		m_pImageTrack = m_resTrack.Surface;
		
		m_sizeTrack = new Point(0, 0);
		m_sizeSlider = new Point(0, 0);
		m_sliderOffset = new Point(0, 0);

		m_orientation = type;

		m_padding = new Point(0, 0);

		m_fixedPosition = 0;
		m_variablePositionMin = 0;
		m_variablePositionMax = 0;
		
		m_variablePositionRange = 0;

		m_sliderProgress = 0.0f;

		m_savedPosX = 0;
		m_savedPosY = 0;
		m_bIsSliderPressed = false;		

		uint w;
		uint h;
		
		m_pImageTrack.GetWidthAndHeight(out w, out h);
        
        m_sizeTrack.x = (int)w;
		m_sizeTrack.y = (int)h;

		// The window is exactly the track size, which gives the 0..size bounds that
		// IsPointerOnTrack tests.
		SetSize(m_sizeTrack.x, m_sizeTrack.y);
		m_pImageSlider.GetWidthAndHeight(out w, out h);
		
		m_sizeSlider.x = (int)w;
		m_sizeSlider.y = (int)h;

		// Must come after the track size is read, because the range is derived from it.
		CalcPositionRange();

	}

	
	public override void Dispose()
	{
		base.Dispose();
	}


	public void SetPadding(int paddingMin, int paddingMax)
	{
		m_padding.x = paddingMin;
		m_padding.y = paddingMax;
		// Padding changes the pixel range, so the range is recomputed at once.
		CalcPositionRange();
	}

     
	public void SetSliderOffset (int x, int y)
	{
		m_sliderOffset.x = x;
		m_sliderOffset.y = y;
	}

     
	public void Enable( bool bEnable )
	{
		SetFlag(1, bEnable );
		SetFlag(Window.FLAG_ENABLE_EVENTS, bEnable );
		SetFlag(2, bEnable );
	}

     
	public void SetProgress(float progress)
	{
        m_sliderProgress = progress;
        // Out-of-range input is clamped, for example 1.3 becomes 1 and -0.2 becomes 0.
        m_sliderProgress = MathLib.Clamp( m_sliderProgress, 0, 1.0f);
	}
	
	public float GetProgress()
	{ 
		return m_sliderProgress;
	} 
	
	public Point GetTrackSize()
	{
      return m_sizeTrack;
	}
	public Point GetSliderSize()
	{
      return m_sizeSlider;
	}
	public ICRenderSurface GetSliderSurface()
	{
      return m_pImageSlider;
	}
	public ICRenderSurface GetTrackSurface()
	{
      return m_pImageTrack;
	}
    public override void OnPointerPressed(ref Event e)
    {
		int posX = e.ParamsUint(0);
		int posY = e.ParamsUint(1);

		// The thumb box comes from the centre recorded in the last Paint; before the first paint
		// that centre is (0,0).
		if ( IsPointerOnSlider(posX, posY) )
		{
			m_bIsSliderPressed = true;
		    
			m_savedPosX = posX;
			m_savedPosY = posY;
			
		}else
		{
			//change progress by touch
			SetProgressByTouch(posX, posY);
			
		}

		e.Clear();
    } 

	    
    public override void OnPointerDragged(ref Event e)
    {	
 		int posX = e.ParamsUint(0);
		int posY = e.ParamsUint(1);

		// Moves outside the track are ignored and the saved position is not updated. Re-entering
		// the track therefore applies the whole delta from the last position seen on the track.
		if ( m_bIsSliderPressed && IsPointerOnTrack(posX, posY) )
		{
			int deltaPosX = posX - m_savedPosX;
		    int deltaPosY = posY - m_savedPosY;

			CorrectProgress(deltaPosX, deltaPosY);

			m_savedPosX = posX;
			m_savedPosY = posY;
		}
		
		e.Clear();
    }
	       
	public override void OnPointerReleased(ref Event e)
	{
		// Releasing anywhere ends the drag.
		m_bIsSliderPressed = false;
		e.Clear();
	}
	    
    public override void Paint(ref ICGraphics2d g)
    {
		//draw slider track
		DrawImage( ref g, m_pImageTrack, 0, 0, 9);

		//change coordinates from range 0-1 to current minimum-maximum 
		m_sliderProgress = MathLib.Clamp(m_sliderProgress, 0, 1.0f);

		// Horizontal track 200 wide with padding 10/10 gives min 10, max 190 and range 181.
		// Progress 0.5 gives 10 + 90.5, truncated to 100. Progress 1 gives 191, which the next
		// clamp pulls back to 190.
		int value = (int)(m_variablePositionMin + m_sliderProgress * m_variablePositionRange);
		value = MathLib.Clamp(value, m_variablePositionMin, m_variablePositionMax);

		//draw slider
		switch(m_orientation)
		{
			case ESliderType.VERTICAL:
				m_sliderPostion.x = m_fixedPosition;
				m_sliderPostion.y = value;
			break;

			case ESliderType.HORIZONTAL:
				m_sliderPostion.x = value;
				m_sliderPostion.y = m_fixedPosition;
			break;
			
			default:
				GlobalFunctions.ASSERT(false, "Unknown type of orientation");
			break;
		}

		// The offset is stored in the thumb centre, so the next IsPointerOnSlider uses the shifted
		// position.
		m_sliderPostion.x += m_sliderOffset.x;
		m_sliderPostion.y += m_sliderOffset.y;

		// Subtracting half the thumb size centres the image on the computed point.
		DrawImage( ref g, m_pImageSlider, m_sliderPostion.x - m_sizeSlider.x / 2, m_sliderPostion.y - m_sizeSlider.y / 2, 9);

    }


	

	private void CalcPositionRange()
	{
		switch(m_orientation)
		{
			case ESliderType.VERTICAL:
				 // A vertical thumb stays centred across the track's width and moves along its
				 // height.
				 m_fixedPosition = m_sizeTrack.x / 2;
				 m_variablePositionMin = m_padding.x;
				 m_variablePositionMax = m_sizeTrack.y - m_padding.y;
				 m_variablePositionRange = m_variablePositionMax - m_variablePositionMin + 1;

			break;

			case ESliderType.HORIZONTAL:
				 m_fixedPosition = m_sizeTrack.y / 2;
				 m_variablePositionMin = m_padding.x;
				 m_variablePositionMax = m_sizeTrack.x - m_padding.y;
				 m_variablePositionRange = m_variablePositionMax - m_variablePositionMin + 1;
			break;
			
			default:
				GlobalFunctions.ASSERT(false, "Unknown type of orientation");
			break;
		}

		// When padding leaves no room, for example 60 + 60 on a 100-pixel track, the range falls
		// below 1 and is forced to 1.
		if( !GlobalFunctions.CHECK(m_variablePositionRange >= 1, "Slider has too litle range" ) )
		{
			m_variablePositionRange = 1;
		}
	}


	private void SetProgressByTouch(int posX, int posY)
	{
		int value = 0;
		 
		switch(m_orientation)
		{
			case ESliderType.VERTICAL:
				 value = posY;
			break;

			case ESliderType.HORIZONTAL:
				value = posX;
				
			break;
			
			default:
				GlobalFunctions.ASSERT(false, "Unknown type of orientation");
			break;
		}

     
		if( !GlobalFunctions.CHECK(m_variablePositionRange >= 1, "Slider has too litle range" ) )
		{
			m_variablePositionRange = 1;
		} 	
		
		// With min 10 and range 181, a touch at 100 gives 90 / 181 ≈ 0.497. A touch at 5 gives a
		// negative value, which SetProgress clamps to 0.
		float progress = (float)( value - m_variablePositionMin ) / m_variablePositionRange;
		SetProgress( progress );
	}


	private void CorrectProgress(int deltaX, int deltaY)
	{
		// Converts progress back to a truncated pixel position, adds the pointer delta and
		// converts back: progress 0.5 becomes 100, a drag of +10 makes 110, and the new progress
		// is 100 / 181 ≈ 0.552.
		int value = (int)(m_variablePositionMin + m_sliderProgress * m_variablePositionRange); 

		switch(m_orientation)
		{
			case ESliderType.VERTICAL:
				 value += deltaY;
			break;

			case ESliderType.HORIZONTAL:
				value += deltaX;
				
			break;
			
			default:
				GlobalFunctions.ASSERT(false, "Unknown type of orientation");
			break;
		}

		if( !GlobalFunctions.CHECK(m_variablePositionRange >= 1, "Slider has too litle range" ) )
		{
			m_variablePositionRange = 1;
		}
		
		float progress = (float)( value - m_variablePositionMin )/ m_variablePositionRange;
		SetProgress( progress );
	}
	    
 	
	private bool IsPointerOnSlider(float x, float y)
	{
		// The box is inclusive and uses integer half-sizes, centred on the thumb position recorded
		// in the last Paint.
		Point upRightCorner = new Point( m_sliderPostion.x - m_sizeSlider.x / 2, m_sliderPostion.y - m_sizeSlider.y / 2);
		Point downLeftCorner = new Point( m_sliderPostion.x + m_sizeSlider.x / 2, m_sliderPostion.y + m_sizeSlider.y / 2);

	   if( x >= upRightCorner.x && x <= downLeftCorner.x && y >= upRightCorner.y && y <= downLeftCorner.y)
	   {
	     return true;
       }
	   return false;
	}
	
	private bool IsPointerOnTrack(float x, float y)
	{
		// Bounds are inclusive at both ends, from 0 to the track size.
		if( x >= 0 && x <= m_sizeTrack.x && y >= 0 && y <= m_sizeTrack.y)
	   {
	     return true;
       }
	   return false;
	}
}
