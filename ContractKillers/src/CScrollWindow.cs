/*
 * Lays windows out as a horizontal strip of screen-wide pages that scroll by touch drag, by flick
 * or by optional arrow buttons, with a row of dots under them marking the current page. Add wraps
 * each window in a page placed one WindowApp width to the right of the previous one. Pointer
 * events feed a PointerEventController. Each Update drains its move events to drag every page with
 * the finger, then either animates the current page's left edge to 0 (after a page change) or,
 * once the pointer is up, eases it back to 0. Page changes, reaching the last page and arrow state
 * go through SetState and are reported to the window given to SetEventListener.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using com.zenmetor.shared;
using Microsoft.Xna.Framework.Input.Touch;
public class CScrollWindow : Window{
	
	public const int	WINDOW_SPACING_X			= 10;
	public const int	WINDOW_SPACING_Y			= 10;
	
	public static SScreenAdaptingConstant PAGER_OUTSET_BOTTOM = new SScreenAdaptingConstant(7, 15, -1);
	
	/// <summary>
	/// Command ids. The arrow buttons send these ids to OnCommand, and the listener receives them
	/// through SendEventToListener.
	/// </summary>
	const uint	EVT_REACH_LAST_PAGE				= 594053606u;
	public const uint	EVENT_RELAYOUT_SCROLLBAR	= 76100034u;	// nothing sends it yet
	const uint	EVT_ON_SCROLL_LEFT_TO_RIGHT		= 141824676u;
	const uint	EVT_ON_SCROLL_RIGHT_TO_LEFT		= 4272296613u;
	const uint	EVT_ON_LEFT_BUTTON_DOWN			= 1142659624u;
	const uint	EVT_ON_RIGHT_BUTTON_DOWN		= 3033048874u;
	
	/// <summary>
	/// LEFT_TO_RIGHT slides the strip left to reveal the next page. RIGHT_TO_LEFT slides it right
	/// to reveal the previous page. NONE lets a released page ease back to 0.
	/// </summary>
	enum State
	{
		STATE_NONE		 =	0,
		STATE_RETURN_PAGE = 	1,
		STATE_LEFT_TO_RIGHT = 	2,
		STATE_RIGHT_TO_LEFT =	3
	}	
	
	int				m_moveDistX;
	State			m_state;
	int				m_currPageIdx;
	/// <summary>
	/// The x delta of the last move event; its sign chooses the direction when the pointer is
	/// released.
	/// </summary>
	int				m_lastDX;
	/// <summary>
	/// The Manhattan distance from the press point, |dx| + |dy|, taken at release.
	/// </summary>
	int				m_lastDelta;
	/// <summary>
	/// Milliseconds since the press, added up in Update and reset by POINTER_PRESSED.
	/// </summary>
	int				m_touchTime;
	/// <summary>
	/// Pixels per millisecond, clamped to the range 0..2.
	/// </summary>
	float			m_acceleration;
	PointerEventController	m_pointer = new PointerEventController();
	
	Window			m_scrollWindow;
	int				m_contentWidth;
	int				m_contentHeight;
	int				m_lastWindowX;
	int				m_lastWindowY;
	int				m_dragStartX;
	int				m_dragStartY;
	/// <summary>
	/// True while no touch is in progress; drags and releases are ignored while it is set.
	/// </summary>
	bool			m_pointerUp;
	Window			m_pager;
	/// <summary>
	/// Holds -1 after construction and after FlushPages, until UpdatePager next runs.
	/// </summary>
	int				m_currPagerPageIdx;
	bool			m_scrollArrowsEnabled;
	CImageButton	m_scrollLeftButton;
	CImageButton	m_scrollRightButton;
	Window			m_pListener;
	/// <summary>
	/// Page wrappers in left-to-right order; m_currPageIdx indexes this list.
	/// </summary>
	private CVector<Window>	m_pages = new CVector<Window>();
	
	// --------------------------------------------------------------------------
	public	CScrollWindow(bool showArrows = false):base(false)
	{
		m_lastWindowX = 0;
		m_lastWindowY = 0;
		m_pointerUp = true;
		m_currPageIdx = 0;
		m_currPagerPageIdx = -1;
		m_scrollArrowsEnabled = showArrows;
		m_pListener = null;
		
		Init(showArrows);
	}
	
	public override void Dispose()
	{
		m_pages.RemoveAllElements();
		base.Dispose();
	}
	
	void CalculateContentWidthAndHeight()
	{
		m_contentWidth = 0;
		m_contentHeight = 0;
		int i = 0;
		for(i = 0; i < m_pages.Size(); ++i)
		{
			Window window = m_pages.ElementAt(i);
			m_contentWidth += window.Width();
			m_contentHeight += window.Height();
		}
		
	}
	
	Window GetLastElement()
	{
		if(m_pages.Size() == 0)
		{
			return null;
		}
		return m_pages.ElementAt(m_pages.Size() - 1);
	}
	
	int GetContentWidth()
	{
		return m_contentWidth;	
	}
	
	/// <summary>
	/// Every page shifts by the same deltaX, so their spacing is kept and the strip moves as one.
	/// </summary>
	void MoveContents(int deltaX, int deltaY)
	{
		// go through all elements in the window and move them by deltaX/deltaY
		for(int i = 0; i < m_pages.Size(); ++i)
		{
			Window window = m_pages.ElementAt(i);
			window.SetCorner(window.Left() + deltaX, window.Top());	
			
		}
	}
	
	/// <summary>
	/// A gesture changes page only if it travelled at least half the app width or ran at 0.3 px/ms
	/// or more. Example: 150 px in 600 ms gives 0.25, so if 150 is under half the width nothing
	/// changes and Update eases the page back.
	/// </summary>
	void PointerReleased()
	{	
		Window currentPage = GetCurrPage();
		int pageCenterX = Width() / 2;

		m_acceleration = MathLib.Abs((float)m_lastDelta / (float)m_touchTime);	
		m_acceleration = MathLib.Clamp<float>(m_acceleration, 0, 2);	
		
		if(MathLib.Abs(m_lastDelta) < WindowApp.Width() / 2 && m_acceleration < 0.3f)
		{	
			return;	
		}
		
		// A negative last delta means the finger moved left, which advances to the next page.
		if(m_lastDX < 0)
		{
			ScrollLeftRight();
		}
		else if(m_lastDX > 0)
		{
			ScrollRightLeft();
		}		
	}
	
	/// <summary>
	/// On the last page this only reports EVT_REACH_LAST_PAGE. Otherwise the index moves at once,
	/// so during the animation GetCurrPage returns the target page; a second request while already
	/// animating this way is ignored.
	/// </summary>
	void ScrollLeftRight()
	{	
		if(m_currPageIdx == m_pages.Size() - 1)
		{
			SendEventToListener(EVT_REACH_LAST_PAGE);	
		}
			
		
		if(m_currPageIdx < m_pages.Size() - 1 && m_state != State.STATE_LEFT_TO_RIGHT)
		{		
			Window page = GetCurrPage();
			m_moveDistX = page.Left() - Left();
			
			++m_currPageIdx;
			Window nextpage = m_pages.ElementAt(m_currPageIdx);
			
			nextpage.SetFlags(8193);
			SetState(State.STATE_LEFT_TO_RIGHT);
			SendEventToListener(EVT_ON_SCROLL_LEFT_TO_RIGHT);	
		}
	}
	
	/// <summary>
	/// Mirrors ScrollLeftRight for the previous page, but sends no event at the first page.
	/// </summary>
	void ScrollRightLeft()
	{
		if(m_currPageIdx > 0 && m_state != State.STATE_RIGHT_TO_LEFT)
		{
			Window page = GetCurrPage();
			--m_currPageIdx;
			page = m_pages.ElementAt(m_currPageIdx);
			page.SetFlags(8193);
			SetState(State.STATE_RIGHT_TO_LEFT);
			SendEventToListener(EVT_ON_SCROLL_RIGHT_TO_LEFT);	
		}	
	}
	
	/// <summary>
	/// Returns null for an empty list or an index past the end; Update returns early on an empty
	/// list before calling it.
	/// </summary>
	Window GetCurrPage()
	{
		if(m_pages.IsEmpty() || m_currPageIdx >= m_pages.Size())
		{
			return null;	
		}
		return m_pages.ElementAt(m_currPageIdx);
	}
	
	void SetCurrPageIdx(int idx)
	{
		m_currPageIdx = idx;	
	}
	
	int GetCurrPageIdx()
	{
		return m_currPageIdx;	
	}
	
	/// <summary>
	/// Rebuilds every dot on each call, one grid column per page with a 5 px gap after all but the
	/// last, then centres the pager on this window's width.
	/// </summary>
	void UpdatePager()
	{
		m_pager.CloseChilds();

		for(int i = 0; i < m_pages.Size(); ++i)
		{
			Window pagerWindow = new ImageWindow(ImageWindow.EFillType.FT_SINGLE,
			 i == m_currPageIdx ? new ImageRes("SUR_BOUNTY_SCROLL_WINDOW_SCROLL_ON") : new ImageRes("SUR_BOUNTY_SCROLL_WINDOW_SCROLL_OFF"));
			pagerWindow.SetCellPos(i, 0, 1, 1);
			
			if(i < m_pages.Size() - 1)
			{
				pagerWindow.SetOutsetSpacing(0, 5, 0, 0);	
			}
			
			pagerWindow.SetAlign(Window.ALIGN_CENTER);
			m_pager.AddToFront(pagerWindow);
		}
		
		m_pager.SetWidthByContent();
		m_pager.SetCorner(Width() / 2 - m_pager.Width() / 2, m_pager.Top());
		m_currPagerPageIdx = m_currPageIdx;	
	}
		
	void Init(bool showArrows)
	{
		SetLayoutType(ELayoutType.LT_SIMPLE);
		m_scrollWindow = new Window(false);//without color
		AddToFront(m_scrollWindow);
		m_pager = new Window(false); //wihtout filling
		m_pager.SetLayoutType(ELayoutType.LT_SIMPLE);
		m_pager.SetWidthByContent();
		m_pager.SetHeightByContent();

		AddToFront(m_pager);
		SetFlag(Window.FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER, false);
		SetFlag(32, false);
		m_acceleration = 0;			
				
		// The arrows start hidden; Add shows them through ShowArrows once pages exist.
		if(m_scrollArrowsEnabled)
		{
			m_scrollLeftButton = new CImageButton();
			m_scrollLeftButton.AddImage("IDB_MENU_ARROW_LEFT");
			m_scrollLeftButton.SetAlign(Window.ALIGN_VEV_CENTER | Window.ALIGN_HOR_LEFT);
			m_scrollLeftButton.setCommand(EVT_ON_LEFT_BUTTON_DOWN);
			m_scrollLeftButton.Hide();
			AddToFront(m_scrollLeftButton);
			
			m_scrollRightButton = new CImageButton();
			m_scrollRightButton.AddImage("IDB_MENU_ARROW_RIGHT");
			m_scrollRightButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			m_scrollRightButton.SetAlign(Window.ALIGN_VEV_CENTER | Window.ALIGN_HOR_RIGHT);
			m_scrollRightButton.setCommand(EVT_ON_RIGHT_BUTTON_DOWN);
			m_scrollRightButton.Hide();
			AddToFront(m_scrollRightButton);
		}		
	}
	
	/// <summary>
	/// Arrows are hidden while an animation runs and come back, for the current index, only when an
	/// animation returns to NONE.
	/// </summary>
	void SetState(State state)
	{
		
		if(m_scrollArrowsEnabled && (state == State.STATE_LEFT_TO_RIGHT || state == State.STATE_RIGHT_TO_LEFT))
		{
			HideArrows();
		}
		
		if(m_scrollArrowsEnabled && state == State.STATE_NONE && 
			(m_state == State.STATE_LEFT_TO_RIGHT || m_state == State.STATE_RIGHT_TO_LEFT))
		{
			ShowArrows();
		}
		
		m_state = state;
	}
	
	void HideArrows()
	{
		if(m_scrollLeftButton != null)
		{
			m_scrollLeftButton.Hide();		
		}
		
		if(m_scrollRightButton != null)
		{
			m_scrollRightButton.Hide();	
		}
	}
	
	/// <summary>
	/// Each arrow appears only if there is a page in its direction. Example: with 3 pages at index
	/// 2, only the left arrow shows.
	/// </summary>
	void ShowArrows()
	{
		if(m_scrollLeftButton != null && m_currPageIdx > 0)
		{
			m_scrollLeftButton.Show();
		}
		
		if(m_scrollRightButton != null && m_currPageIdx < m_pages.Size() - 1)
		{
			m_scrollRightButton.Show();	
		}		
	}
	
	void SendEventToListener(uint eventId)
	{
		// The listener gets a fresh Event whose only set field is m_cmd.
		if(m_pListener != null)
		{
			Event evt = new Event();
			evt.m_cmd = eventId;
			m_pListener.OnCommand(ref evt);
		}	
	}
		
	// --------------------------------------------------------------------------
	public override void Update()
	{
		// With no pages there is nothing to move, and GetCurrPage would return null.
		if(m_pages.IsEmpty())
		{
			return;
		}
		
		int timeDiff = WindowApp.DeltaTimeMS();
		m_touchTime += timeDiff;
		
		// Pixels moved per frame while animating; for example 60 at scale 2.
		int scrollSpeed = 30 * App.Scale();
		
		m_pointer.TouchUpdate(timeDiff);
		
		PointerEventController.Event evt = new PointerEventController.Event();
		while(m_pointer.GetEvent(ref evt))
		{
			switch(evt.m_eventType)
			{
				case PointerEventController.event_type_t.EVENT_MOVE:
					m_lastDX = evt.m_delta.m_x;
					MoveContents(evt.m_delta.m_x, 0);
					break;
				case PointerEventController.event_type_t.EVENT_UP:
					// An up event ends this frame's update early, so the animation and the pager
					// wait until the next frame.
					return;
			}
		}	
			
		if(m_state == State.STATE_LEFT_TO_RIGHT)
		{
			Window page = GetCurrPage();
			// Example at speed 30: Left 100 moves to 70, then 40, then 10. At 10, moveErr is -20,
			// so the last step moves by -10 and the page lands exactly on 0.
			int moveErr = page.Left() - scrollSpeed;
			if(moveErr > 0)
			{
				MoveContents(-scrollSpeed, 0);
			}
			else//may appear that after moving page doesn't fit to Left Edge so we need to fix this here
			{
				int moveDist = page.Left();
				MoveContents(-moveDist, 0);
				
				SetState(State.STATE_NONE);	
			}
		}
		else if (m_state == State.STATE_RIGHT_TO_LEFT)
		{
			Window page = GetCurrPage();
			// The previous page starts at a negative Left and moves right by scrollSpeed until one
			// step would pass 0, then snaps to 0.
			int moveErr = page.Left() + scrollSpeed;
			if(moveErr < 0)
			{
				MoveContents(scrollSpeed, 0);
			}
			else//may appear that after moving page doesn't fit to Right Edge so we need to fix this here
			{
				int moveDist = page.Left();
				MoveContents(-moveDist, 0);
				
				SetState(State.STATE_NONE);	
			}
		}
		else if (m_pointerUp)
		{
			Window page = GetCurrPage();
			if(page.Left() < 0)
			{
				// Each step is at most |Left|, so the page cannot overshoot. Example: Left -45
				// takes +30, then +15.
				int step = (int)MathLib.Min((float)scrollSpeed, MathLib.Abs(page.Left()));
				MoveContents(step, 0);
			}
			// Left is read again after the first move, so at most one of the two branches moves
			// the page in a frame.
			if(page.Left() > 0)
			{
				int step = (int)-MathLib.Min((float)scrollSpeed, MathLib.Abs(page.Left()));
				MoveContents(step, 0);
			}
		}
		
		UpdatePager();

	}
	
	// --------------------------------------------------------------------------
	public override void OnPointerEvent(ref Event e)
	{
		switch(e.m_type)
		{
			case Event.EType.POINTER_DRAGGED:
			{
				if(m_pointerUp)
				{
					break;	
				}
				
				int currX = (int)e.ParamsUint(0);
				int currY = (int) e.ParamsUint(1);
				m_pointer.TouchMove(currX, currY);
				
				int windowDeathZone = 5;
				int touchLocaleX = GlobalToLocalX(currX);
				
				// A drag that comes within 5 px of this window's left edge counts as a release and
				// is judged by PointerReleased at once.
				if(touchLocaleX < windowDeathZone)
				{
					m_lastDelta = (int)(MathLib.Abs(e.ParamsUint(0) - m_dragStartX) + MathLib.Abs(e.ParamsUint(1) - m_dragStartY));
					m_pointerUp = true;
					PointerReleased();
					
				}
				
				break;	
			}
		
			case Event.EType.POINTER_PRESSED:
			{
				int pressedX = (int)e.ParamsUint(0);
				int pressedY = (int)e.ParamsUint(1);
				m_pointer.TouchDown(pressedX, pressedY);
				m_dragStartX = pressedX;
				m_dragStartY = pressedY;
				m_pointerUp = false;
				// Restarting the timer makes the acceleration measure only this gesture.
				m_touchTime = 0;
				break;
			}
			case Event.EType.POINTER_RELEASED:
			{
				if(m_pointerUp)
				{
					break;	
				}
				m_pointer.TouchUp();
				m_pointerUp = true;
				int endTouchX = (int)e.ParamsUint(0);
				int endTouchY = (int)e.ParamsUint(1);
				int dist = (int)(MathLib.Abs((int)(e.ParamsUint(0) - m_dragStartX)) + MathLib.Abs((int)(e.ParamsUint(1) - m_dragStartY)));
				m_lastDelta = dist;
				// Releases within 20*App.Scale() px of the press count as taps and never change
				// page.
				int deltaDist = 20 * App.Scale();
				if(dist > deltaDist)
				{
					PointerReleased();
				}
				break;
			}			
		}
	}

	public override void OnUnhandledEvent(ref Event e)
	{
		// Presses and releases that no child handled are cleared here so they go no further.
		if (e.m_type == Event.EType.POINTER_PRESSED) 
			e.Clear();
		if (e.m_type == Event.EType.POINTER_RELEASED) 
			e.Clear();
	}
	
	public override void OnCommand(ref Event e)
	{
		// The base class handles the command first; the arrow ids are then turned into page
		// changes.
		base.OnCommand(ref e);

		switch(e.m_cmd)
		{
			case EVT_ON_LEFT_BUTTON_DOWN:
				ScrollRightLeft();
				break;
			case EVT_ON_RIGHT_BUTTON_DOWN:
				ScrollLeftRight();
				break;
		}
	}
	
	// --------------------------------------------------------------------------
	public void	Add(Window window)
	{	
		int i;
		for(i = 0; i < m_pages.Size(); i++)
		{
			if(m_pages[i].IsChildExisting(window))
			{
				return;
			}
		}
		
		int left = 0;
		if(!m_pages.IsEmpty())
		{
			Window firstPage = m_pages.ElementAt(0);
			left = firstPage.Left();
		}
		Window page = new Window(false);//without filling
		page.SetLayoutType(ELayoutType.LT_SIMPLE);
		// The page has this window's width and the added window's height, at y 0 in the inner
		// scroll window.
		page.SetRect(m_pages.Size() * WindowApp.Width() + left, 0, Width(), window.Height(), true);
		page.AddToFront(window);

		m_pages.AddElement(page);
		m_scrollWindow.AddToFront(page);

		// The pager's alignment and bottom spacing are set again on every Add.
		m_pager.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		m_pager.SetAlign(Window.ALIGN_HOR_CENTER | Window.ALIGN_VEV_BOTTOM);
		m_pager.SetOutsetSpacing(0, 0, (int)PAGER_OUTSET_BOTTOM, 0);
		
		if(m_scrollArrowsEnabled)
		{
			ShowArrows();
		}		
	}
	// --------------------------------------------------------------------------
	public void FlushPages()
	{
		for(int i = 0; i < m_pages.Size(); ++i)
		{
			m_pages[i].Close();
			m_pages[i].HandleUpdate(true);

			m_pages[i].HandleUpdate(true);
		}
		
		m_pages.RemoveAllElements();
		m_currPagerPageIdx = -1;
		m_currPageIdx = 0;
		HideArrows();
	}
	// --------------------------------------------------------------------------
	public void SetEventListener(Window listener)
	{
		m_pListener = listener;	
	}
};
