/*
 * Manages a horizontal strip of tabs spanning the screen width, each tab owning a child window
 * that is shown only while that tab is current. AddTab hides the new window, splits the screen
 * width equally among all tabs and rebuilds a four-point hit polygon for every tab. A pointer
 * press is tested against those polygons and selects the matching unlocked tab through SetCurrTab,
 * which hides the previous window and fades the new one in. Paint draws nothing until a tab has
 * been made current, so SetCurrTab must follow the AddTab calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using com.zenmetor.shared;

public class DRADARIA_TabPanel : Window
{

	public const int START_TAB = 0;

	private const int TAB_SHOW_FLAGS = 8257;
	private const int TAB_HIDE_FLAGS = 536879169;

	public enum TabTextAlign 
{
      TEXT_ALIGN_LEFT = 0, 
      TEXT_ALIGN_RIGHT = 1,
      TEXT_ALIGN_CENTER = 2
};


	/// <summary>
	/// Even-odd ray casting: for each edge (j is the previous vertex of i), c flips when a
	/// horizontal ray from (x, y) to the right crosses it. The half-open test on y counts a shared
	/// vertex once and skips horizontal edges, so the division never has a zero denominator. For a
	/// unit square and point (0.5, 0.5), only the left edge crosses, giving true.
	/// </summary>
	public static bool pnpoly(int  npol, float[] xp, float[] yp, float x, float y)
	{
	  bool c = false;
	  for (int i = 0, j = npol-1; i < npol; j = i++)
		if ((((yp[i] <= y) && (y < yp[j])) ||
			 ((yp[j] <= y) && (y < yp[i]))) &&
			(x > (xp[j] - xp[i]) * (y - yp[i]) / (yp[j] - yp[i]) + xp[i]))
		 c = !c;
	  return c;
	}
  
	
    /// <summary>
    /// One registered tab: its content window, localized caption, caption alignment and a lock that
    /// stops presses from selecting it.
    /// </summary>
    private class TTab
    {
        public Window m_window;
        public XString m_text = new XString();
        public TabTextAlign m_align;
        public bool locked;
    };

	private class TPoint
	{
	    public int x;
		public int y;
	};

	private class TPoly
	{
	    public float x;
		public float y;
	};

	/// <summary>
	/// The strip height comes from the tile image height, and the side width from the left inactive
	/// image. The tab width stays 0 until the first AddTab. An index of -1 means no tab is current.
	/// </summary>
	public DRADARIA_TabPanel():base(false)
	{
		m_tabBackground = App.SurfaceManager().CreateSurface("IDB_HUD_TAB_TILE", true);
		m_inactiveTabBackground = App.SurfaceManager().CreateSurface("IDB_HUD_TAB_OFF", true);
		m_inactiveTabLeft = App.SurfaceManager().CreateSurface("IDB_HUD_TAB_OFF_LEFT", true);
		m_inactiveTabRight = App.SurfaceManager().CreateSurface("IDB_HUD_TAB_OFF_RIGHT", true);
		
	    UInt32 imageWidth = 0;
		UInt32 imageHeight = 0;
	
	    m_tabBackground.GetWidthAndHeight(out imageWidth, out imageHeight);
		m_tabHeight = (int)imageHeight;
		m_tabWidth = 0;

		UnitValue val = new UnitValue();

		m_inactiveTabLeft.GetWidthAndHeight(out imageWidth, out imageHeight);
		m_sideImageWidth = (int)imageWidth;

		m_currTabIdx = -1;
	}

    public int GetCurrentTabId()
    {
        return m_currTabIdx;
    }

    public int GetHeight()
    {
        return m_tabHeight;
    }

	/// <summary>
	/// Each tab gets WindowApp.Width() / tab count using integer division, so the width shrinks as
	/// tabs are added. That is why every polygon is rebuilt. For example, with width 800, 3 tabs,
	/// side 20 and i = 1, the slanted polygon is (246,0), (266,h), (512,h), (532,0). Only the last
	/// tab's top-right corner extends by a further side width.
	/// </summary>
	public void AddTab( Window tab, string textId, TabTextAlign align = TabTextAlign.TEXT_ALIGN_CENTER )
	{
	    TTab tabWithText = new TTab();
		
		tabWithText.m_window = tab;
		tabWithText.m_text = (XString)CUtility.GetString(textId);
		tabWithText.locked = false;
		tabWithText.m_align = align;
		tab.ClearFlags(TAB_SHOW_FLAGS);


		m_Tabs.AddElement(tabWithText);
		
		m_tabWidth = WindowApp.Width() / m_Tabs.Size();

		AddToFront(tab);

		DGHelper.SAFE_DELETE_VECTOR(ref m_tabPoints);
		for (int i = 0; i < m_Tabs.Size(); ++i)
		{
				TPoint[] polypoints = new TPoint[4];
				for (int p = 0; p < polypoints.Length; ++p)
					polypoints[p] = new TPoint();
				polypoints[0].x = i * m_tabWidth - m_sideImageWidth;
				polypoints[0].y = 0;
				polypoints[1].x = i * m_tabWidth;
				polypoints[1].y = m_tabHeight;
				polypoints[2].x = i * m_tabWidth + m_tabWidth - m_sideImageWidth;
				polypoints[2].y = m_tabHeight;
				if (i == m_Tabs.Size() - 1)
					polypoints[3].x = i * m_tabWidth + m_tabWidth + m_sideImageWidth;
				else
					polypoints[3].x = i * m_tabWidth + m_tabWidth;
                
                polypoints[3].y = 0;

				m_tabPoints.AddElement(polypoints);
	    }
	}

	/// <summary>
	/// No bounds check on idx, so callers must pass an index of an added tab. The new window fades
	/// from opacity 0 to 1 over 0.5 with cubic easing.
	/// </summary>
	public void SetCurrTab(int idx)
	{
		// Проверяем, не является ли указанная вкладка текущей
		if( m_currTabIdx == idx )
			return;


		// Прячем предыдущую вкладку
		if( m_currTabIdx >= 0)
		{
			m_Tabs[m_currTabIdx].m_window.ClearFlags(TAB_HIDE_FLAGS);
			m_Tabs[m_currTabIdx].m_window.OnLostFocus();
		}
		
		// Показываем нужную вкладку
		Window currTab = m_Tabs[idx].m_window;
		
		currTab.SetFlags(TAB_SHOW_FLAGS);
		m_currTabIdx = idx;

		EasyParams easing = new EasyParams( currTab, EasyLib.EMethod.OUT_CUBIC );
		easing.SetFullTime(( 0.5f ));
		easing.SetOpacity( 0.0f, 1.0f );
		currTab.StartEasy( ref easing, Window.FLAG_OPENING );
	}

	public void SetTabLock(int idx, bool @lock )
	{
		m_Tabs[idx].locked = @lock;
	}

    /// <summary>
    /// Returns 1 only if, for every starting vertex i, some triangle (i, i1, j1) in its walk around
    /// the polygon contains the point. A triangle contains the point when the three sub-triangle
    /// doubled areas sum exactly to its own. Integer arithmetic keeps this equality exact, so
    /// points on edges count as inside.
    /// </summary>
    private int IsPointInsidePolygon(TPoint[] p, int Number, int x, int y)
    {
        int i1, j1, i, count1, count2, count3, count4, flag = 0;
        
        for (i = 0; i < Number; i++)
        {
            flag = 0;
            i1 = (i < Number-1 ? i+1 : 0);
            while (flag == 0)
            {
                j1 = i1+1;
                if(j1 >= Number) j1 = 0;
                if(j1 == (i < Number-1 ? i+1 : 0)) 
                    break;
                count1 = Math.Abs(p[i1].x * (p[j1].y - p[i].y) + p[j1].x * (p[i].y - p[i1].y) + p[i].x * (p[i1].y - p[j1].y));
                count2 = Math.Abs(p[i1].x * (p[j1].y - y) + p[j1].x * (y - p[i1].y) + x * (p[i1].y - p[j1].y));
                count3 = Math.Abs(p[i].x * (p[j1].y - y) + p[j1].x * (y - p[i].y) + x * (p[i].y - p[j1].y));
                count4 = Math.Abs(p[i1].x * (p[i].y - y) + p[i].x * (y - p[i1].y) + x * (p[i1].y - p[i].y));
                if (count1 == count2 + count3 + count4)
                {
                    flag = 1;
                    break;
                }
                i1++;
                if(i1 >= Number) 
                    i1 = 0;
            }
            if(flag == 0) 
                break;
        }
        return(flag);
    }

	/// <summary>
	/// The caption is centred vertically on the tab height. For example, a tab height of 40 and a
	/// font height of 20 draw at y + 10. Centre alignment uses m_tabWidth rather than the width
	/// argument. Left alignment indents by twice the side width.
	/// </summary>
	private void PaintText(ref ICGraphics2d g, ref XString text, int x, int y, int width, int height, TabTextAlign align )
	{
	    int xDrawPosition = 0;
		int yDrawPosition = 0;
		int iTextWidth = 0;
		int iTextHeight = 0;
        iTextWidth = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD_GRAY).MeasureTextWidth(text.ToChar());
		iTextHeight = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD_GRAY).GetFontHeight();

		yDrawPosition = y + (m_tabHeight / 2 - iTextHeight / 2);

		switch (align)
		{
		case TabTextAlign.TEXT_ALIGN_LEFT:
			xDrawPosition = x + m_sideImageWidth*2;
			break;
		case TabTextAlign.TEXT_ALIGN_RIGHT:
			
			xDrawPosition = x + width - iTextWidth - m_sideImageWidth;
			break;
		case TabTextAlign.TEXT_ALIGN_CENTER:
			xDrawPosition = x + (m_tabWidth/2 - iTextWidth/2);
			break;
		}
		
		DrawFontText(ref g, CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD_GRAY), (string)text, 
			xDrawPosition, yDrawPosition, 0);					
	}	

	override public void Init()
	{
	}
	
	/// <summary>
	/// The tile covers the whole strip first. The current tab gets no inactive images, so the tile
	/// shows through and marks it. Each inactive tab draws its left cap just before its offset, a
	/// fill and a right cap. The caps are positioned by the left image's width.
	/// </summary>
	override public void Paint(ref ICGraphics2d g)
	{	
	    int itemOffset = 0;
		int i = 0;
		
		// Если индекс текущей вкладки отрицательный, то не стоит ничего рисовать
		if( m_currTabIdx < 0 )
			return;
        		
		App.DGH().FillWithImage(m_tabBackground, 
			0, 
			0, 
			WindowApp.Width(), 
			(int)App.SurfaceManager().GetSurfaceHeight(m_tabBackground));
	
		for (i = 0; i < m_Tabs.Size(); ++i)
		{
			// Вычисляем смещение
			itemOffset = m_tabWidth * i;

			if( i != m_currTabIdx )
			{
			    UInt32 length = 0;
				UInt32 height = 0;
				m_inactiveTabLeft.GetWidthAndHeight(out length, out height);
				App.DGH().DrawImage(m_inactiveTabLeft, (int)(itemOffset - length), 0, 1.0f, 0, 0, 0.0f, 0u );
				
				if(i == m_Tabs.Size()-1) 
					App.DGH().FillWithImage(m_inactiveTabBackground, itemOffset, 0, m_tabWidth, -1);
                else
                    App.DGH().FillWithImage(m_inactiveTabBackground, itemOffset, 0, (int)(m_tabWidth-length), -1);
				
				App.DGH().DrawImage(m_inactiveTabRight, (int)(itemOffset + m_tabWidth - length), 0, 1.0f, 0, 0, 0.0f, 0u );
			}
			// Рисуем текст для вкладки
			// Считаем, что индексы вкладок в массиве m_Tabs и в массиве текстов совпадают, поскольку
			// для добавления вкладок используется метод AddTab.
			
			PaintText(ref g, ref m_Tabs[i].m_text, itemOffset, 0,
				m_tabWidth, m_tabHeight, 
				m_Tabs[i].m_align );
		}
	}

	override public void Update()
	{
	}
	
	/// <summary>
	/// Releases surfaces under the same ids the constructor created, then child windows, the tab
	/// list and the polygons.
	/// </summary>
	virtual protected void ReleaseResources()
	{
		App.SurfaceManager().ReleaseSurface("IDB_HUD_TAB_TILE");
		App.SurfaceManager().ReleaseSurface("IDB_HUD_TAB_OFF");
		App.SurfaceManager().ReleaseSurface("IDB_HUD_TAB_OFF_LEFT");
		App.SurfaceManager().ReleaseSurface("IDB_HUD_TAB_OFF_RIGHT");

        m_tabBackground = null;
        m_inactiveTabBackground = null;
        m_inactiveTabLeft = null;
        m_inactiveTabRight = null;		
		DeleteChilds();

		DGHelper.SAFE_DELETE_VECTOR(ref m_Tabs);
		m_tabPoints.Clear();
		DGHelper.SAFE_DELETE_VECTOR(ref m_tabPoints);
	}
	
	/// <summary>
	/// Only a press is handled; repeat and release events are ignored.
	/// </summary>
	override public void OnPointerEvent(ref Event e)
	{
	    int x;
	    int y;
		int test;
		int i = 0;
     
		switch( e.m_type )
		{
        case Event.EType.POINTER_PRESSED:
		// Вкладка должна реагировать на вход только при условии, что функция вызвана на "вкладку" текущего интерфейса.
			// В этом случае работа функции неизменна.
			// В других случаях функция не должна срабатывать.
			x = e.ParamsUint( 0 );
			y = e.ParamsUint( 1 );
   
			
			for (i = 0; i < m_Tabs.Size(); i++)
			{ 
				// Only a press selects a tab. The first polygon that contains the point wins, and
				// the event is consumed so that windows beneath do not receive it. A locked tab
				// is not selected.
				test = IsPointInsidePolygon(m_tabPoints[i], 4, x,y);
				if( test == 1 )
				{
					if( !m_Tabs[i].locked )
						SetCurrTab(i);
					e.Clear();
					break;
				}
			} 		
			break;
		case Event.EType.POINTER_REPEATED:
			break;
		case Event.EType.POINTER_RELEASED:
			break;
		}
	}
	
	/// <summary>
	/// Resources are released before the base class disposes the window.
	/// </summary>
	override public void Dispose()
	{
		ReleaseResources();
		base.Dispose();
	}
	
	private ICRenderSurface m_tabBackground;
	private ICRenderSurface m_inactiveTabBackground;
	private ICRenderSurface m_inactiveTabLeft;
	private ICRenderSurface m_inactiveTabRight;
	private CVector<TTab> m_Tabs = new CVector<TTab>();
	/// <summary>
	/// One four-point hit polygon per tab, in the same order as m_Tabs.
	/// </summary>
	private CVector<TPoint[]> m_tabPoints = new CVector<TPoint[]>();
	private int m_currTabIdx;
    // Ширина вкладки
	private int m_tabWidth;
    // Высота вкладки
	private int m_tabHeight;
	/// <summary>
	/// Width of the left inactive cap. It sets the slant of the hit polygons and the left text
	/// margin.
	/// </summary>
	private int m_sideImageWidth;
};
