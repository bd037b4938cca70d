/*
 * Manages a tree of on-screen windows, each with a rectangle relative to its parent, a flag word,
 * an alignment and optional layout data. Children sit in a singly linked list under each parent.
 * SetRect runs layout: it calls OnLayout, places table-cell children through Table.Reflow and
 * BalanceDim, aligns the other children, then grows by-content windows to fit. HandleUpdate runs
 * each frame to initialise new children, move focus, step the easing animation, run pending layout
 * and unlink windows marked for shutdown. HandleEvent passes events through DispatchEvent and
 * listener chains down the tree, and HandlePaint draws each window and then its children with
 * translation, clipping and combined opacity.
 */
using System;

public class Window
{
    private const	bool DEBUG_WINDOW_BORDERS		= false;
    /// <summary>
    /// Paint alternates between these two colours every 500 ms when the window was built with
    /// useDebugFilling.
    /// </summary>
    public static readonly com.zenmetor.shared.Color_A8R8G8B8 WINDOW_FILL_COLOR1 = ARGB( 255, 255, 0, 0 );
    public static readonly com.zenmetor.shared.Color_A8R8G8B8 WINDOW_FILL_COLOR2 = ARGB( 255, 0, 255, 0 );

    public const int WINDOW_MOVING_DEF_TIME_SEC		= 0; // sec.

    // flags
    public const int FLAG_VISIBLE					= 1;
    /// <summary>
    /// Each FLAG_ constant is one bit of m_flags, so they are combined with | and tested with
    /// &amp;. FLAG_ENABLE_UPDATE decides whether HandleUpdate calls Update, and a window without it
    /// passes updateEnabled false to its whole subtree.
    /// </summary>
    public const int FLAG_ENABLE_UPDATE				= 2;
    /// <summary>
    /// SetRect sets this on itself when forceLayout is true, and Table.Reflow sets it on each cell
    /// child it places. SetRect's child-alignment pass and HandleLayout skip children that carry
    /// it, and the alignment pass clears it on the children it reaches.
    /// </summary>
    public const int FLAG_LAYOUTED					= 4; // переразметить
    /// <summary>
    /// In HandleEvent, a child that is opening or closing without the matching HANDLE_EVENTS bit
    /// gets no event. If that child is also modal, delivery stops there and the parent does not
    /// handle the event itself either.
    /// </summary>
    public const int FLAG_HANDLE_EVENTS_IF_OPENING	= 8; // вызывать обработчик событий, если идет открытие
    public const int FLAG_HANDLE_EVENTS_IF_CLOSING	= 16;	// вызывать обработчик событий, если идет закрытие
    /// <summary>
    /// Part of FLAGS_DEFAULT, so by default children see an event before their parent's own
    /// DispatchEvent does.
    /// </summary>
    public const int FLAG_HANDLE_EVENTS_FOR_CHILD_FIRST	= 32;	// сначала вызывается обработчик для дочернего окна, а потом для себя.
    public const int FLAG_CAN_GET_FOCUS				= 64;	// можно перемещать фокус у дочернего окна перемещая курсором. Если не установлен, то дочерние окна не перемещают фокус.
    /// <summary>
    /// In HandleEvent, once a modal child has been given an event, no sibling behind it and not the
    /// parent itself receives that event. AddToFront places a window that is both WAIT_TOP and
    /// MODAL behind the run of modal children at the front of the list.
    /// </summary>
    public const int FLAG_MODAL						= 128;	// если дочернее окно модальное, то события отправляются только ему, а остальные события отправляются текущему окну.
    public const int FLAG_OPENING					= 256;	// flags
    public const int FLAG_CLOSING					= 512;	// flags
    public const int FLAG_CLOSED					= 1024; // flags
    /// <summary>
    /// A waiting child is reported as not visible, gets no ordinary events, and is released by the
    /// parent's HandleUpdate only when no child ahead of it in the list stays active during that
    /// pass.
    /// </summary>
    public const int FLAG_WAIT_TOP					= 2048;	//дочерние окна будут появляться по одному.
    public const int FLAG_PAINT_3D					= 4096;					// 3D-painting
    public const int FLAG_ENABLE_EVENTS				= 8192;					// accept events
    /// <summary>
    /// HandleEvent only walks the child list when this bit is set, so clearing it keeps events away
    /// from every descendant.
    /// </summary>
    public const int FLAG_CHILD_ENABLE_EVENTS		= 16384; ///< выкл.передачу событий для дочерних объектов, если включено - выключится автоматически при необходимости.
    public const int FLAG_SCROLLABLE				= 32768;				// имеет собственный скроллбар, нужно затемнение при открытии
    public const int FLAG_CLR_CANCEL_DIALOG			= 65536; // очищать системное событие - выход по Cancel в диалоге
    public const int FLAG_REMAP_KEYS				= 131072; // переопределять коды клавиш
    /// <summary>
    /// DeleteChilds and the shutdown sweep in HandleUpdate remove a window's children before
    /// calling its Shutdown when this bit is set, and after Shutdown otherwise.
    /// </summary>
    public const int FLAG_DELETE_CHILD_BEFORE_SHUTDOWN = 262144; // перед закрытием окна нужно закрыть его дочерние окна
    public const int FLAG_CHILD_VISIBLE				= 524288; // отображать дочерние окна
    /// <summary>
    /// Both pointer-filter bits are read by DispatchEvent when it decides whether this window may
    /// handle a pointer event.
    /// </summary>
    public const int FLAG_HANDLE_EVENTS_FOR_LOCAL_POINTER = 1048576; // обрабатывать только те сообщения указателя, которые попадают в окно
    public const int FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER = 2097152; // обрабатывать только сообщения указателей, захваченными этим окном
    public const int FLAG_USE_PARENT_CLIP_AREA		= 4194304; // использовать область отсечения от родителя
    public const int FLAG_USE_DISPLAY_CLIP_AREA		= 8388608; // использовать область отсечения для отображения
    /// <summary>
    /// IsLocalPos then widens the hit area by any positive outset on each side.
    /// </summary>
    public const int FLAG_USE_OUTSET_AS_LOCAL_AREA	= 16777216; // расширить область проверки указателей на размер outset
    /// <summary>
    /// LayoutChanged sets this on ancestors, and HandleUpdate sets it when a child is shut down.
    /// The SetRect loop consumes it; HandleUpdate and HandlePaint call SetRect while it is set,
    /// unless the parent will lay this window out.
    /// </summary>
    public const int FLAG_DELAYED_CHILD_LAYOUT		= 33554432; // режим формирования дочерних окон по требованию
    /// <summary>
    /// Re-entrancy guard: a nested SetRect on the same window only stores the new rectangle and
    /// returns, and the outer call picks up the change through its size-delta checks.
    /// </summary>
    public const int FLAG_IN_SETRECT				= 67108864; // выполняется SetRect()

    // system flags
    public const int FLAG_IN_EASY					= 134217728; // выполняется easyUpdate()
    /// <summary>
    /// The parent's HandleUpdate sets this just before calling Init. Layout, painting, content
    /// sizing and event delivery all ignore children that lack it.
    /// </summary>
    public const int FLAG_INITIALIZED				= 268435456;		// created
    public const int FLAG_FOCUSED					= 536870912;		// has focus
    /// <summary>
    /// Makes OnClosed run at most once per window, whether DeleteChilds or the shutdown sweep in
    /// HandleUpdate reaches it first.
    /// </summary>
    public const int FLAG_CLOSED_HANDLED			= 1073741824;
    /// <summary>
    /// The sign bit (int.MinValue). The parent's next HandleUpdate unlinks children carrying it,
    /// shuts them down, drops their listeners and disposes them.
    /// </summary>
    public const int FLAG_READY_TO_SHUTDOWN           = -2147483648;					// ready to delete

    // Other names the screens use for the flags above. A tab's content is shown and touchable only
    // while it is the current tab. Window has no bit for the last ones and nothing reads them: 0.
    public const int eFlag_Visible = FLAG_VISIBLE, FLAG_TOUCHABLE = FLAG_ENABLE_EVENTS;
    /// <summary>
    /// Holds two bits, so SetFlags with it shows and enables events at once, and Flag() reports
    /// true only when both are set.
    /// </summary>
    public const int FLAG_ENABLED_IN_SET_CURR_CHILD = FLAG_VISIBLE | FLAG_ENABLE_EVENTS;
    /// <summary>
    /// Because these are 0, SetFlags and ClearFlags with them change nothing, and Flag(0) is always
    /// true since (m_flags &amp; 0) == 0.
    /// </summary>
    public const int FLAG_PAINT_BACKGROUND = 0, FLAG_ALWAYS_ON_TOP = 0, ID_FLAG_AUTO_POINTER_PRESSED = 0, ID_FLAG_STRICT_POINTERS_COORD = 0;
    public const int ID_FLAG_WIDTH_FIXED = 0, ID_FLAG_HEIGHT_FIXED = 0, ID_FLAG_BOTTOM_FIXED = 0, ID_FLAG_LEFT_FIXED = 0;
    public enum EWindowInterrupt { WINDOW_INT_KILL = 1 }

    // halign
    public const int ALIGN_NOTHING					= 0x0000;	// пусть класс сам решает, где кого выравнивать

    /// <summary>
    /// The horizontal values use bits 0 to 2. JUSTIFY (3) is LEFT|RIGHT, so every test of the form
    /// (align &amp; X) == X checks CENTER, then JUSTIFY, then LEFT, then RIGHT; testing LEFT first
    /// would also match JUSTIFY.
    /// </summary>
    public const int ALIGN_LEFT						= 0x0001;
    public const int ALIGN_RIGHT					= 0x0002;
    public const int ALIGN_HORIZ_JUSTIFY			= 0x0003;
    public const int ALIGN_HORIZ_CENTER				= 0x0004;

    /// <summary>
    /// The vertical values use bits 3 to 5 in the same pattern: VERT_JUSTIFY (24) is TOP|BOTTOM and
    /// is tested before either of them.
    /// </summary>
    public const int ALIGN_TOP						= 0x0008;
    public const int ALIGN_BOTTOM					= 0x0010;
    public const int ALIGN_VERT_JUSTIFY				= 0x0018;
    public const int ALIGN_VERT_CENTER				= 0x0020;

    /// <summary>
    /// When this bit is set, SetRect and AlignRect fill the parent's inner area and ignore the
    /// other align bits, and DrawFontText and DrawImage apply no anchor offset.
    /// </summary>
    public const int ALIGN_EXPAND					= 0x0040;
    public const int ALIGN_CENTER					= ( ALIGN_HORIZ_CENTER | ALIGN_VERT_CENTER );
    public const int ALIGN_CENTER_TOP				= ( ALIGN_HORIZ_CENTER | ALIGN_TOP );
    public const int ALIGN_CENTER_BOTTOM			= ( ALIGN_HORIZ_CENTER | ALIGN_BOTTOM );
    public const int ALIGN_CENTER_LEFT				= ( ALIGN_LEFT | ALIGN_VERT_CENTER );
    public const int ALIGN_CENTER_RIGHT				= ( ALIGN_RIGHT | ALIGN_VERT_CENTER );
    /// <summary>
    /// Equal to 3|24 = 27. It is the constructor's default align, so a child is stretched in both
    /// axes unless it is given another alignment.
    /// </summary>
    public const int ALIGN_JUSTIFY					= ( ALIGN_HORIZ_JUSTIFY | ALIGN_VERT_JUSTIFY );
    public const int ALIGN_LEFT_TOP					= (ALIGN_LEFT | ALIGN_TOP );
    public const int ALIGN_RIGHT_TOP				= (ALIGN_RIGHT | ALIGN_TOP );
    public const int ALIGN_LEFT_BOTTOM				= (ALIGN_LEFT | ALIGN_BOTTOM );
    public const int ALIGN_RIGHT_BOTTOM				= (ALIGN_RIGHT | ALIGN_BOTTOM );

    // Other names the screens use for the values above (one table). CENTER combines with TOP,
    // BOTTOM or VCENTER, so it is the horizontal centre. ALIGN_ALL is the default, ALIGN_JUSTIFY.
    public const int LEFT = ALIGN_LEFT, RIGHT = ALIGN_RIGHT, TOP = ALIGN_TOP, BOTTOM = ALIGN_BOTTOM;
    /// <summary>
    /// CENTER is the horizontal centre only (4), not ALIGN_CENTER (36), so CENTER|VCENTER must be
    /// written to centre both ways.
    /// </summary>
    public const int CENTER = ALIGN_HORIZ_CENTER, HCENTER = ALIGN_HORIZ_CENTER, VCENTER = ALIGN_VERT_CENTER;
    public const int ALIGN_HCENTER = ALIGN_HORIZ_CENTER, ALIGN_HOR_CENTER = ALIGN_HORIZ_CENTER, ALIGN_CENTER_HORIZONTAL = ALIGN_HORIZ_CENTER;
    public const int ALIGN_VCENTER = ALIGN_VERT_CENTER, ALIGN_VEV_CENTER = ALIGN_VERT_CENTER;
    public const int ALIGN_HOR_LEFT = ALIGN_LEFT, ALIGN_HOR_RIGHT = ALIGN_RIGHT, ALIGN_VEV_BOTTOM = ALIGN_BOTTOM;
    public const int ALIGN_ALL = ALIGN_JUSTIFY, Flag_ALIGN_CENTER = ALIGN_CENTER, Flag_ALIGN_BOTTOM = ALIGN_BOTTOM;
    public const int TEXT_ALIGN_LEFT = ALIGN_LEFT, TEXT_ALIGN_RIGHT = ALIGN_RIGHT, TEXT_ALIGN_CENTER = ALIGN_HORIZ_CENTER, TEXT_ALIGN_VCENTER = ALIGN_VERT_CENTER;
    /// <summary>
    /// The nested classes below only rename the same numbers, so values from any of them can be
    /// mixed and are tested by the same bit checks.
    /// </summary>
    public static class EAlign {
        public const int LEFT = ALIGN_LEFT, RIGHT = ALIGN_RIGHT, TOP = ALIGN_TOP, BOTTOM = ALIGN_BOTTOM;
        public const int ALIGN_LEFT = Window.ALIGN_LEFT, ALIGN_RIGHT = Window.ALIGN_RIGHT, ALIGN_TOP = Window.ALIGN_TOP, ALIGN_BOTTOM = Window.ALIGN_BOTTOM;
        public const int HCENTER = ALIGN_HORIZ_CENTER, CENTER_HORIZ = ALIGN_HORIZ_CENTER, ALIGN_HCENTER = ALIGN_HORIZ_CENTER, ALIGN_H_CENTER = ALIGN_HORIZ_CENTER;
        public const int VCENTER = ALIGN_VERT_CENTER, CENTER_VERT = ALIGN_VERT_CENTER, ALIGN_VCENTER = ALIGN_VERT_CENTER, ALIGN_V_CENTER = ALIGN_VERT_CENTER;
        public const int ALIGN_CENTER = Window.ALIGN_CENTER, ALIGN_CENTER_BOTTOM = Window.ALIGN_CENTER_BOTTOM;
    }
    public static class EJust { public const int JUST_LEFT = ALIGN_LEFT, JUST_BOTTOM = ALIGN_BOTTOM, JUST_CENTER = ALIGN_CENTER; }
    public static class EWindowAlign { public const int WA_LEFT = ALIGN_LEFT, WA_RIGHT = ALIGN_RIGHT, WA_TOP = ALIGN_TOP, WA_CENTER = ALIGN_HORIZ_CENTER, WA_VCENTER = ALIGN_VERT_CENTER; }
    public static class CAlign {
        public const int LEFT = ALIGN_LEFT, RIGHT = ALIGN_RIGHT, TOP = ALIGN_TOP, BOTTOM = ALIGN_BOTTOM, HVCENTER = ALIGN_CENTER;
        public const int CENTER_HORIZONTAL = ALIGN_HORIZ_CENTER, CENTER_VERTICAL = ALIGN_VERT_CENTER;
    }
    public static class EAlignment {
        public const int ALIGN_CENTER = Window.ALIGN_CENTER, ALIGN_CENTERED = Window.ALIGN_CENTER, ALIGN_RIGHT = Window.ALIGN_RIGHT;
        public const int ALIGN_CENTER_LEFT = Window.ALIGN_CENTER_LEFT, ALIGN_CENTER_RIGHT = Window.ALIGN_CENTER_RIGHT, ALIGN_BOTTOM_LEFT = ALIGN_LEFT_BOTTOM;
        public const int ALIGN_TOP_CENTER = ALIGN_CENTER_TOP, ALIGN_BOTTOM_CENTER = ALIGN_CENTER_BOTTOM;
    }
    public static class CDesignerEnum {
        public static class Align {
            public const int ALIGN_LEFT = Window.ALIGN_LEFT, ALIGN_RIGHT = Window.ALIGN_RIGHT, ALIGN_TOP = Window.ALIGN_TOP, ALIGN_BOTTOM = Window.ALIGN_BOTTOM;
            public const int ALIGN_HCENTER = ALIGN_HORIZ_CENTER, ALIGN_VCENTER = ALIGN_VERT_CENTER, ALIGN_CENTER = Window.ALIGN_CENTER;
        }
    }
    public static class WindowAlignStyle {
        public const int LAFlagHorizontal = ALIGN_HORIZ_JUSTIFY, LAFlagVertical = ALIGN_VERT_JUSTIFY, LAFlagLeftTop = ALIGN_LEFT_TOP;
        public const int LAFlagHorizontalCenter = ALIGN_HORIZ_CENTER, LAFlagVerticalCenter = ALIGN_VERT_CENTER, LAFlagCenter = ALIGN_CENTER;
        public const int LAFlagBottom = ALIGN_BOTTOM, LAFlagVerticalBottom = ALIGN_RIGHT_BOTTOM; // the weapons list, right of the shop's filter column
    }
    public static class WindowConstants { public const int ALIGN_VCENTER_HCENTER = ALIGN_CENTER; }

    // transforms
    public const int TRANS_NONE						= 0;
    /// <summary>
    /// These are plain values, not bits. DrawImage's switch turns each one into a flip and/or a 90
    /// or 270 degree rotation; TRANS_NONE and any other value draw the image unchanged.
    /// </summary>
    public const int TRANS_MIRROR_ROT180			= 1;
    public const int TRANS_MIRROR					= 2;
    public const int TRANS_ROT180					= 3;
    public const int TRANS_MIRROR_ROT270			= 4;
    public const int TRANS_ROT90					= 5;
    public const int TRANS_ROT270					= 6;
    public const int TRANS_MIRROR_ROT90				= 7;

    /// <summary>
    /// The length of m_stateStack, allocated in full by the constructor. PushState writes at index
    /// m_stateStackSize.
    /// </summary>
    public const int STACK_SIZE						= 10;

    /// <summary>
    /// OnCommand reacts to this command id by forwarding BackCommand to WindowApp.HandleCommand.
    /// </summary>
    private const uint CMD_SYSTEM_BUTTON_BACK		= 2535475076u;
    /// <summary>
    /// Both ids are sent to this window's SYSTEM_COMMAND listeners by SetRect: the first after
    /// OnStartupEasy, the second whenever position or size changed.
    /// </summary>
    private const int CMD_WIN_START_EASY_EFFECT		= 2147483550;
    private const int CMD_WIN_CHANGED_POS			= 2147483549;
    /// <summary>
    /// Pointer events carry the x and y coordinates in params 0 and 1 and the pointer id in param
    /// 2.
    /// </summary>
    private const int POINTER_X_PARAM_ID			= 0;
    private const int POINTER_Y_PARAM_ID			= 1;

    /// <summary>
    /// The starting flags of every new window. It is visible, opening, takes events and lets
    /// children see events first, but is not INITIALIZED, so it is not painted or updated until a
    /// parent's HandleUpdate runs Init on it.
    /// </summary>
    private const int FLAGS_DEFAULT = FLAG_VISIBLE | FLAG_ENABLE_UPDATE | FLAG_HANDLE_EVENTS_FOR_CHILD_FIRST | FLAG_CAN_GET_FOCUS
                                      | FLAG_OPENING | FLAG_ENABLE_EVENTS | FLAG_CHILD_ENABLE_EVENTS | FLAG_REMAP_KEYS
                                      | FLAG_DELETE_CHILD_BEFORE_SHUTDOWN | FLAG_CHILD_VISIBLE
                                      | FLAG_HANDLE_EVENTS_FOR_LOCAL_POINTER | FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER;

    /// <summary>
    /// Update turns a pending request into stack actions: ADD pushes a new state, REPLACE pops then
    /// pushes, REPLACEALL clears then pushes, PREVIOUS pops and pushes only for a nonzero id, and
    /// GOTO pops down to the id.
    /// </summary>
    public enum eStateTransitionType
    {
	    STATE_CHANGE_NONE, 
	    STATE_CHANGE_ADD, 
	    STATE_CHANGE_REPLACE, 
	    STATE_CHANGE_REPLACEALL,	
	    STATE_CHANGE_PREVIOUS,	
	    STATE_CHANGE_GOTO,			
    }

    /// <summary>
    /// UT_AUTO sets no size; UT_DESIRED gives value in pixels; UT_PERCENT gives value as a
    /// percentage of the parent's inner size; UT_AUTO_BY_CONTENT lets SetRect and LayoutTable grow
    /// the window to fit its children.
    /// </summary>
    public enum EUnitType	//!< Типы единиц измерения.
    {
        UT_AUTO,
        UT_DESIRED,
        UT_PERCENT,
        UT_AUTO_BY_CONTENT,
        UT_COUNT
    }

	//! Режим размещения окон.
    public enum ELayoutType
    {
		/// <summary>
		/// LT_SIMPLE children keep their position and only shift or stretch by the parent's size
		/// change. LT_ALIGN children are placed from the parent's inset plus their own outset, and
		/// LT_CELL children are placed in the grid by Table.
		/// </summary>
		LT_SIMPLE = 0,
		LT_ALIGN = 1,
		LT_CELL = 2
    }

    /// <summary>
    /// Sent to WindowApp.HandleCommand when OnCommand receives CMD_SYSTEM_BUTTON_BACK. Nothing here
    /// assigns it, so it stays 0 unless a subclass sets it.
    /// </summary>
    protected uint BackCommand;

    /// <summary>
    /// m_child heads a singly linked list chained through m_next. AddToFront inserts at the head,
    /// so the newest child gets events first, and because HandlePaint reverses the list it is also
    /// painted last, on top.
    /// </summary>
    protected Window m_parent;
    protected Window m_next;
    protected Window m_child;
    /// <summary>
    /// HandleEvent starts the child walk here when it is set, and HandleUpdate gives FLAG_FOCUSED
    /// to this child, or to the first active child when it is null.
    /// </summary>
    protected Window m_focus;
    /// <summary>
    /// Position is relative to the parent's origin. All four are shorts, so SetRect's casts wrap
    /// values outside -32768..32767.
    /// </summary>
    protected short m_left;
    protected short m_top;
    protected short m_width;
    protected short m_height;
    protected int m_flags;
    /// <summary>
    /// An ALIGN_ bit combination read by the parent's SetRect child pass when it places this
    /// window.
    /// </summary>
    protected int m_align;
    /// <summary>
    /// Kept in 0..1 by SetOpacity. HandlePaint multiplies it by the opacity passed from the parent.
    /// </summary>
    protected float m_opacity;
    /// <summary>
    /// Null when the window has no easing animation. Layout, painting and updating all check it
    /// before calling into it.
    /// </summary>
    protected EasyParams m_easyParams;
    /// <summary>
    /// Null means LT_SIMPLE with zero spacing and automatic sizes. Every layout setter creates it
    /// on demand, and the constructor creates one through SetLayoutType(LT_ALIGN).
    /// </summary>
    protected Layout m_layout;
    /// <summary>
    /// Counts listeners owned by this window but attached to other windows.
    /// RemoveThisEventListenerFromApp sweeps the display tree only while this count is nonzero.
    /// </summary>
    protected int m_ownerListenerRefsNumber;
    /// <summary>
    /// Head of this window's listener chain. AddEventListener pushes at the head, so the newest
    /// listener runs first.
    /// </summary>
    protected EventListener m_listeners;

    /// <summary>
    /// A static counter: each constructor call gives _id the current value and then increments it,
    /// so ids start at 0 in creation order.
    /// </summary>
    private static int s_id;
    public int _id;
    private bool m_useDebugFilling;
    private bool m_useDebugBorders;
    /// <summary>
    /// The id on top of the state stack, or -1 when the stack is empty.
    /// </summary>
    private int m_stateID;
    /// <summary>
    /// A transition stored by ChangeState and consumed, then reset, by Update.
    /// </summary>
    private int m_stateTransitionID;
    private eStateTransitionType m_stateTransitionType;
    private int m_windowID;

    /// <summary>
    /// One stack shared by all windows. HandlePaint pushes a window's children and pops back down
    /// to the count it saw on entry, so nested child paints reuse the same stack without disturbing
    /// each other.
    /// </summary>
    private static System.Collections.Generic.Stack<Window> windowCache = new System.Collections.Generic.Stack<Window>();

	//! Точка. Value Type.
	public struct Point
    {
        /// <summary>
        /// A value type, so LocalToGlobal(Point) changes its own copy and returns it, leaving the
        /// caller's point unchanged.
        /// </summary>
        public int x;
		public int y;
			
			public Point(int ax, int ay)
		    {
				x = ax;
				y = ay;
			}
		};

	//! Ячейка таблицы с элементом.
    public class Cell
    {
	
		/// <summary>
		/// A Cell whose w is null is padding that SetCell inserted, so grid walks test both the
		/// cell and its window.
		/// </summary>
		public Window	w;
	
		public	Cell()
	    {
			w = null;
		}
	
		public	Cell( Window aw )
	    {
			w = aw;
		}
	}

	//! Строка таблицы с ячейками.
	public class	Row
    {
		/// <summary>
		/// Cells are indexed by column. Rows in the same Table can hold different numbers of cells.
		/// </summary>
		public System.Collections.Generic.List<Cell> cols = new System.Collections.Generic.List<Cell>();
		
		public	Row()
	    {
    }

    }

	//! Значения для компновки.
	public class UnitValues
	{
		/// <summary>
		/// Per column or row totals: minValue is the largest cell minimum, maxValue the smallest
		/// positive cell maximum (0 means none), desiredValue the largest desired size, scaleValue
		/// the largest percentage as a fraction, and computedValue is written by BalanceDim.
		/// </summary>
		public short minValue;
		public short maxValue;
		public short desiredValue;
		public float scaleValue;
		public int computedValue;
	
		public UnitValues()
        {
			minValue = 0;
			maxValue = 0;
			desiredValue = 0;
			scaleValue = 0;
			computedValue = 0;
	    }
	
	    //! Добавить учет другого UnitValue.
	    //! return если вернули true, то значит таблицу нужно перепроверить.
        public bool Add( UnitValue b, int outset )
	    {
		    // Merges one cell's UnitValue, adding the cell's outset to each pixel size. For
		    // example, b.minValue 40 with outset 10 raises minValue to at least 50. It returns
		    // true when any field grew or, for maxValue, tightened.
		    bool res = false;
		    int v;
		
		    // A minimum of 0 means unset, so only positive minimums count, and the largest one
		    // wins.
		    if( b.minValue > 0 )
		    {
			    v = b.minValue + outset;
			    if( minValue < v )
			    {
				    minValue = (short)v;
				    res = true;
			    }
		    }
		
		    if( b.maxValue > 0 )
		    {
			    int v2 = b.maxValue + outset;
			    // maxValue 0 means no limit yet. Otherwise the smallest cell maximum is kept, so
			    // no cell in the column or row is made larger than it.
			    if( (maxValue == 0) || (maxValue > v2) )
			    {
				    maxValue = (short)v2;
				    res = true;
			    }
		    }
		
		    // Only DESIRED and PERCENT add to the preferred size; AUTO and AUTO_BY_CONTENT cells
		    // add only their min and max. A percentage gets no outset: Scale() turns 25 into 0.25.
		    switch( b.type )
		    {
		    case EUnitType.UT_DESIRED:
			    v = b.value;
			    if( v > 0 )
			    {
				    v += outset;
				    if( desiredValue < v )
				    {
					    desiredValue = (short)v;
					    res = true;
				    }
			    }
			    break;
		
		    case EUnitType.UT_PERCENT:
			    float v2 = b.Scale();
			    if( scaleValue < v2 )
			    {
				    scaleValue = v2;
				    res = true;
			    }
			    break;
            default:
                break;
		    }
		
		    return res;
	    }
	
    };

	//! Инструмент для разметки окон как таблицы.
    public class Table
    {
	    /// <summary>
	    /// colsNumber is the widest row's cell count. Grid walks use it together with GetCell,
	    /// which returns null beyond a shorter row.
	    /// </summary>
	    public System.Collections.Generic.List<Row> rows = new System.Collections.Generic.List<Row>();
        public int colsNumber;

        /// <summary>
        /// One UnitValues per column and one per row. PopulateWidthAndHeight fills them and
        /// BalanceDim writes their computedValue.
        /// </summary>
        public System.Collections.Generic.List<UnitValues> widths = new System.Collections.Generic.List<UnitValues>();
        public System.Collections.Generic.List<UnitValues> heights = new System.Collections.Generic.List<UnitValues>();
	    public int newWidth; //!< Ширина таблицы, требуемая после compute().
	    public int newHeight; //!< Высота таблицы, требуемая после compute().
	
	    public Table()
	    {
		    colsNumber = 0;
	    }
	
	    //! Освободить ресурсы.
	    public void Dispose()
	    {
		    // The same as Reset: the lists are emptied and the sizes zeroed.
		    Reset();
	    }
	
	    //! Сброс таблицы.
	    public void Reset()
	    {
		    rows.Clear();
		    colsNumber = 0;
		    widths.Clear();
		    heights.Clear();
		    newWidth = 0;
		    newHeight = 0;
	    }
	
	    //! Удаление строки.
	    public void DeleteRow(int y)
	    {
		    // Later rows move up by one. colsNumber is reset only when no rows remain, so it keeps
		    // the old width after the widest row is removed.
		    rows.RemoveAt(y);
		    if (rows.Count == 0)
		    {
			    colsNumber = 0;
		    }
	    }
	
	    //! Получить ссылку на ячейку таблицы.
	    //! Если ячейки не существует, то вернет NULL.
        public Cell GetCell(int x, int y)
	    {
		    // GetCell never creates cells; a position outside the stored rows or cells gives null.
		    if( (y >= 0) && (y < rows.Count) )
		    {
                Row row = rows[y];
			    if( (x >= 0) && (x < row.cols.Count) ) {
				    return row.cols[x];
			    }
		    }
		
		    return null;
	    }
	
	    //! Установить ячейку.
        public Cell SetCell(int x, int y, Cell cell)
	    {
		
		    // Grows the grid on demand. On an empty table, SetCell(2, 3, c) adds rows 0 to 3, pads
		    // row 3 with empty cells up to colsNumber 3 and stores c in column 2, while rows 0 to
		    // 2 stay empty lists.
		    while( y >= rows.Count )
		    {
			    rows.Add( new Row() );
		    }
            Row row = rows[y];
		
		    // A row shorter than x is padded with empty cells up to colsNumber, so cells already
		    // set in that row are kept before x is stored.
		    if( x >= row.cols.Count )
		    {
			    colsNumber = MathLib.Max( colsNumber, x + 1 );
			    while( row.cols.Count < colsNumber )
			    {
				    row.cols.Add(new Cell());
			    }
		    }
		
		    // A second window with the same cell coordinates replaces the first one here, so only
		    // the later child in list order is placed.
		    return row.cols[x] = cell;
	    }
	
	    //! Размножить дочерние Window в таблицу как ячейки.
	    //! При размножении учитываются только видимые окна.
	    public void PopulateCellWindows(Window parent)
	    {
		    // Only children that are initialised, not closed, not shutting down and in LT_CELL
		    // layout are put into the grid, whatever their visibility.
		    for( Window w = parent.m_child; w != null; w = w.m_next )
		    {
			    if( ((w.m_flags & (Window.FLAG_CLOSED | Window.FLAG_INITIALIZED | Window.FLAG_READY_TO_SHUTDOWN)) == Window.FLAG_INITIALIZED)
				    && (w.m_layout != null) && (w.m_layout.type == Window.ELayoutType.LT_CELL) )
			    {
				    // A running move or bubble animation controls the window's rectangle, so such
				    // a child is left out of the grid. A child whose animation only fades still
				    // takes its cell.
				    if((w.m_easyParams == null)
					    || (!w.m_easyParams.IsRunning() )
					    || ( !w.m_easyParams.IsMoving() && !w.m_easyParams.IsBubble() ))
				    {
					    SetCell( w.m_layout.cellX, w.m_layout.cellY, new Cell( w ) );
				    }
			    }
		    }
	    }
	
	    //! Заполнить массивы новыми значениями.
        public void PopulateWidthAndHeight(int availWidth, int availHeight)
	    {
		    // One UnitValues per column and per row is made first, so widths[i] and heights[j]
		    // exist for every index the loop below visits.
		    while( widths.Count < colsNumber )
		    {
			    widths.Add( new UnitValues() );
		    }
		    while( heights.Count < rows.Count )
		    {
			    heights.Add(new UnitValues() );
		    }
		
		    // Only cells spanning one column add to that column's width, and only cells spanning
		    // one row add to that row's height. A colspan-2 cell shapes no column; Reflow sizes it
		    // as the sum of the columns it covers.
		    for( int j = (int)heights.Count-1; j >= 0; j-- )
		    {
			    for( int i = (int)widths.Count-1; i >= 0; i-- )
			    {
				
				    Cell cell = GetCell( i, j );
				    if( cell != null && cell.w != null )
				    {
					    Layout l = cell.w.m_layout;
                        if (l.colspan == 1) {
						    widths[i].Add( l.width, l.outset.WidthSpacing() );
					    }
					    if( l.rowspan == 1 ) {
						    heights[j].Add( l.height, l.outset.HeightSpacing() );
					    }
				    }
			    }
		    }
	    }
	
	    //! Равномерно распределить доступный размер между элементами.
	    //! return распределенный размер, 0 если распределять нечего.
        public int BalanceDim(int availSize, ref System.Collections.Generic.List<UnitValues> values, bool allowAutoByContent)
	    {
		    // Shares availSize among the entries and writes each computedValue: mins first, then
		    // desired pixel sizes and percentages, with any leftover going to entries that asked
		    // for nothing. The last entry takes the remainder, so values add up to availSize
		    // unless the last entry's max cuts it. The return value is availSize, or minSize when
		    // the minimums do not fit.
		    int i;
		    int n = values.Count;
		    int minSize = 0;
		    int desiredSize = 0;
		    float scaleSize = 0;
		    UnitValues v = new UnitValues();
		
		    // collect
		
		    for( i = 0; i < n; ++i )
		    {
			    v = values[i];
			    // Cleans up contradictory specs: a max below min, or below desired, is dropped
			    // (set to 0), and desired is raised to at least min.
			    if( (v.maxValue > 0) && (v.maxValue < v.minValue) )
			    {
				    v.maxValue = 0;
			    }
			    if( (v.desiredValue < v.minValue) )
			    {
				    v.desiredValue = v.minValue;
			    }
			    if( (v.maxValue > 0) && (v.maxValue < v.desiredValue) )
			    {
				    v.maxValue = 0;
			    }
			    minSize += v.minValue;
			    desiredSize += v.desiredValue;
			    scaleSize += v.scaleValue;
			    // Each entry starts at its minimum, so the early returns below leave every entry
			    // at its min size.
			    v.computedValue = v.minValue;
		    }
		
		    // A by-content parent may ask for more than it was given: the space grows to the sum
		    // of desired sizes, so children are not squeezed below what they want.
		    if( allowAutoByContent && (availSize < desiredSize) )
		    {
			    availSize = desiredSize;
			    if( (v.maxValue > 0 ) && (availSize > v.maxValue) )
			    {
				    availSize = v.maxValue;
			    }
		    }
		
		    // When the minimums fill the space, every entry keeps its min and the larger total is
		    // returned. For example, two rows with min 80 and 150 available return 160, which
		    // Reflow treats as the table's needed size.
		    if( minSize >= availSize )
		    {
			    // нет места для распределения
			    return minSize;
		    }
		
		    // Reached only when all minimums are 0 and there is no positive space; every entry is
		    // then zeroed.
		    if( availSize <= 0 )
		    {
			    for( i = 0; i < n; ++i )
			    {
				    v = values[i];
				    v.computedValue = 0;
			    }
			    return 0;
		    }
		
		    // balance
		
		    float norm;
		    // Percentages over 100% in total are scaled back to 1. For example, 60% and 60% give
		    // scaleSize 1.2, and each becomes 0.5.
		    if( scaleSize > 1.0f )
		    {
			    norm = 1.0f / scaleSize;
			    for( i = 0; i < n; ++i )
			    {
				    v = values[i];
				    v.scaleValue *= norm;
			    }
			    scaleSize = 1.0f;
		    }
		    // A percentage entry whose share would fall below its desired size drops the
		    // percentage and keeps the desired size; otherwise it keeps the percentage and drops
		    // the desired size. For example, with 200 available, 10% with desired 30 gives 20 < 30
		    // and keeps 30, while 50% gives 100 and keeps the percentage. Entries with neither
		    // value are counted as empty.
		    int emptyChilds = 0;
		    for( i = 0; i < n; ++i )
		    {
			    v = values[i];
			    if( v.scaleValue > 0 )
			    {
				    if( MathLib.Round( v.scaleValue * availSize ) < v.desiredValue )
				    {
					    scaleSize -= v.scaleValue;
					    v.scaleValue = 0;
				    }
				    else
				    {
					    desiredSize -= v.desiredValue;
					    v.desiredValue = 0;
				    }
			    }
			    else if( v.desiredValue <= 0 )
			    {
				    emptyChilds++;
			    }
		    }
		
		    // scaleWidth is the pixel total of the remaining percentages; minTotalSize adds it to
		    // the remaining desired sizes. The three branches below cover: everything fits;
		    // desired sizes fit but percentages do not; and only the minimums fit.
		    int scaleWidth = MathLib.Round( availSize * scaleSize );
		    int minTotalSize = desiredSize + scaleWidth;
		    int size;
		    int sum = 0;
		
		    if( minTotalSize <= availSize )
		    {
			    // new size is greater or equal MIN ---
			    if( emptyChilds > 0 )
			    {
				    // общий остаток после расширения или перенести в пустые области
				    int emptyAreaSize = (availSize - minTotalSize) / emptyChilds;
				    // Empty entries split the leftover evenly, and the loop stops before the last
				    // entry, which takes the remainder. For example, with 300 available and
				    // entries desired 100, empty, empty: emptyAreaSize is (300-100)/2 = 100, the
				    // first two get 100 each, and the last gets 300-200 = 100.
				    for( i = 0; i < n - 1; ++i )
				    {
					    v = values[i];
					    if( v.desiredValue > 0 )
					    {
						    v.computedValue = v.desiredValue;
					    }
					    else if( v.scaleValue > 0 )
					    {
						    v.computedValue = MathLib.Round( availSize * v.scaleValue );
					    }
					    else
					    {
						    v.computedValue = emptyAreaSize;
					    }
                        if( (v.maxValue > 0) && (v.computedValue > v.maxValue) ) {
						    v.computedValue = v.maxValue;
					    }
					    sum += v.computedValue;
				    }
			    }
			    else
			    {
				    // масштабировать до полного NEW
				    float scale = (float)availSize / (float)minTotalSize;
				    for( i = 0; i < n - 1; ++i )
				    {
					    v = values[i];
					    if( v.desiredValue > 0 )
					    {
						    v.computedValue = (int)( v.desiredValue * scale );
					    }
					    else if( v.scaleValue > 0 )
					    {
						    v.computedValue = (int)( availSize * v.scaleValue * scale );
					    }
					    else
					    {
						    v.computedValue = 0;
					    }
					    if( (v.maxValue > 0 ) && (v.computedValue > v.maxValue) ) {
						    v.computedValue = v.maxValue;
					    }
					    sum += v.computedValue;
				    }
			    }
		    }
		    else if( desiredSize <= availSize )
		    {
			    // new size is lower MIN, but greater or equal DESIRED
                scaleWidth = availSize - desiredSize;
			    // The desired sizes fit but the percentages do not: each percentage entry gets its
			    // fraction of what is left after the desired sizes, scaleWidth = availSize -
			    // desiredSize.
			    for( i = 0; i < n - 1; ++i )
			    {
				    v = values[i];
				    if( v.desiredValue > 0 )
				    {
					    v.computedValue = v.desiredValue;
				    }
				    else if( v.scaleValue > 0 )
				    {
					    v.computedValue = MathLib.Round( scaleWidth * v.scaleValue );
				    }
				    else
				    {
					    v.computedValue = 0;
				    }
				    if( (v.maxValue > 0 ) && (v.computedValue > v.maxValue) ) {
					    v.computedValue = v.maxValue;
				    }
				    sum += v.computedValue;
			    }
		    }
		    else
		    {
			    // new size is lower DESIRED, but greater or equal MIN
			    int freeSize = minTotalSize - minSize;
			    // Only the minimums fit: each desired entry gets its min plus the same share of
			    // its desired-min gap, and percentage-only entries get 0. For example, with 150
			    // available and two entries of min 50 and desired 100, the scale is 50/100, the
			    // first gets 75 and the last takes 150-75 = 75.
			    int freeAvailSize = availSize - minSize;
			    float scale = (float)freeAvailSize / (float)freeSize;
			    for( i = 0; i < n - 1; ++i )
			    {
				    v = values[i];
				    if( v.desiredValue > 0 )
				    {
					    size = v.desiredValue - v.minValue;
					    v.computedValue = v.minValue +(int)( size * scale );
				    }
				    else
				    {
					    v.computedValue = 0;
				    }
				    if( (v.maxValue > 0 ) && (v.computedValue > v.maxValue) ) {
					    v.computedValue = v.maxValue;
				    }
				    sum += v.computedValue;
			    }
		    }
		
		    // The last entry absorbs all rounding from the loops above. If its max cuts the value,
		    // the entries add up to less than the returned availSize.
		    v = values[ values.Count - 1 ];
		    v.computedValue = availSize - sum;
		    if( (v.maxValue > 0 ) && (v.computedValue > v.maxValue) ) {
			    v.computedValue = v.maxValue;
		    }
		
		    return availSize;
	    }
	
	    //! Произвести компоновку дочерних элементов.
	    public void Reflow(Window parent, int width, int height, bool forceLayout)
	    {
		    // Builds the grid from the parent's children on each call. colsNumber stays 0 when no
		    // child is a cell, and then nothing is placed.
		    PopulateCellWindows(parent);

		    if ( colsNumber > 0 )
		    {
			    // Cells share the parent's size minus its inset; the inset is added back to
			    // newWidth and newHeight after balancing.
			    Window.Spacing inset = new Window.Spacing();
			    parent.GetInsetSpacing( ref inset );
			    int avail_width = width - inset.WidthSpacing();
			    int avail_height = height - inset.HeightSpacing();
			
			    PopulateWidthAndHeight( avail_width, avail_height );
			
			    int iterationNumber = 0;
			    bool doIter = true;
			    // Repeats while some child ends up larger than its cell. Each pass raises that
			    // column's or row's minimum to the child's real size and balances again.
			    while( doIter )
			    {
				    doIter = false;
				
				    bool autoW, autoH;
				    if( parent.m_layout != null ) {
					    // For a by-content parent, BalanceDim may return more than was available;
					    // the available size is raised to match, so the next pass balances within
					    // the grown table.
					    autoW = parent.m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT;
					    autoH = parent.m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT;

					    newWidth = BalanceDim( avail_width, ref widths, autoW );
					    newHeight = BalanceDim( avail_height, ref heights, autoH );

					    //Учтем, что ширина и/или высота таблицы не предоставлена. Выделим под нее ресурс.
                        if (autoW && (avail_width < newWidth))
                            avail_width = newWidth;
                        if (autoH && (avail_height < newHeight))
                            avail_height = newHeight;
				    }
				    else {
					    newWidth = BalanceDim( avail_width, ref widths, false );
					    newHeight = BalanceDim( avail_height, ref heights, false );
				    }
				    // newWidth and newHeight include the inset, giving the full size LayoutTable
				    // may apply to the parent.
				    newWidth += inset.WidthSpacing();
				    newHeight += inset.HeightSpacing();
				
				    int rowsNumber = rows.Count;
				    // Cells are laid out from the inset's top-left corner. x moves by each
				    // column's width and y by each row's height, including empty cells.
				    int y = inset.top;
				    for( int j = 0; j < rowsNumber; j++ )
				    {
                        UnitValues v = heights[j];
					    int x = inset.left;
					
					    for( int i = 0; i < colsNumber; i++ )
					    {
                            UnitValues a = widths[i];
						    Cell cell = GetCell( i, j );
						    if( cell != null && cell.w != null )
						    {
							    int width2 = a.computedValue;
							    int height2 = v.computedValue;
							
							    Window w = cell.w;
							    Layout l = w.m_layout;
							    int colSpan;
                                // Spanned widths and heights are added up but stop at the grid's
                                // edge. A colspan-3 cell in column 3 of a 5-column grid covers
                                // only columns 3 and 4.
                                for (colSpan = 1; colSpan < l.colspan && i + colSpan < colsNumber; ++colSpan)
							    {
								    width2 += widths[ i + colSpan ].computedValue;
							    }
							    int rowSpan;
                                for (rowSpan = 1; rowSpan < l.rowspan && j + rowSpan < rowsNumber; ++rowSpan)
							    {
								    height2 += heights[ j + rowSpan ].computedValue;
							    }
							
							    // The window gets the cell's rectangle minus its outset, placed at
							    // the cell origin plus the outset's left and top.
							    int dx = width2 - l.outset.WidthSpacing();
							    int dy = height2 - l.outset.HeightSpacing();
							
							    w.SetRect( x + l.outset.left, y + l.outset.top, dx, dy, forceLayout );
							
							
							    // SetRect may have closed the child or marked it for shutdown;
							    // such a child is not marked as layouted and does not widen its
							    // cell.
							    if( ( w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) == 0 )
							    {
								    // Marks the child as placed by the grid; HandleLayout skips
								    // children that carry this flag.
								    w.SetFlags( FLAG_LAYOUTED );
								
								
								    // если размер получился больше выделенного, то расширим ячейку и изменим номинальный размер ячейки
								
								    if( (l.colspan == 1) && (w.Width() > dx) )
								    {
									    // The child took more room than its cell allowed, for
									    // example by content sizing or a minimum. With dx 100, a
									    // 120-wide child and outset 10, the column minimum and
									    // computedValue become 130 and another pass runs. Spanning
									    // children never widen a single column.
									    a.Add( l.width, l.outset.WidthSpacing() );
									
									    width2 = w.Width() + l.outset.WidthSpacing();
								    
									    a.minValue = (short)MathLib.Max( a.minValue, width2 );
									    if( a.computedValue < width2 )
									    {
										    a.computedValue = width2;
										    doIter = true;
									    }
								    }
								    if( (l.rowspan == 1) && (w.Height() > dy) )
								    {
									    v.Add( l.height, l.outset.HeightSpacing() );
									    height2 = w.Height() + l.outset.HeightSpacing();
									
									    v.minValue = (short)MathLib.Max( v.minValue, height2 );
									    if( v.computedValue < height2 )
									    {
										    v.computedValue = height2;
									    doIter = true;
									    }
								    }
							    }
						    }
						
						    x += a.computedValue;
					    }
					
					    y += v.computedValue;
				    }
				    ++iterationNumber;
			    }
		    }
	    }
    };

	//! Класс обработчика событий.
    public class EventListener
    {
	    /// <summary>
	    /// The owner is the window that created the listener. When the listener is attached to
	    /// another window, the owner's m_ownerListenerRefsNumber counts it. An m_type of NOTHING
	    /// marks a removed listener that HandleFreeEventListeners will unlink.
	    /// </summary>
	    public Window m_owner;
	    /// <summary>
	    /// A command of 0 matches every command of the listener's type in DispatchEventListeners.
	    /// </summary>
	    public int m_cmd;
        public Event.EType m_type;
	    public EventListener m_nextListener;
	
        public EventListener(Window p_owner, Event.EType p_type, int p_cmd)
	    {
		    m_nextListener = null;
		    m_owner = p_owner;
		    m_cmd = p_cmd;
		    m_type = p_type;
	    }
	
	    //! Уничтожить обработчик.
	    public virtual void Dispose()
	    {
	    }
	
	    //! Обработать событие.
        public virtual void OnEvent(Window sender, ref Event e)
	    {
	    }
	
	    //! Вручную запустить обработчик событий.
        public bool RunEvent(Window p_sender)
	    {
		    // Runs OnEvent with a default event and reports whether the handler cleared it.
		    Event e = new Event();
		    return RunEvent( p_sender, ref e );
	    }
	
	    //! Вручную запустить обработчик событий.
        public bool RunEvent(Window p_sender, ref Event e)
	    {
		    // OnEvent receives e2, and the result reports whether e2 was cleared.
		    Event e2 = e;
		    OnEvent( p_sender, ref e2 );
		    return e2.IsClear();
	    }
    }

	//! Спецификация размера.
	//! Если указано только одно значение, оно применяется для всех границ.
	//! Если указано два значения, то первое применяется для горизонтальных границ,
	//! второе для вертикальных.
	//! Если указано четыре значения, то они применяются для верхней, правой, нижней и
	//! левой верхней, соответственно.
	public class Spacing
    {
        public short top;
        public short right;
        public short bottom;
        public short left;

        public Spacing()
	    {
		    top = 0;
		    right = 0;
		    bottom = 0;
		    left = 0;
	    }

        /// <summary>
        /// The order is top, right, bottom, left; each value is cast to short.
        /// </summary>
        public Spacing(int p_top, int p_right, int p_bottom, int p_left)
	    {
		    top = (short)p_top;
		    right = (short)p_right;
		    bottom = (short)p_bottom;
		    left = (short)p_left;
	    }

        /// @brief Вернет размер по ширине
        public int WidthSpacing()
        {
            // For new Spacing(5, 10, 5, 20): WidthSpacing is 30 and HeightSpacing is 10.
            return (int)(this.right + this.left);
        }

        /// @brief Вернет размер по высоте
        public int HeightSpacing()
        {
            return (int)(this.top + this.bottom);
        }

	//! Проверить на равенство с другим Spacing.
        public bool IsEqual(Spacing b)
	    {
		    // The spacing setters compare with IsEqual so that an unchanged value does not trigger
		    // LayoutChanged.
		    return (top == b.top)
			    && (right == b.right)
			    && (bottom == b.bottom)
			    && (left == b.left);
	    }
	}

	//! Спецификация размера одного юнита.
	public class UnitValue
	{
        /// <summary>
        /// The meaning of value depends on type: pixels for UT_DESIRED, a percentage for
        /// UT_PERCENT, ignored otherwise. minValue and maxValue of 0 mean no limit.
        /// </summary>
        public short value;
        public short minValue;
        public short maxValue;
        public EUnitType type;

        public UnitValue()
	    {
		    type = EUnitType.UT_AUTO;
		    value = 0;
		    minValue = 0;
		    maxValue = 0;
	    }

        public UnitValue(EUnitType p_type, short p_value, int p_min, int p_max)
	    {
		    minValue = (short)p_min;
		    maxValue = (short)p_max;
		    value = p_value;
            type = p_type;
	    }

	    //! Вернуть значение value как масштабное значение относительно единицы.
        public float Scale()
	    {
		    // A percentage of 50 becomes 0.5.
		    return value * 0.01f;
	    }

	    //! Проверить на равенство с другим UnitValue.
        public bool IsEqual(UnitValue b)
	    {
		    // The size setters use this to skip LayoutChanged when the spec is unchanged.
		    return (minValue == b.minValue) && (value == b.value) && (type == b.type) && (maxValue == b.maxValue);
	    }
	}

	//! Данные для механизма размещения.
	public class Layout
    {
		/// <summary>
		/// outset is the margin kept around this window inside its parent; inset is the padding
		/// this window keeps around its own children.
		/// </summary>
		public Spacing	outset = new Spacing();
		public Spacing	inset = new Spacing();

		public UnitValue	width = new UnitValue();
        public UnitValue height = new UnitValue();

		/// <summary>
		/// Chooses how the parent places this window. A new Layout starts at LT_SIMPLE (0); the
		/// Window constructor switches it to LT_ALIGN.
		/// </summary>
		public ELayoutType	type;
	
		//! Для механизма размещения в таблице.
		public byte			cellX;
	    public byte			cellY;
	    /// <summary>
	    /// Set by SetCellPos and zeroed by ClearCellPos. Being bytes, cell coordinates and spans
	    /// are limited to 0..255.
	    /// </summary>
	    public byte			colspan;
	    public byte			rowspan;

		public Layout()
	    {
	    }

		//! Освободить ресурсы.
		public void Dispose()
		{
		}
	}

	//! Сохранение области отсечения с возможностью восстановления.
	public class SaveClipRect
	{
		/// <summary>
		/// The constructor saves the current clip, and Dispose puts it back. The clip is restored
		/// only when Dispose is called.
		/// </summary>
		public com.zenmetor.shared.ICGraphics2d g;
		public com.zenmetor.shared.CRectangle rect = new com.zenmetor.shared.CRectangle();

		public SaveClipRect( ref com.zenmetor.shared.ICGraphics2d ag )
		{
			g = ag;
			rect = g.GetClip();
		}

		//! Восстановить сохраненную область отсечения.
		public virtual void Dispose()
		{
			g.SetClip( rect );
		}
	}

	//! Класс дескриптора состояния.
	public class tStateStackEntry
	{
		/// <summary>
		/// One state: its id and the window shown for it. PopState closes that window.
		/// </summary>
		public int   m_id;
		public		Window	m_pState;
	}

	//! Создать цвет из компонент.
	public static com.zenmetor.shared.Color_A8R8G8B8 ARGB( int a, int r, int g, int b )
	{
		// Builds a colour from alpha, red, green and blue components, in that argument order.
		return new com.zenmetor.shared.Color_A8R8G8B8( a, r, g, b );
	}

	/// <summary>
	/// Drops the animation and the layout, so LayoutType then reports LT_SIMPLE. Links and children
	/// are not touched.
	/// </summary>
	public virtual void Dispose()
	{
		m_easyParams = null;
		m_layout = null;
	}

	protected virtual void LayoutChanged()
	{
		// Marks each ancestor for child layout, starting with the parent. The walk goes higher
		// only while the ancestor is a cell or sizes by content, since only then can its own size
		// change. For example, a parent that is an LT_ALIGN window with fixed sizes is marked and
		// the walk stops.
		for( Window w = m_parent; w != null; w = w.m_parent )
		{
			w.m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
			if( w.LayoutType() != ELayoutType.LT_CELL )
			{
				if( w.m_layout == null ) {
					break;
				}
				if( (w.m_layout.width.type != EUnitType.UT_AUTO_BY_CONTENT) && (w.m_layout.height.type != EUnitType.UT_AUTO_BY_CONTENT) ) {
					break;
				}
			}
		}
	}

	//! Убрать дочернее окно из списка.
	public void Remove(Window w)
	{
		// Unlinks w from this window's direct children and clears its links. If w is not a child,
		// nothing changes.
		Window prev = null;
		for( Window cur = m_child; cur != null; cur = cur.m_next )
		{
			if( cur == w )
			{
				if( prev == null ) {
					m_child = cur.m_next;
				}
				else {
					prev.m_next = cur.m_next;
				}
				if( cur.m_next != null ) {
					cur.m_next.m_parent = this;
				}
				w.m_next = null;
				w.m_parent = null;
				return;
			}
			prev = cur;
		}
	}

    /// <summary>
    /// Stored by SetInterrupt and read by GetInterrupt and ClearInterrupt.
    /// </summary>
    protected int m_interrupt;

	/// <summary>
	/// The number of used entries in m_stateStack; the top entry is at m_stateStackSize - 1.
	/// </summary>
	protected int m_stateStackSize = 0;
	protected tStateStackEntry[]	m_stateStack = new tStateStackEntry[STACK_SIZE];
	
	public Window( bool useDebugFilling = false )
	{
        // Window ids are taken from the static counter in creation order.
        _id = s_id++;
        m_useDebugFilling = useDebugFilling;
		m_windowID = 0;
		m_useDebugBorders = false;
		for( int i = 0; i < STACK_SIZE; i++ )
		{
			m_stateStack[i] = new tStateStackEntry();
		}
		m_stateStackSize = 0;
		
		m_interrupt = 0;
		m_stateID = -1;
		
		m_stateTransitionID = -1;
		m_stateTransitionType = eStateTransitionType.STATE_CHANGE_NONE;
		Window wClear = null;
		
		m_focus	= m_next = m_child = m_parent = wClear;
		m_top	= m_left = 0;
		// A new window starts at (0,0) with the application's width and height, so it covers the
		// screen until it is placed.
		m_width	= (short) WindowApp.Width();
		m_height	= (short) WindowApp.Height();
		
		m_flags	= FLAGS_DEFAULT;
		m_align = ALIGN_JUSTIFY;
		m_easyParams = null;
		m_layout = null;
		m_opacity = 1.0f;
		m_listeners = null;
		m_ownerListenerRefsNumber = 0;

		
		// Creates the layout record. With no parent yet, LayoutChanged has no ancestor to mark.
		SetLayoutType( ELayoutType.LT_ALIGN );
	}

	public Window Parent()
	{
		return m_parent;
	}

	public Window FrontChild()
	{
		return m_child;
	}

	public Window Next()
	{
		return m_next;
	}

	public virtual int Top()
	{
		return m_top;
	}

	public virtual int Left()
	{
		return m_left;
	}

	//! Определить ширину окна.
	public virtual int Width()
	{
		return m_width;
	}

	//! Определить высоту окна.
	public virtual int Height()
	{
		return m_height;
	}

	//! Получить флаги.
	public int Flags()
	{
		return m_flags;
	}

	//! Проверить флаг на наличие установки.
	public bool Flag( int p_flag )
	{
		// True only when every bit of p_flag is set. Flag(FLAG_VISIBLE | FLAG_CLOSED) needs both
		// bits, and Flag(0) is always true.
		return ( (m_flags & p_flag) == p_flag );
	}

	//! Получить значение выравнивания.
	public int Align()
	{
		return m_align;
	}

	//! Получить значение прозрачности.
	public float Opacity()
	{
		return m_opacity;
	}

	//! Получть ширину родителя.
	public int ParentWidth()
	{
		// Reads the parent's stored width rather than its virtual Width(), and uses the
		// application width for a root window.
		if( m_parent == null ) {
			return WindowApp.Width();
		}
		return m_parent.m_width;
	}

	//! Получить высоту родителя.
	public int ParentHeight()
	{
		if( m_parent == null ) {
			return WindowApp.Height();
		}
		return m_parent.m_height;
	}

	//! Выставить флаги.
	public void SetFlags( int p_flags )
	{
		// Flag changes cause no layout or repaint notification.
		m_flags |= p_flags;
	}

	//! Убрать флаги.
	public void ClearFlags( int p_flags )
	{
		m_flags &= ~p_flags;
	}

	//! Убрать и выставить флаги одним действием.
	public void ClearAndSetFlags( int clearFlags, int setFlags )
	{
		m_flags &= ~clearFlags;
		m_flags |= setFlags;
	}

	//! Выставить или убрать флаг.
	public void SetFlag( int flag, bool value )
	{
		if( value ) {
			SetFlags( flag );
		}
		else {
			ClearFlags( flag );
		}
	}

	//! Выставить выравнивание.
	public void SetAlign( int align )
	{
		// Ancestors are marked for relayout only when the value actually changes.
		if( m_align != align ) {
			m_align = align;
			LayoutChanged();
		}
	}

	//! Выставить прозрачность.
	public void SetOpacity( float value )
	{
		// Opacity is passed through MathLib.Clamp with the bounds 0 and 1 before it is stored.
		m_opacity = MathLib.Clamp( value, 0.0f, 1.0f );
	}

	//! Выставить устанавливаемый в данный момент фокус.
	public void SetFocus( Window childWindow )
	{
		// Only records the child. HandleUpdate moves FLAG_FOCUSED to it on the next pass, while
		// this window is itself focused.
		m_focus = childWindow;
	}

	//! Сообщить родителю о завершении открытия окна.
	public void FinishOpening()
	{
		ClearFlags( FLAG_OPENING );
	}

	//! Сообщить родителю о завершении закрытия окна.
	public void FinishClosing()
	{
		// Closing ends at once here; there is no delay for an animation.
		Close();
	}

	//! Сообщить родителю о завершении эффекта открытия/закрытия
	public void FinishAuto()
	{
		// When both opening and closing are set, opening wins.
		if( (m_flags & FLAG_OPENING) != 0 ) {
			FinishOpening();
		}
		else if( (m_flags & FLAG_CLOSING) != 0 ) {
			FinishClosing();
		}
	}

	//! Событие: пришла пора формировать кешированные данные (точки) перед началом движения окна
	public virtual void OnStartupEasy()
	{
	}

	//! Событие: началось движение
	public virtual void OnEasyStarted()
	{
	}

	//! Событие: закончилось движение
	public virtual void OnEasyFinished()
	{
	}

	//! Событие: движение остановлено
	public virtual void OnEasyStopped()
	{
	}

	//! Начать закрытие окна с эффектом.
	public void StartClosing()
	{
		// Runs the animation backwards with FLAG_CLOSING. A window with no animation is closed
		// immediately by ReverseEasy.
		ReverseEasy();
	}

	//! Тип размещения дочерних окон.
	public ELayoutType LayoutType()
	{
		// A window without a layout record counts as LT_SIMPLE.
		if( m_layout == null ) return ELayoutType.LT_SIMPLE;
		return m_layout.type;
	}

	//! Установить тип размещения окна в родительском окне.
	public void SetLayoutType( ELayoutType value )
	{
		// Asking for LT_SIMPLE without a layout record changes nothing. Any other value creates
		// the record, and a real change marks ancestors for relayout.
		if( m_layout == null ) {
			if( value == Window.ELayoutType.LT_SIMPLE ) {
				return;
			}
			
			m_layout = new Layout();
		}
		
		if( m_layout.type != value ) {
			m_layout.type = value;
			LayoutChanged();
		}
	}

	//! Получить ширину окна.
	public void GetLayoutWidth( out UnitValue	@out )
	{
		// Returns the window's own UnitValue object when the layout exists, so later edits to it
		// change the layout without calling LayoutChanged. Without a layout, it returns a fresh
		// UT_AUTO value.
		@out = ( m_layout != null ) ? m_layout.width : new UnitValue();
	}

	//! Установить ширину окна.
	public void SetLayoutWidth( UnitValue value )
	{
		if( m_layout == null ) {
			m_layout = new Layout();
		}
		
		if( !m_layout.width.IsEqual( value ) ) {
			m_layout.width = value;
			LayoutChanged();
		}
	}

	//! Установить ширину окна.
	public void SetLayoutWidth( EUnitType p_type, int p_value, int p_min, int p_max )
	{
		UnitValue	v = new UnitValue( p_type, (short)p_value, p_min, p_max );
		SetLayoutWidth( v );
	}

	//! Установить ширину окна автоматически.
	public void SetAutoWidth( int p_min = 0, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_AUTO, 0, p_min, p_max );
		SetLayoutWidth( v );
	}

	//! Установить ширину окна в пикселях желаемый размер.
	//! Размер не будет меньше указанного размера, если под окно
	//! выделено меньше места, то выделится больше.
	//! Если указан p_max, то окно не будет больше его.
	public void SetDesiredWidth( int p_value )
	{
		// Also makes the value the minimum, so a table column or an aligned child is never given
		// less than this width.
		UnitValue	v = new UnitValue( EUnitType.UT_DESIRED, (short)p_value, p_value, 0 );
		SetLayoutWidth( v );
	}

	//! @brief Define window widh as desired, and specify max and min width
	//
	//! @param p_value Desired width
	//! @param p_min Min width
	//! @param p_max Max width
	public void SetDesiredWidth( int p_value, int p_min, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_DESIRED, (short)p_value, p_min, p_max );
		SetLayoutWidth( v );
	}

	//! Установить ширину окна в долях от ширины родительского окна.
	//! Все окна с установленной такой шириной будут шириной в процентах
	//! от ширины родительского окна за вычетом inset-спецификации родительского окна.
	//! Минимальную и максимальную можно не указывать.
	//! p_value - значение в процентах.
	public void SetPercentWidth( int p_value, int p_min = 0, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_PERCENT, (short)p_value, p_min, p_max );
		SetLayoutWidth( v );
	}

	//! Установить автовычисление ширины окна исходя из размеров дочерних окон.
	//! Минимальную и максимальную ширину можно не указывать.
	public void SetWidthByContent( int p_min = 0, int p_max = 0 )
	{
		// Width 0 asks SetRect and LayoutTable to grow the window to fit its children, within
		// p_min and p_max.
		UnitValue	v = new UnitValue( EUnitType.UT_AUTO_BY_CONTENT, 0, p_min, p_max );
		SetLayoutWidth( v );
	}

	//! Получить высоту окна.
	public void GetLayoutHeight( ref UnitValue	@out )
	{
	        @out = ( m_layout != null ) ? m_layout.height : new UnitValue();
	}
	
	public float GetLayoutHeight()
	{
		UnitValue height = new UnitValue();
		GetLayoutHeight(ref height);
		// Returns the raw value whatever its unit type, so a percentage of 50 reads as 50.
		return height.value;
	}

	//! Установить высоту окна.
        public void SetLayoutHeight( ref UnitValue value )
	{
		if( m_layout == null ) {
			m_layout = new Layout();
		}
		
		// Keeps the passed object itself, so later changes to it change the layout without calling
		// LayoutChanged.
		if( !m_layout.height.IsEqual( value ) ) {
			m_layout.height = value;
			LayoutChanged();
		}
	}

	//! Установить высоту окна.
	public void SetLayoutHeight( EUnitType p_type, int p_value, int p_min, int p_max )
	{
		UnitValue	v = new UnitValue( p_type, (short)p_value, p_min, p_max );
                SetLayoutHeight( ref v );
	}

	//! Установить высоту окна автоматически.
	public void SetAutoHeight( int p_min = 0, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_AUTO, 0, p_min, p_max );
                SetLayoutHeight( ref v );
	}

	//! Установить высоту окна в пикселях желаемый размер.
	//! Размер не будет меньше указанного размера, если под окно
	//! выделено меньше места, то выделится больше.
	//! Если указан p_max, то окно не будет больше его.
	public void SetDesiredHeight( int p_value )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_DESIRED, (short)p_value, p_value, 0 );
                SetLayoutHeight( ref v );
	}

	//! @brief Define window height as desired, and specify max and min height
	//
	//! @param p_value Desired height
	//! @param p_min Min height
	//! @param p_max Max height
	public void SetDesiredHeight( int p_value, int p_min, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_DESIRED, (short)p_value, p_min, p_max );
                SetLayoutHeight( ref v );
	}

	//! Установить высоту окна в долях от высоты родительского окна.
	//! Все окна с установленной такой высотой будут высотой в процентах
	//! от высоты родительского окна за вычетом inset-спецификации родительского окна.
	//! Минимальную и максимальную можно не указывать.
	//! p_value - значение в процентах.
	public void SetPercentHeight( int p_value, int p_min = 0, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_PERCENT, (short)p_value, p_min, p_max );
                SetLayoutHeight( ref v );
	}

	//! Получить высоту окна в долях от высоты родительского окна для ячейки.
	public float GetPercentHeight()
	{
		// Returns the raw height value for a cell window whatever its unit type, and -1 for any
		// other layout type.
		if( m_layout.type == ELayoutType.LT_CELL )
		{
			return m_layout.height.value;
		}
		
		return -1;
	}

	//! Установить автовычисление высоты окна исходя из размеров дочерних окон.
	//! Минимальную и максимальную ширину можно не указывать.
	public void SetHeightByContent( int p_min = 0, int p_max = 0 )
	{
		UnitValue	v = new UnitValue( EUnitType.UT_AUTO_BY_CONTENT, 0, p_min, p_max );
                SetLayoutHeight( ref v );
	}

	//! Получить внешние отступы окна.
	public void GetOutsetSpacing( ref Spacing	@out )
	{
		// Returns the layout's own Spacing object when there is a layout, and a zero Spacing
		// otherwise.
		@out = ( m_layout != null ) ? m_layout.outset : new Spacing();
	}

	//! Получить внутренние отступы окна.
        public void GetInsetSpacing( ref Spacing @out )
	{
		@out = ( m_layout != null ) ? m_layout.inset : new Spacing();
	}

	//! Установить внешние отступы окна.
        public void SetOutsetSpacing( ref Spacing sp )
	{
		if( m_layout == null ) {
			m_layout = new Layout();
		}
		
		// Keeps the passed Spacing object itself, so later edits to it bypass the comparison and
		// LayoutChanged.
		if( !m_layout.outset.IsEqual( sp ) ) {
			m_layout.outset = sp;
			LayoutChanged();
		}
	}

	//! Установить внешние отступы.
	public void SetOutsetSpacing( int value )
	{
		// One value applies to all four sides.
		Spacing	sp = new Spacing( value, value, value, value );
                SetOutsetSpacing( ref sp );
	}

	//! Установить внешние отступы.
	public void SetOutsetSpacing( int vert, int horiz )
	{
		// vert goes to top and bottom, horiz to right and left.
		Spacing	sp = new Spacing( vert, horiz, vert, horiz );
                SetOutsetSpacing( ref sp );
	}

	//! Установить внешние отступы.
	public void SetOutsetSpacing( int top, int right, int bottom, int left )
	{
		Spacing	sp = new Spacing( top, right, bottom, left );
                SetOutsetSpacing( ref sp );
	}

	//! Установить внутренние отступы окна.
        public void SetInsetSpacing( ref Spacing sp )
	{
		if( m_layout == null ) {
			m_layout = new Layout();
		}
		
		if( !m_layout.inset.IsEqual( sp ) ) {
			m_layout.inset = sp;
			LayoutChanged();
		}
	}

	//! Установить внутренние отступы окна.
	public void SetInsetSpacing( int value )
	{
		Spacing	sp = new Spacing( value, value, value, value );
                SetInsetSpacing( ref sp );
	}

	//! Установить внутренние отступы окна.
	public void SetInsetSpacing( int vert, int horiz )
	{
		Spacing	sp = new Spacing( vert, horiz, vert, horiz );
                SetInsetSpacing( ref sp );
	}

	//! Установить внутренние отступы окна.
	public void SetInsetSpacing( int top, int right, int bottom, int left )
	{
		Spacing	sp = new Spacing( top, right, bottom, left );
                SetInsetSpacing( ref sp );
	}

	//! Установить позицию окна как ячейку таблицы.
	public void SetCellPos( int x, int y, int colspan = 1, int rowspan = 1 )
	{
		
		if( m_layout == null ) {
			m_layout = new Layout();
		}
		
		// Forces the window into cell layout, with coordinates and spans cast to bytes. Any change
		// marks ancestors for relayout.
		if( (m_layout.type != ELayoutType.LT_CELL) || (m_layout.cellX != x) || (m_layout.cellY != y)
		    || (m_layout.colspan != colspan) || (m_layout.rowspan != rowspan) )
		{
			m_layout.type = ELayoutType.LT_CELL;
			m_layout.cellX = (byte)x;
			m_layout.cellY = (byte)y;
			m_layout.colspan = (byte)colspan;
			m_layout.rowspan = (byte)rowspan;
			LayoutChanged();
		}
	}

	//! Очистить ячейку таблицы и перенести окно в разметку "кушать подано".
	public void ClearCellPos()
	{
		// Switches any non-simple layout, including LT_ALIGN, to LT_SIMPLE and zeroes the cell
		// data; the spacing and size specs are kept.
		if( (m_layout != null) && (m_layout.type != ELayoutType.LT_SIMPLE)) {
			m_layout.type = ELayoutType.LT_SIMPLE;
			m_layout.cellX = 0;
			m_layout.cellY = 0;
			m_layout.colspan = 0;
			m_layout.rowspan = 0;
			LayoutChanged();
		}
	}

	//! Искать дочернее окно по координатам ячейки.
	//! Будет искать только те окна, которые были layouted.
	public Window FindCell( int x, int y)
	{
		// Matches only layout type and cell coordinates, not flags, and returns the first match in
		// list order, that is the front-most one.
		for( Window w = m_child; w != null; w = w.m_next )
		{
			if( (w.m_layout != null) && (w.m_layout.type == ELayoutType.LT_CELL)
			    && (w.m_layout.cellX == x) && (w.m_layout.cellY == y) )
			{
				return w;
			}
		}
		
		return null;
	}
	
	//! Вернуть X компоненту клетки таблицы.
	//! Позволяет определить положение окна в таблице.
	public int LayoutCol()
	{
		// Gives 0 without a layout, which cannot be told apart from column 0.
		if( m_layout == null ) return 0;
		return m_layout.cellX;
	}

	//! Вернуть Y компоненту клетки таблицы.
	//! Позволяет определить положение окна в таблице.
	public int LayoutRow()
	{
		if( m_layout == null ) return 0;
		return m_layout.cellY;
	}

	//! Освободить layout.
	public void FreeLayout()
	{
		// Discards spacing, sizes and cell data, so the window becomes LT_SIMPLE.
		if( m_layout != null ) {
			m_layout = null;
			LayoutChanged();
		}
	}

	//! Поиск среди дочерних окон заданного окна.
	public bool IsChildExisting(Window childWindow)
	{
		// Checks direct children only; IsWindowExisting searches the whole subtree.
		if (childWindow != null) {
			for (Window w = m_child; w != null; w = w.m_next) {
				if (w == childWindow) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsWindowExisting(Window window)
	{
		if (window == null) {
			return false;
		}

		// Direct children are checked before any subtree is searched. The window itself is not
		// counted as existing in its own tree.
		for (Window child = m_child; child != null; child = child.m_next) {
			if (child == window) {
				return true;
			}
		}

		for (Window child = m_child; child != null; child = child.m_next) {
			if (child.IsWindowExisting(window)) {
				return true;
			}
		}

		return false;
	}

	//! Проверить, является ли данное окно дочерним окном parent.
	//! Проверка рекурсивная по m_parent.
	public bool IsChildOf(Window parent)
	{
		// Walks the parent chain, so it is true for any ancestor and false when parent is this
		// window.
		if (parent != null) {
			for (Window mp = m_parent; mp != null; mp = mp.m_parent) {
				if (mp == parent) {
					return true;
				}
			}
		}
		return false;
	}

	//! Закрыть окно.
	public virtual void Close()
	{
		// A second call does nothing. The window stays in its parent's list: the parent's
		// HandleUpdate calls OnClosed, then marks it ready to shut down and unlinks it on a later
		// pass.
		if( (m_flags & FLAG_CLOSED) == 0 ) {
			ClearAndSetFlags( FLAG_OPENING | FLAG_CLOSING, FLAG_CLOSED );
			// A root window is disposed without its children being closed; a child window closes
			// its own children first.
			if( m_parent == null ) {
				Dispose();
			}
			else {
				for( Window child = m_child; child != null; child = child.m_next ) {
					child.Close();
				}

				Dispose();
			}
		}
	}

	//! Закрыть окно, если оно есть среди дочерних окон.
	public void CloseSafely()
	{
		if (this != null) {
			// Asks the display root to close this window only when it is found somewhere in that
			// tree.
			WindowApp.Display().CloseWindowIfExists(this);
		}
	}

	//! Закрыть конкретное дочернее окно, если оно есть.
	public bool CloseChildIfExists(Window childWindow)
	{
		if (IsChildExisting(childWindow)) {
			childWindow.Close();
			return true;
		}
		return false;
	}

	public bool CloseWindowIfExists(Window w)
	{
		if (IsWindowExisting(w)) {
			w.Close();
			return true;
		}
		return false;
	}

	//! Закрыть все дочерние окна.
	public void CloseChilds() {
		for( Window child = m_child; child != null; child = child.m_next ) {
			child.Close();
		}
	}

	//! Закрыть и удалить все дочерние окна.
	public void DeleteChilds()
	{
		// Tears down every child at once instead of waiting for HandleUpdate. Each child loses
		// focus, gets OnClosed at most once, is unlinked, is marked ready and closed, and has its
		// own children deleted, Shutdown called when initialised, its listeners dropped and the
		// application notified.
		WindowApp app = WindowApp.Instance();

		m_focus = null;
		while (m_child != null) {
			Window child = m_child;
			child.HandleLostFocus();

			if( ((child.m_flags & FLAG_CLOSED_HANDLED) == 0) ) {
				if( ((child.m_flags & FLAG_INITIALIZED) != 0) ) {
					child.OnClosed();
				}
				child.m_flags |= FLAG_CLOSED_HANDLED;
			}
			
			// The child is unlinked before any recursion, so the loop always moves forward even
			// when callbacks change the list.
			m_child = child.m_next;
			child.m_next = null;
			child.m_flags |= FLAG_READY_TO_SHUTDOWN | FLAG_CLOSED;
			
			// Depending on this flag, grandchildren are deleted before Shutdown runs; the
			// unconditional call below deletes any that are left after it.
			if( (child.m_flags & FLAG_DELETE_CHILD_BEFORE_SHUTDOWN) != 0 )
				child.DeleteChilds();
			
			if( ((child.m_flags & FLAG_INITIALIZED) != 0) ) {
				child.m_flags &= ~FLAG_INITIALIZED;
				child.Shutdown();
			}

			child.DeleteChilds();
			child.ShutdownEventListeners();

			child.m_parent = null;
			// The child is not disposed here; its parent link is cleared before the application is
			// told it is destroyed.
			app.OnWindowDestroyed(child);
		}
		m_focus = null;
	}

	//! Добавить дочернее окно в конец списка.
	public void AddToFront(Window w)
	{
		Window	prev = null;

		// Normally the window becomes the new head of the list. A window that is both WAIT_TOP and
		// MODAL is placed after the leading run of modal children instead, so with children M1, M2
		// (modal) and N it goes between M2 and N, and it goes to the head when the first child is
		// not modal.
		if( (w.m_flags & (FLAG_WAIT_TOP | FLAG_MODAL)) == (FLAG_WAIT_TOP | FLAG_MODAL) ) {
			for (Window cur = m_child; cur != null; cur = cur.m_next) {
				if (!cur.Flag(FLAG_MODAL)) {
					break;
				}
				prev = cur;
			}
			if (prev != null) {
				w.m_parent = this;
				w.m_next = prev.m_next;
				prev.m_next = w;
				// Marks this parent, and maybe higher ancestors, for child layout, so the new
				// child is placed on the next layout pass.
				w.LayoutChanged();
				return;
			}
		}

		w.m_parent = this;
		w.m_next = m_child;
		m_child = w;
		w.LayoutChanged();
	}

	//! Добавить дочернее окно в конец списка.
	public virtual void AddToFront(Window w, int col, int row)
	{
		w.SetCellPos( col, row, 1, 1 );
		AddToFront(w);
	}

	//! Добавить дочернее окно в конец списка, установить его как модальное и убрать из очереди восприяти событий.
	public virtual void AddModal(Window w)
	{
		// Modal is set before insertion, so AddToFront's WAIT_TOP|MODAL rule applies only when the
		// caller has also set WAIT_TOP.
		w.SetFlags( FLAG_MODAL );
		AddToFront(w);
	}

	//! Упорядочить дочерние окна.
	//! isFrontMain true - перемещение на вершину, false - перемещение в низ.
	public virtual void Order(Window front, Window back, bool isFrontMain = true) {
		// Does nothing when the two are the same window or back already follows front directly.
		if( (front == back) || (front.m_next == back) ) return;

		// back is unlinked and inserted directly after front.
		if( isFrontMain ) {
			Remove(back);
			back.m_next = front.m_next;
			front.m_next = back;
			back.m_parent = this;
		}
		else {
			// front is unlinked and inserted directly before back, becoming the head when back was
			// the head.
			Remove(front);
			Window prev = null;
			for (Window i = m_child; i != null; i = i.m_next) {
				if (i == back) {
					if (prev == null) {
						m_child = front;
					}
					else {
						prev.m_next = front;
					}
					i = front;
					front.m_next = back;
					front.m_parent = this;
					return;
				}
				prev = i;
			}
		}
	}

	//! Перевести локальные координаты окна (относительно содержащего их родителя)
	//! в глобальные (относительно экрана).
	public virtual int LocalToGlobalX( int ax )
	{
		// Adds this window's own m_left and every ancestor's, so the input is read in this
		// window's own coordinates. For a window at 10 inside a root at 100, LocalToGlobalX(5) is
		// 115.
		for( Window w = this; w != null; w = w.m_parent ) {
			ax += w.m_left;
		}
		return ax;
	}

	//! Перевести локальные координаты окна (относительно содержащего их родителя)
	//! в глобальные (относительно экрана).
	public virtual int LocalToGlobalY( int ay )
	{
		for( Window w = this; w != null; w = w.m_parent ) {
			ay += w.m_top;
		}
		return ay;
	}

	//! Перевести локальные координаты окна (относительно содержащего их родителя)
	//! в глобальные (относительно экрана).
	public virtual void LocalToGlobal( ref int ax, ref int ay )
	{
		for( Window w = this; w != null; w = w.m_parent ) {
			ax += w.m_left;
			ay += w.m_top;
		}
	}

	//! Перевести локальные координаты окна (относительно содержащего их родителя)
	//! в глобальные (относительно экрана).
	public Point LocalToGlobal( Point ap )
	{
		Point p = ap;
		
		for( Window w = this; w != null; w = w.m_parent ) {
			p.x += w.m_left;
			p.y += w.m_top;
		}
		
		return p;
	}

	//! Перевести глобальные координаты окна (относительно экрана) в локальные
	//! (относительно содержащего этот объект родительского окна).
	public int GlobalToLocalX( int ax )
	{
		// The inverse of LocalToGlobalX: for the window above, 115 gives 5.
		return ax - LocalToGlobalX(0);
	}

	//! Перевести глобальные координаты окна (относительно экрана) в локальные
	//! (относительно содержащего этот объект родительского окна).
	public int GlobalToLocalY( int ay )
	{
		return ay - LocalToGlobalY(0);
	}

	//! Перевести глобальные координаты окна (относительно экрана) в локальные
	//! (относительно содержащего этот объект родительского окна).
	public virtual void GlobalToLocal( ref int ax, ref int ay )
	{
		// Finds this window's screen origin by converting (0,0), then subtracts it from the point.
		int x = 0;
		int y = 0;
		LocalToGlobal( ref x, ref y );
		ax -= x;
		ay -= y;
	}

	//! Перевести глобальные координаты окна (относительно экрана) в локальные
	//! (относительно содержащего этот объект родительского окна).
	public virtual Point GlobalToLocal( ref Point p )
	{
		int x = 0;
		int y = 0;
		LocalToGlobal( ref x, ref y );

		return new Point( p.x - x, p.y - y );
	}

	//! Определить, попадает ли точка в область окна (?).
	public virtual bool IsLocalPos( int x, int y )
	{
		// The point is in this window's coordinates. It is inside when 0 <= x < width and 0 <= y <
		// height.
		if (m_layout == null || (m_flags & FLAG_USE_OUTSET_AS_LOCAL_AREA) == 0)
		{
			return (x >= 0) && (x < m_width)
				&& (y >= 0) && (y < m_height);
		}

		// With the flag set, each positive outset widens the area on its side, while negative
		// outsets do not shrink it. With left outset 4, x = -4 is inside and -5 is not.
		return (x >= -MathLib.Max(0, m_layout.outset.left)) && (x < m_width + MathLib.Max(0, m_layout.outset.right))
			&& (y >= -MathLib.Max(0, m_layout.outset.top)) && (y < m_height + MathLib.Max(0, m_layout.outset.bottom));
	}

        public virtual bool IsLocalPos(ref Point p)
    {
        return IsLocalPos(p.x, p.y);
    }

	//! Определить, видно ли данное окно.
	public virtual bool IsVisible()
	{
		// Needs VISIBLE and INITIALIZED with no CLOSED, WAIT_TOP or shutdown bit, and the
		// rectangle must overlap the parent's 0..size area. A window at left -50 with width 50
		// fails, since -50 + 50 > 0 is false.
		return  (m_flags & (FLAG_VISIBLE
		                    | FLAG_CLOSED
		                    | FLAG_WAIT_TOP
		                    | FLAG_INITIALIZED
		                    | FLAG_READY_TO_SHUTDOWN)) == (FLAG_VISIBLE
		                                               | FLAG_INITIALIZED)
			    && (m_left + m_width > 0)
			    && (m_top + m_height > 0)
			    && (m_left < ParentWidth())
			    && (m_top < ParentHeight());
	}

	//! Сделать окно видимым.
	public virtual void Show()
	{
		SetFlag( FLAG_VISIBLE, true );
	}

	//! Сделать окно невидимым.
	public virtual void Hide()
	{
		SetFlag( FLAG_VISIBLE, false );
	}

	//! Определить, происходит ли открывание данного окна.
	public bool IsOpening()
	{
		return (m_flags & FLAG_OPENING) != 0;
	}

	//! Определить, происходит ли закрывание данного окна.
	public bool IsClosing()
	{
		return (m_flags & FLAG_CLOSING) != 0;
	}

	//! Определить, происходит ли открывание или закрывание данного окна.
	public bool IsOpeningOrClosing()
	{
		return (m_flags & (FLAG_OPENING | FLAG_CLOSING)) != 0;
	}

	//! Определить, есть ли у данного окна фокус.
	public bool IsFocused()
	{
		return (m_flags & FLAG_FOCUSED) != 0;
	}

	//! Определить, модальное ли окно или нет.
	public bool IsModal()
	{
		return (m_flags & FLAG_MODAL) != 0;
	}

	//! Определить, проинициализировано ли окно или нет.
	public bool IsInitialized()
	{
		return (m_flags & FLAG_INITIALIZED) != 0;
	}

	//! Определить, закрыто ли окно.
	public bool IsClosed()
	{
		return (m_flags & FLAG_CLOSED) != 0;
	}

	//! Установить размер и позицию окна.
	public virtual void SetRect( int p_x, int p_y, int p_width, int p_height, bool forceLayout = false )
	{
		// The new rectangle is stored before any check, and the old values are kept for the change
		// notifications at the end.
		int oldX = m_left;
		int oldY = m_top;
		int oldWidth = m_width;
		int oldHeight = m_height;
		int left = m_left;
		int top = m_top;
		int width = m_width;
		int height = m_height;
		m_left = (short)p_x;
		m_top = (short)p_y;
		m_width = (short)p_width;
		m_height = (short)p_height;

		// A nested call on the same window only stores the new rectangle; the outer call notices
		// the change through its delta checks.
		if( (m_flags & FLAG_IN_SETRECT) != 0 ) {
			return;
		}

		SetFlags( FLAG_IN_SETRECT );

		if( forceLayout ) {
			SetFlags( FLAG_LAYOUTED );
		}

		// firstPass turns false once content sizing grows the window. After that, OnStartupEasy
		// runs only for a window with no size-dependent alignment.
		bool firstPass = true;
		short deltaWidth = (short)(m_width - width);
		short deltaHeight = (short)(m_height - height);
		int layoutDepth = 0;
		// Each pass calls OnLayout if the size changed, lays out cell children, aligns the other
		// children and may grow the window to its content. The loop ends when no size changed and
		// no child layout is pending.
		while( forceLayout || ((deltaWidth | deltaHeight) != 0) || ((m_flags & FLAG_DELAYED_CHILD_LAYOUT) != 0) )
		{
			if( forceLayout || ((deltaWidth | deltaHeight) != 0) )
			{
				// сдвиг и анимация
				if( m_easyParams != null && (m_flags & FLAG_IN_EASY) == 0 ) {

					// A resize during an animation goes to OnLayoutEasy, which by default cancels
					// the animation. SetRect calls made by UpdateEasy itself (FLAG_IN_EASY set)
					// skip this.
					OnLayoutEasy( left, top, width, height );
				}

				// OnLayout may resize the window through SetSize. Because of the guard, that call
				// only stores the rectangle, so the deltas are measured again below.
				OnLayout();

				// проверим, не поменялся ли размер пока шел OnLayout()
				deltaWidth = (short)(m_width - width);
				deltaHeight = (short)(m_height - height);
			}
			else if( !forceLayout && ((m_flags & FLAG_DELAYED_CHILD_LAYOUT) == 0) ) {
				break;
			}

			// The flag is cleared before children are placed, so a child calling LayoutChanged
			// during this pass marks it again and forces another pass.
			m_flags &= ~FLAG_DELAYED_CHILD_LAYOUT;
			
			// A window without children needs only OnLayout.
			if( m_child == null ) break;
			
			// Places the cell children; for a by-content window it may change m_width or m_height
			// directly, so the deltas are measured again.
			LayoutTable( forceLayout );

			// проверим, не поменялся ли размер пока шел LayoutTable()
			deltaWidth = (short)(m_width - width);
			deltaHeight = (short)(m_height - height);

			int ix;
			int iy;
			int ix2;
			int iy2;
			// ix and iy are the inner origin, while ix2 and iy2 are the inner width and height,
			// not edges. Width 200 with inset left 10 and right 20 gives ix 10 and ix2 170.
			if( m_layout != null ) {
				ix = m_layout.inset.left;
				iy = m_layout.inset.top;
				ix2 = m_width - ix - m_layout.inset.right;
				iy2 = m_height - iy - m_layout.inset.bottom;
			}
			else {
				ix = 0;
				iy = 0;
				ix2 = m_width;
				iy2 = m_height;
			}

			Spacing outset = new Spacing();
			for( Window w = m_child; w != null; w = w.m_next )
			{
				// сдвиг и анимация, если есть изменения размера
				if(  (w.m_flags & (FLAG_LAYOUTED | FLAG_CLOSED | FLAG_INITIALIZED | FLAG_READY_TO_SHUTDOWN)) == FLAG_INITIALIZED ) {

					// Only initialised, open, not yet layouted children are aligned. Cell children
					// and children moving or bubbling in a running animation are skipped unless
					// layout is forced.
					ELayoutType type = w.LayoutType();
					if( (type == ELayoutType.LT_CELL)
					    || ( !forceLayout && (w.m_easyParams != null)
						    && w.m_easyParams.IsRunning()
						    && ( w.m_easyParams.IsMoving()|| w.m_easyParams.IsBubble() ) ) )
					{
						// Skipped children do not reach the ClearFlags at the end of the loop
						// body, so they keep FLAG_LAYOUTED.
						continue;
					}

					w.GetOutsetSpacing( ref outset );
					int newX;
					int newY;
					int newWidth;
					int newHeight;

					// An expanded child fills the inner area; simple children ignore their outset.
					// A by-content axis is given 0 so the child's own SetRect grows it to fit its
					// content.
					if( (w.m_align & ALIGN_EXPAND) != 0) {
						if ( type == ELayoutType.LT_SIMPLE ) {
							newX = ix;
							newY = iy;
							newWidth = ix2;
							newHeight = iy2;
						}
						else {
							newX = ix + outset.left;
							newY = iy + outset.top;
							newWidth = ix2 - outset.WidthSpacing();
							newHeight = iy2 - outset.HeightSpacing();
						}
						if( w.m_layout != null ) {
							if( w.m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT ) {
								newWidth = 0;
							}
							if( w.m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT ) {
								newHeight = 0;
							}
						}
						w.SetRect( newX, newY, newWidth, newHeight, forceLayout );
					}
					else {
						// Other children start from their current rectangle. A size spec in their
						// layout overrides the width or height and stops JUSTIFY from stretching
						// it.
						newX = w.m_left;
						newY = w.m_top;
						newWidth = w.m_width;
						newHeight = w.m_height;
						bool useNewWidth = false;
						bool useNewHeight = false;
						
						if( w.m_layout != null ) {
							if( w.m_layout.width.type == EUnitType.UT_PERCENT )
							{
								// A percentage is taken of the inner size minus the child's
								// outset. With ix2 170, outset 10 and 50%, the width is 80.
								newWidth = MathLib.Round( (float)( ix2 - ( (type == ELayoutType.LT_SIMPLE) ? 0 : outset.WidthSpacing()) ) * w.m_layout.width.Scale() );
								useNewWidth = true;
							}
							else if( w.m_layout.width.type == EUnitType.UT_DESIRED )
							{
								// A desired size uses the value directly; its max is not applied
								// here.
								newWidth = (int)( w.m_layout.width.value );
								useNewWidth = true;
							}
							else if( w.m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT )
							{
								// Width 0 lets the child's own content sizing set the width.
								newWidth = 0;
								useNewWidth = true;
							}

							if( w.m_layout.height.type == EUnitType.UT_PERCENT )
							{
								newHeight = MathLib.Round( (float)( iy2 - ( (type == ELayoutType.LT_SIMPLE) ? 0 : outset.HeightSpacing()) ) * w.m_layout.height.Scale() );
								useNewHeight = true;
							}
							else if( w.m_layout.height.type == EUnitType.UT_DESIRED )
							{
								newHeight = (int)( w.m_layout.height.value );
								useNewHeight = true;
							}
							else if( w.m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT )
							{
								newHeight = 0;
								useNewHeight = true;
							}
						}

						// итерация для выравнивания по горизонтали и вертикали
						for( int i = 0; i < 2; i++ )
						{
							// The second pass runs only when the child ends up a different size
							// from the one requested, so centred, right and bottom positions are
							// computed again from the real size.
							int align = w.m_align;
							// Horizontal placement. Simple children move relative to where they
							// already are, by the parent's size change; other children are placed
							// absolutely from the inset and outset.
							if( (align & ALIGN_HORIZ_CENTER) == ALIGN_HORIZ_CENTER ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									// (ix2 - newWidth) >> 1 halves the free space. With ix 10, ix2
									// 170 and width 50, x is 10 + 60 = 70.
									newX = ix + ( (ix2 - newWidth) >> 1);
								}
								else {
									// Max keeps a child that is wider than the space from starting
									// left of its outset. With ix 10, outset 5 on each side, ix2
									// 170 and width 200, the centred x of -5 becomes 15.
									newX = MathLib.Max( ix + outset.left + ( (ix2 - outset.WidthSpacing() - newWidth) >> 1), ix + outset.left );
								}
							}
							else if( (align & ALIGN_HORIZ_JUSTIFY) == ALIGN_HORIZ_JUSTIFY ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									if( !useNewWidth ) {
										// A simple justified child stretches by the parent's width
										// change, so a parent 20 wider makes it 20 wider.
										newWidth += deltaWidth;
									}
								}
								else {
									newX = ix + outset.left;
									if( !useNewWidth ) {
										newWidth = ix2 - outset.WidthSpacing();
									}
								}
							}
							else if( (align & ALIGN_LEFT) == ALIGN_LEFT ) {
								if( type != ELayoutType.LT_SIMPLE ) {
									newX = ix + outset.left;
								}
							}
							else if( (align & ALIGN_RIGHT) == ALIGN_RIGHT ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									// A simple right-aligned child shifts by the parent's width
									// change, which keeps its distance from the right edge.
									newX += deltaWidth;
								}
								else {
									// With ix 10, ix2 170, width 50 and right outset 5, x is 10 +
									// 170 - 50 - 5 = 125.
									newX = ix + ix2 - newWidth - outset.right;
								}
							}
							
							if( (align & ALIGN_VERT_CENTER) == ALIGN_VERT_CENTER ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									newY = iy + ( (iy2 - newHeight) >> 1);
								}
								else {
									newY = MathLib.Max( iy + outset.top + ( (iy2 - outset.HeightSpacing() - newHeight) >> 1 ), iy + outset.top );
								}
							}
							else if( (align & ALIGN_VERT_JUSTIFY) == ALIGN_VERT_JUSTIFY ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									if( !useNewHeight ) {
										newHeight += deltaHeight;
									}
								}
								else {
									newY = iy + outset.top;
									if( !useNewHeight ) {
										newHeight = iy2 - outset.HeightSpacing();
									}
								}
							}
							else if( (align & ALIGN_TOP) == ALIGN_TOP ) {
								if( type != ELayoutType.LT_SIMPLE ) {
									newY = (iy + outset.top);
								}
							}
							else if( (align & ALIGN_BOTTOM) == ALIGN_BOTTOM ) {
								if( type == ELayoutType.LT_SIMPLE ) {
									newY += deltaHeight;
								}
								else {
									newY = iy + iy2 - newHeight - outset.bottom;
								}
							}
							
							// Minimums are applied after positioning, so a centred child enlarged
							// here is positioned again on the second pass.
							if( w.m_layout != null ) {
								// добавим нужный размер, если параметр задан
								if( w.m_layout.width.minValue > 0 && newWidth < w.m_layout.width.minValue ) {
									newWidth = w.m_layout.width.minValue;
								}
								if( w.m_layout.height.minValue > 0 && newHeight < w.m_layout.height.minValue ) {
									newHeight = w.m_layout.height.minValue;
								}
							}

							w.SetRect( newX, newY, newWidth, newHeight, forceLayout );

							// Stops after one pass when the alignment does not depend on size, or
							// when the child took exactly the requested size.
							if( ((align & (ALIGN_HORIZ_CENTER | ALIGN_VERT_CENTER | ALIGN_RIGHT | ALIGN_BOTTOM)) == 0)
							    || ( (w.Width() == newWidth) && (w.Height() == newHeight) ) ) {
								break;
							}
							
							// скорректируем размер
							if( w.Width() != newWidth ) {
								// Takes the size the child really accepted and keeps it fixed on
								// the second pass.
								newWidth = w.Width();
								useNewWidth = true; // попробуем скорректирвоать через большой сдвиг
							}
							if( w.Height() != newHeight ) {
								newHeight = w.Height();
								useNewHeight = true; // попробуем скорректирвоать через большой сдвиг
							}
						} // for
					} // else of center
				} // ignore only simple layout flag
				
				// Clears the mark on every child reached here, whether aligned or filtered out by
				// the flag test.
				w.ClearFlags( FLAG_LAYOUTED );
			} // emun all childs for right align
			// если окно получилось размером меньше масштаба, то придется сделать повторный
			// layout для дочерних элементов, потому что масштаб мог получиться отличным от
			// исходного.
			// Т.е. родительский размер больше, чем дочерних, а дочерние имеют процентные размеры
			// и эти размеры скломбинируются. Т.о. дочерний размер не может получиться больше
			// исходного.
			if( (m_flags & FLAG_DELAYED_CHILD_LAYOUT) == 0 ) {

				// Once no child layout is pending, a by-content window that is not animating
				// measures its children and may grow. It never shrinks here, and a growth reruns
				// the loop with the new deltas, so OnLayout and the children see the new size.
				if( m_layout != null && ( (m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT)
				                          || (m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT) )
				    && ((m_flags & FLAG_IN_EASY) == 0))
				{
					// p_width and p_height are reused to receive the content size.
					ComputeSizeByContent( ref p_width, ref p_height, true );
					width = m_width;
					height = m_height;
					bool sizeChanged = false;

					// Growth stops at a positive max: content 350 with max 300 and current width
					// 200 gives 300.
					if( (m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT) && (p_width > m_width) ) {
						if( (m_layout.width.maxValue > 0) && (p_width > m_layout.width.maxValue) ) {
							p_width = m_layout.width.maxValue;
							if( p_width > m_width ) {
								m_width = (short)p_width;
								sizeChanged = true;
								firstPass = false;
							}
						}
						else {
							m_width = (short)p_width;
							sizeChanged = true;
							firstPass = false;
						}
					}
					if( (m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT) && (p_height > m_height) ) {
						if( (m_layout.height.maxValue > 0) && (p_height > m_layout.height.maxValue) ) {
							p_height = m_layout.height.maxValue;
							if( p_height > m_height ) {
								m_height = (short)p_height;
								sizeChanged = true;
								firstPass = false;
							}
						}
						else {
							m_height = (short)p_height;
							sizeChanged = true;
							firstPass = false;
						}
					}

					// Without growth the layout is finished.
					if( !sizeChanged ) break;

					deltaWidth = (short)(m_width - width);
					deltaHeight = (short)(m_height - height);
				}
				else break;
			}
			
			layoutDepth++;
		}

		// анимация, если она еще не началась
		if( ((m_flags & FLAG_IN_EASY) == 0)
		    && (m_parent != null) && ((m_parent.m_flags & FLAG_DELAYED_CHILD_LAYOUT) == 0) )
		{
			// The start of the animation is fired only outside UpdateEasy, for a window with a
			// parent that has no child layout pending, and only before a forward animation has
			// started.
			if( (m_easyParams == null) ||
			    (m_easyParams.dirType == EasyLib.EDirType.FORWARD && !m_easyParams.isStarted) )
			{
				// не началось открытие и позиционирование не авто - запустим OnStartupEasy();
				if( firstPass || ((m_align & (ALIGN_HORIZ_CENTER | ALIGN_VERT_CENTER | ALIGN_RIGHT | ALIGN_BOTTOM)) == 0) ) {
					// Lets the window cache animation data and tells SYSTEM_COMMAND listeners
					// through CMD_WIN_START_EASY_EFFECT.
					OnStartupEasy();
					DispatchEventListeners( Event.EType.SYSTEM_COMMAND, CMD_WIN_START_EASY_EFFECT );
				}
			}
		}
		// Notifications come after all layout work: OnRectChanged, the parent's OnChildRectChanged
		// and the listeners fire on any move or resize; OnSizeChanged fires only on a resize.
		bool changed = (oldX != m_left) || (oldY != m_top);
		bool changedSize = (oldWidth != m_width) || (oldHeight != m_height);
		if( changed || changedSize ) {
			OnRectChanged();
			if( m_parent != null ) {
				m_parent.OnChildRectChanged( this );
			}
			DispatchEventListeners( Event.EType.SYSTEM_COMMAND, CMD_WIN_CHANGED_POS );
		}

		if( changedSize ) {
			OnSizeChanged();
		}

		OnSetRectFinished();

		// The guard is cleared last, so rectangle changes made by the notification handlers above
		// are only stored.
		ClearFlags( FLAG_IN_SETRECT );
	}

	//! Установить размер окна.
	public virtual void SetSize( int p_width, int p_height )
	{
		SetRect( m_left, m_top, p_width, p_height, false );
	}

	//! Установить позицию левого верхнего угла окна.
	public virtual void SetCorner( int p_x, int p_y )
	{
		SetRect( p_x, p_y, m_width, m_height, false );
	}

	//! Установить позицию центра окна.
	public virtual void SetCenter( int p_centerX, int p_centerY )
	{
		// Integer halving: width 101 centred at 50 gives left 0.
		SetRect( p_centerX - m_width / 2, p_centerY - m_height / 2, m_width, m_height, false );
	}

	//! Выровнять окно относительно его родителя.
	//! Функция только изменяет размер окна, она не отображает его!
	public virtual void AlignRect(int align)
	{
		AlignRect(Width(), Height(), align);
	}

	//! Выровнять окно относительно его родителя.
	//! Функция только изменяет размер окна, она не отображает его!
	public void AlignRect(int p_width, int p_height, int align)
	{
		int width, height;
		
		Spacing outset = new Spacing();
		
		// Only non-simple windows keep a margin. The copy stops the inset sums below from changing
		// the layout's own outset object.
		if( LayoutType() != ELayoutType.LT_SIMPLE ) {
			GetOutsetSpacing( ref outset );
			outset = new Spacing( outset.top, outset.right, outset.bottom, outset.left );
		}
		
		// A child keeps away from the parent's inset as well. A root window uses the screen size
		// and only its own outset.
		if( m_parent != null ) {
			width = m_parent.Width();
			height = m_parent.Height();
			
			Spacing inset = new Spacing();
			m_parent.GetInsetSpacing( ref inset );
			outset.left += inset.left;
			outset.right += inset.right;
			outset.top += inset.top;
			outset.bottom += inset.bottom;
		}
		else {
			width = WindowApp.Width();
			height = WindowApp.Height();
		}
		
		if((align & ALIGN_EXPAND) != 0) {
			SetRect(outset.left, outset.top, width - outset.WidthSpacing(), height - outset.HeightSpacing());
		}
		else {
			// An axis with no align bit keeps the current position, and width and height come from
			// the arguments.
			int l = m_left;
			int t = m_top;
			int w = p_width;
			int h = p_height;
			
			if((align & ALIGN_HORIZ_CENTER) == ALIGN_HORIZ_CENTER) {
				// Centring ignores outset and inset: parent width 320 and w 100 give l 110.
				l = (width - w) >> 1;
			}
			else if((align & ALIGN_HORIZ_JUSTIFY) == ALIGN_HORIZ_JUSTIFY) {
				l = outset.left;
				w = width - outset.WidthSpacing();
			}
			else if((align & ALIGN_LEFT) == ALIGN_LEFT) {
				l = outset.left;
			}
			else if((align & ALIGN_RIGHT) == ALIGN_RIGHT) {
				// A right-aligned window ends at the parent width minus the right margin: parent
				// 320, w 100 and margin 10 give l 210.
				l = width - w - outset.right;
			}

			if((align & ALIGN_VERT_CENTER) == ALIGN_VERT_CENTER) {
				t = (height - h) >> 1;
			}
			else if((align & ALIGN_VERT_JUSTIFY) == ALIGN_VERT_JUSTIFY) {
				t = outset.top;
				h = height - outset.HeightSpacing();
			}
			else if((align & ALIGN_TOP) == ALIGN_TOP) {
				t = outset.top;
			}
			else if((align & ALIGN_BOTTOM) == ALIGN_BOTTOM) {
				t = height - h - outset.bottom;
			}
			
			SetRect(l, t, w, h);
		}
	}

	//! Установить выравнивание окна и выполнить позиционирование.
	public virtual void SetAlignRect( int align )
	{
		// Stores the alignment, which may mark ancestors for relayout, then places the window at
		// once.
		SetAlign( align );
		AlignRect(align);
	}

	//! Установить выравнивание окна и его размер и выполнить позиционирование.
	public virtual void SetAlignRect( int align, int p_width, int p_height )
	{
		SetAlign( align );
		AlignRect(p_width, p_height, align);
	}

	//! Событие:размер и/или позиция окна изменились.
	public virtual void OnRectChanged()
	{
	}

	//! Событие:размер окна изменился.
	public virtual void OnSizeChanged()
	{
	}

	//! Событие: SetRect() - is finished.
	public virtual void OnSetRectFinished()
	{
	}

	//! Событие: требуется инициализация окна.
	public virtual void Init()
	{
	}

	//! Событие: требуется осуществить очитстку загруженных данных.
	public virtual void Shutdown()
	{
	}

	//! Событие: окно закрылось.
	public virtual void OnClosed()
	{
	}

	//! Событие: требуется восстановить фокус.
	public virtual void OnGetFocus()
	{
	}

	//! Событие: требуется убрать фокус.
	public virtual void OnLostFocus()
	{
	}

	//! Событие: пришел запрос на перекомпоновку содержимого.
	public virtual void OnLayout()
	{
	}

	//! Событие: клавиша нажата.
	public virtual void OnKeyPressed( ref Event e )
	{
	}

	//! Событие: клавиша отжата.
	public virtual void OnKeyReleased( ref Event e )
	{
	}

	//! Событие: пришла команда.
	public virtual void OnCommand(ref Event e)
	{
		// The base class handles only the back command and does not clear the event, so listeners
		// and other windows still receive it.
		switch (e.m_cmd) {
		case CMD_SYSTEM_BUTTON_BACK:
			WindowApp.HandleCommand(this.BackCommand);
			break;
		default:
			break;
		}
	}

	//! Событие: когда получение конкретного события не удалось, то перехватить его - чтобы НЕ было рекурсии!!!
	public virtual void OnUnhandledEvent( ref Event e )
	{
	}

	//! Событие, происходящее с указателем.
	public virtual void OnPointerEvent( ref Event e )
	{
	}

	//! Событие: указатель нажат.
	public virtual void OnPointerPressed( ref Event e )
	{
	}

	//! Событие: указатель перемещен в нажатом состоянии.
	public virtual void OnPointerDragged( ref Event e )
	{
	}

	//! Событие: указатель отжат.
	public virtual void OnPointerReleased( ref Event e )
	{
	}

	//! Событие: дочернее окно получило все статусы для работоспособности.
	public virtual void OnChildInitialized( Window child )
	{
	}

	//! Событие: положение или размер дочернего окна был изменен.
	public virtual void OnChildRectChanged( Window child )
	{
	}

	//! Событие: требование 3D отображения.
	public virtual void Paint3D( ref com.zenmetor.m3g.Graphics3D g )
	{
	}

	//! Событие: приостановка приложения.
	public virtual void OnPause()
	{
	}

	//! Событие: перезагрузка приложения.
	public virtual void OnResume()
	{
	}

	//! Событие: Получено сообщение о сворачивании.
	public virtual void OnEnterBackground()
	{
	}

	//! Событие: Получено сообщение о распахивании.
	public virtual void OnEnterForeground()
	{
	}

	//! Virtual function to specifu, that window should be modal.
	public virtual bool ShouldBeModal() {
		// PushState adds a window through AddModal when this returns true.
		return false;
	}

	#region state machine virtual methods.
	//! вернуть ID текущего состояния.
	public virtual int GetCurState() {
		return m_stateID;
	}

	//! Создать новое состояние.
	public virtual void OnCreateState( out Window pWindow, int id ) {
		// The factory hook used by AddNewState; leaving pWindow null means no state is pushed.
		pWindow = null;
	}

	//! Событие перехода состояния в подчиненное.
	//! Должно быть сгенерировано одним из подчиненных состояний при выставлении флага на переход.
	public virtual void OnStateInterrupt(int id, Window pWindow) {
	}
	#endregion

	public virtual void setWindowID( int windowID ) {
		m_windowID = windowID;
	}

	public virtual int getWindowID() {
		return m_windowID;
	}

	public virtual void setDebugBorders( bool useDebugBorders ) {
		m_useDebugBorders = useDebugBorders;
	}

	//! Вычислить размер контента.
	public virtual void ComputeContentRect( ref int p_left, ref int p_top, ref int p_width, ref int p_height, bool collectSimpleLayoutedChildsOnly )
	{
		// Computes the bounding box of live children including their outsets, in this window's
		// coordinates, and then enlarges it by this window's inset.
		int left = 9999999;
		int top = 9999999;
		int right = -9999999;
		int bottom = -9999999;
		Spacing outset = new Spacing();

		for( Window w = m_child; w != null; w = w.m_next ) {
			if ( (w.m_flags & (FLAG_CLOSED | FLAG_INITIALIZED
			                   | FLAG_READY_TO_SHUTDOWN)) == FLAG_INITIALIZED )
			{
				if( w.LayoutType() != ELayoutType.LT_SIMPLE ) {
					if( collectSimpleLayoutedChildsOnly ) {
						continue;
					}

					w.GetOutsetSpacing( ref outset );
				}
				else {
					outset = new Spacing();
				}

				left = MathLib.Min( left, w.Left() - outset.left );
				top = MathLib.Min( top, w.Top() - outset.top );
				right = MathLib.Max( right, w.Left() + w.Width() + outset.right );
				bottom = MathLib.Max( bottom, w.Top() + w.Height() + outset.bottom );
			}
		}
		
		// No child qualified, so the start values were never replaced; the result is all zero.
		if( left > right ) {
			p_left = p_top = p_width = p_height = 0;
			return;
		}
		
		p_left = left;
		p_top = top;
		p_width = right - left;
		p_height = bottom - top;

		// A box with zero width and height gets no inset added.
		if( (p_width | p_height) != 0 ) {
			Spacing inset = new Spacing();
			GetInsetSpacing( ref inset );
			p_left -= inset.left;
			p_top -= inset.top;
			p_width += inset.WidthSpacing();
			p_height += inset.HeightSpacing();
		}
	}

	//! Сдвинуть на dx, dy простые layouted дочерние окна.
	//! Используется для позиционирования окон в начальной точке и т.п.
	public virtual void MoveSimpleLayoutedChilds( int dx, int dy, bool clearAlign )
	{
		// Moves every open simple-layout child by dx and dy. clearAlign first sets ALIGN_NOTHING,
		// so later parent resizes no longer shift or stretch those children.
		for( Window w = m_child; w != null; w = w.m_next ) {
			if( ( w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) == 0
			    && w.LayoutType() == ELayoutType.LT_SIMPLE )
			{
				if( clearAlign ) {
					w.SetAlign( ALIGN_NOTHING );
				}
				w.SetRect( w.Left() + dx, w.Top() + dy, w.Width(), w.Height() );
			}
		}
	}

	//! Определение размера по максимальному содержимому.
	public virtual void ComputeSizeByContent( ref int width, ref int height, bool skipSimpleLayoutedChilds )
	{
		// Returns only a size: the largest child right and bottom edge plus outset and inset.
		// Non-simple children that are expanded, centred or justified count as inset + outset +
		// their size, since their position depends on this window's size.
		Spacing outset = new Spacing();
		Spacing inset = new Spacing();
		GetInsetSpacing( ref inset );
		// Both results stay 0 when no child qualifies.
		width = height = 0;
		
                for( Window w = m_child; w != null; w = w.m_next ) {
			if( (w.m_flags & (FLAG_CLOSED | FLAG_INITIALIZED | FLAG_READY_TO_SHUTDOWN)) == FLAG_INITIALIZED ) {
                                ELayoutType type = w.LayoutType();
                                if( type != ELayoutType.LT_SIMPLE ) {
					w.GetOutsetSpacing( ref outset );
				}
				else {
					if( skipSimpleLayoutedChilds ) {
						continue;
					}
					outset = new Spacing();
				}
				// For a centred child of width 100 with outset 5 and inset 10 on each side, the
				// width is 10 + 5 + 100 + 5 + 10 = 130.
				if( ( (w.m_align & (ALIGN_EXPAND | ALIGN_HORIZ_CENTER | ALIGN_HORIZ_JUSTIFY)) != 0) && type != ELayoutType.LT_SIMPLE ) {
					width = MathLib.Max( width, inset.left + outset.left + w.Width() + outset.right + inset.right );
				}
				else {
					width = MathLib.Max( width, w.Left() + w.Width() + outset.right + inset.right );
				}
				if( ( (w.m_align & (ALIGN_EXPAND | ALIGN_VERT_CENTER | ALIGN_VERT_JUSTIFY)) != 0)
				    && (type != ELayoutType.LT_SIMPLE) ) {
					height = MathLib.Max( height, inset.top + outset.top + w.Height() + outset.bottom + inset.bottom );
				}
				else {
					height = MathLib.Max( height, w.Top() + w.Height() + outset.bottom + inset.bottom );
				}
			} // ignore only simple layout flag
		} // enum all childs
	}

	//! Расположить дочерние эелементы как таблицу.
	public virtual void LayoutTable( bool forceLayout )
	{
		// A new Table is built on each call, so no grid state is kept between layouts.
		Table t = new Table();

		t.Reflow( this, m_width, m_height, forceLayout );
		
		// Only a window with cell children and a by-content axis takes the table's size.
		if( t.colsNumber == 0 || m_layout == null || ( m_layout.width.type != Window.EUnitType.UT_AUTO_BY_CONTENT
		                                               && m_layout.height.type != Window.EUnitType.UT_AUTO_BY_CONTENT ) )
		{
			return;
		}
		

		// если выровнялось успешно, то изменим размер окна, чтобы он был равен необходимому размеру
		if( (m_easyParams != null) && m_easyParams.IsRunning() && m_easyParams.IsBubble() ) {
			// A running bubble animation keeps control of the window's size.
			return;
		}
		
		if( m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT ) {
			// A cell window only grows to the table size; any other layout type also shrinks to
			// it, then the max is applied.
			if( (m_layout.type != ELayoutType.LT_CELL) || (t.newWidth > m_width) ) {
				m_width = (short)t.newWidth;
				if( (m_layout.width.maxValue > 0) && (m_width > m_layout.width.maxValue) ) {
					m_width = m_layout.width.maxValue;
				}
			}
		}
		
		if( m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT ) {
			if( (m_layout.type != ELayoutType.LT_CELL) || (t.newHeight > m_height) ) {
				m_height = (short)t.newHeight;
				if( (m_layout.height.maxValue > 0) && (m_height > m_layout.height.maxValue) ) {
					m_height = m_layout.height.maxValue;
				}
			}
		}
	}

	//! Отобразить содержимое окна.
	public virtual void Paint( ref com.zenmetor.shared.ICGraphics2d g )
	{
		if( m_useDebugFilling ) {
			// When TimeMS() / 500 is odd COLOR1 is used, otherwise COLOR2, so the colour switches
			// every half second.
			com.zenmetor.shared.Color_A8R8G8B8 fill = ( (WindowApp.TimeMS() / 500) % 2 != 0 ) ? WINDOW_FILL_COLOR1 : WINDOW_FILL_COLOR2;
			com.zenmetor.shared.CDrawUtil.FillRect( 0, 0, (int)m_width, (int)m_height, fill.color );
		}
	}

	//! Запуск присоединенных обработчиков событий по типу и команде.
	public bool DispatchEventListeners( Event.EType p_type, int p_cmd )
	{
		// An event is built only when at least one listener exists; with none the result is false.
		if( m_listeners != null ) {
			Event e = new Event( p_type, (uint)p_cmd, null, null, null );
			return DispatchEventListeners( ref e );
		}
		return false;
	}

	//! Поиск обработчиков событий по типу события и/или по окну и/или по номеру команды.
    public EventListener FindEventListener(EventListener p_start, Window p_owner, Event.EType p_type, int p_cmd, EventListener[] p_prev)
	{
		// Each filter acts as a wildcard when it is NOTHING, 0 or null. p_start continues a search
		// from that listener itself, and p_prev[0] receives the match's predecessor, null when the
		// match is the head.
		EventListener	prev = null;
                EventListener el = (p_start != null) ? p_start : m_listeners;
		while( el != null ) {
			if( ( (p_type == Event.EType.NOTHING) || (p_type == el.m_type) )
			    && ( (p_cmd == 0) || (p_cmd == el.m_cmd) )
			    && ( (p_owner == null) || (p_owner == el.m_owner) ) ) {
				if( p_prev != null ) {
					p_prev[ 0 ] = prev;
				}
				
				return el;
			}
                        prev = el;

                        el = el.m_nextListener;
		}
		
		return null;
	}

	//! Подключить к окну-sender обработчик событий.
        public virtual void ListenEvent(Window p_sender, EventListener p_listener)
	{
		// Attaches the listener to the sender window; nothing is attached when p_sender is null.
		if( p_sender != null ) {
			p_sender.AddEventListener( p_listener );
		}
		else {
			p_listener = null;
		}
	}

	//! Добавить обработчик событий к окну.
        public virtual void AddEventListener(EventListener p_listener)
	{
		// Pushes at the head, so the newest listener is dispatched first. Only a listener owned by
		// another window counts in its owner's reference count.
		p_listener.m_nextListener = m_listeners;
		m_listeners = p_listener;
		if( (p_listener.m_owner != null) && (p_listener.m_owner != this) ) {
			p_listener.m_owner.m_ownerListenerRefsNumber++;
		}
	}

	//! Удалить обработчик событий из окна.
        public virtual void RemoveEventListener(EventListener el)
	{
                // Marks the listener as removed instead of unlinking it, so a removal during
                // DispatchEventListeners does not break the chain being walked.
                // HandleFreeEventListeners unlinks it later.
                for (EventListener ell = m_listeners; ell != null; ell = ell.m_nextListener)
                {
                    if (ell == el) {
				if( (ell.m_owner != null) && (ell.m_owner != this) ) {
                                        ell.m_owner.m_ownerListenerRefsNumber--;
				}

                                ell.m_owner = null;
				ell.m_type = Event.EType.NOTHING;
				return;
			}
		}
	}

	//! Удалить обработчики событий из окна по типу события и/или по окну и/или по номеру команды.
	public virtual void RemoveEventListener( Window p_owner, Event.EType p_type, int p_cmd )
	{
                for (EventListener el = m_listeners; el != null; el = el.m_nextListener)
                {

                    if (((p_type == Event.EType.NOTHING) || (p_type == el.m_type))
				    && ((p_cmd == 0) || (p_cmd == el.m_cmd))
				    && ((p_owner == null) || (p_owner == el.m_owner)))
			{
                        // The owner's count is reduced only while the owner is still in the
                        // display tree.
                        if (el.m_owner != null && el.m_owner != this && (WindowApp.Display().IsWindowExisting(el.m_owner)))
                                    el.m_owner.m_ownerListenerRefsNumber--;
                        el.m_owner = null;
                        el.m_type = Event.EType.NOTHING;
			}
		}
	}

	//! Вычистить удалённые обработчики событий из окна.
	public virtual void HandleFreeEventListeners()
	{
		// Unlinks every listener marked NOTHING. prev only ever points at a live listener, so runs
		// of dead ones are bridged.
		EventListener	prev = null;
                EventListener el = m_listeners;

		while( el != null ) {
                    EventListener next = el.m_nextListener;
                   if (el.m_type == Event.EType.NOTHING) {
				if( prev == null ) {
					m_listeners = next;
				}
				else {
					prev.m_nextListener = next;
				}

                                el.m_nextListener = null;
				el.m_type = Event.EType.NOTHING;
                                el = null;
			}
                   if (el != null) {
                       prev = el;
                   }
                   el = next;
		}
	}

	//! Вычистить себя из всех обработчиков других событий.
	public virtual void RemoveThisEventListenerFromApp()
	{
                // Sweeps the whole display tree for listeners owned by this window, then sets the
                // count to zero.
                if (m_ownerListenerRefsNumber != 0) {

			WindowApp.Display().RemoveOwnerEventListener_r(this);
			m_ownerListenerRefsNumber = 0;
		}
	}

	//! Вычистить себя из всех обработчиков других событий (рекурсивная функция).
	public virtual void RemoveOwnerEventListener_r( Window p_owner )
	{
                RemoveEventListener(p_owner, Event.EType.NOTHING, 0);

                // Stops going into further children once the owner's count reaches zero.
                for (Window w = m_child; w != null && p_owner.m_ownerListenerRefsNumber != 0; w = w.m_next) {
                    w.RemoveOwnerEventListener_r(p_owner);
		}
	}

	//! Вычистить все обработчики событий из себя и все обработчики событий из других окон которые имеют ссылки на данное окно.
	public virtual void ShutdownEventListeners()
	{
		// Drops this window's own listeners first, then the listeners it owns on other windows.
		if( m_listeners != null ) {
                    RemoveEventListener(null, Event.EType.NOTHING, 0);
			HandleFreeEventListeners();
		}
       
            RemoveThisEventListenerFromApp();
	}
	
	//! Запуск присоединенных обработчиков событий.
        public bool DispatchEventListeners(ref Event e)
	{
                // Listeners must match the type exactly, and their command must be 0 or equal
                // e.m_cmd. The walk stops when a listener clears the event (result true) or when
                // the window closes during a handler.
                if (e.IsClear()) {
			return false;
		}

                for (EventListener el = m_listeners; el != null && !IsClosed(); el = el.m_nextListener) {
                    if (el.m_type == e.m_type) {
                        if (el.m_cmd == 0 || el.m_cmd == e.m_cmd) {
                            el.OnEvent(this, ref e);
                            if (e.IsClear()) {
					return true;
				}
			}
		}
		}

                return false;
	}

	//! Общий обработчик событий.
        public bool DispatchEvent(ref Event e)
	{
		// Handles one event for this window alone, converting pointer coordinates to local ones.
		// It returns true and records this window in e.m_window when the event ends up cleared.
		switch( e.m_type ) {
		case Event.EType.POINTER_PRESSED:
		case Event.EType.POINTER_DRAGGED:
		case Event.EType.POINTER_RELEASED:
			{
                // The global coordinates are saved so they can be put back before returning;
                // parents and siblings see the same global values.
                short pointerID = (short)e.ParamsUint(2);
                short savedX = (short)e.ParamsUint(POINTER_X_PARAM_ID);
                short savedY = (short)e.ParamsUint(POINTER_Y_PARAM_ID);
                int x = e.ParamsUint(POINTER_X_PARAM_ID);
                int y = e.ParamsUint(POINTER_Y_PARAM_ID);
				GlobalToLocal( ref x, ref y );
				e.m_params[ POINTER_X_PARAM_ID ] = x;
				e.m_params[ POINTER_Y_PARAM_ID ] = y;
				Window	pointerCapture = WindowApp.PointerCapture( e.ParamsUint( 2 ) );
				// A press is always allowed past the capture filter; other pointer events pass it
				// when captured-only filtering is off or this window holds the capture. Then the
				// holder of the capture passes, or local filtering is off, or the point must lie
				// inside. A press outside sets e.m_skipChildren, so HandleEvent does not pass it
				// to the children.
				bool pressed = e.m_type == Event.EType.POINTER_PRESSED;

				// проверка на разрешение обработки данного события.
				if( (pressed || (m_flags & FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER) == 0
				     || (pointerCapture == this))
				    && ( (!pressed && pointerCapture == this)
				         || (m_flags & FLAG_HANDLE_EVENTS_FOR_LOCAL_POINTER) == 0
					     || !(e.m_skipChildren = !IsLocalPos( e.ParamsUint( POINTER_X_PARAM_ID ), e.ParamsUint( POINTER_Y_PARAM_ID ) ) ) ) )
				{
					// Presses and drags claim the pointer capture for the handling window, and a
					// release clears it.
					bool	changePointerCapture = true;
					
					switch( e.m_type ) {
					case Event.EType.POINTER_PRESSED:
						OnPointerEvent( ref e );
						// OnPointerEvent sees every pointer event first; clearing it skips the
						// specific handler and the listeners.
						if( ! e.IsClear() ) {
							OnPointerPressed( ref e );
							DispatchEventListeners( ref e );
						}
						break;
					case Event.EType.POINTER_DRAGGED:
						OnPointerEvent( ref e );
						if( ! e.IsClear() ) {
							OnPointerDragged( ref e );
							DispatchEventListeners( ref e );
						}
						break;
					case Event.EType.POINTER_RELEASED:
						OnPointerEvent( ref e );
						if( ! e.IsClear() ) {
							OnPointerReleased( ref e );
							DispatchEventListeners( ref e );
						}
						changePointerCapture = false;
						break;
                    default:
                        break;
                    }
					
					if( e.m_type == Event.EType.NOTHING ) {
						e.m_params[ POINTER_X_PARAM_ID ] = savedX;
						e.m_params[ POINTER_Y_PARAM_ID ] = savedY;
						// Only the first window to handle the event records itself and changes the
						// capture.
						if( e.m_window == null ) {
							e.m_window = this;
							if( changePointerCapture ) {
								WindowApp.SetPointerCapture( pointerID, this );
							}
							else {
								WindowApp.SetPointerCapture( pointerID, null );
							}
						}
						return true;
					}
				}
				e.m_params[ POINTER_X_PARAM_ID ] = savedX;
				e.m_params[ POINTER_Y_PARAM_ID ] = savedY;
			}
			
			return false;
		case Event.EType.KEY_PRESSED:
			{
                    // With FLAG_REMAP_KEYS the key is read from param 1, otherwise from param 0.
                    int kp = ((m_flags & FLAG_REMAP_KEYS) == 0) ? 0 : 1;
				// An event with no key parameter is left to other windows.
				if( e.m_params[ kp ] == null ) {
					return false;
				}
                    e.m_cmd = (uint)e.ParamsUint(kp);
				OnKeyPressed( ref e );
				DispatchEventListeners( ref e );
				// Handlers may change m_cmd; the result is written back so later windows see the
				// changed key.
				e.m_params[ kp ] = e.m_cmd;
			}
			break;
		case Event.EType.KEY_RELEASED:
			{
                    int kr = ((m_flags & FLAG_REMAP_KEYS) == 0) ? 0 : 1;
				if( e.m_params[ kr ] == null ) {
					return false;
				}
                    e.m_cmd = (uint)e.ParamsUint(kr);
				OnKeyReleased( ref e );
				DispatchEventListeners( ref e );
                    e.m_params[kr] = e.m_cmd;
			}
			break;
		case Event.EType.COMMAND:
		case Event.EType.TUNNEL_COMMAND:
			{
				// Both command kinds go to OnCommand and then to the listeners.
				OnCommand( ref e );
				DispatchEventListeners( ref e );
			}
			break;
                default:
                    break;
		}
		
		if( e.m_type == Event.EType.NOTHING ) {
			if( e.m_window == null ) {
				e.m_window = this;
			}
			return true;
		}
		
		return false;
	}

    //! @brief Основной метод для передачи события.
	//
	//! Передает событие для обработки на себя и дочерние окна.
	//! @param type тип передаваемого события
	//! @param cmd код команды
	//! @param p0 пар-р 0
	//! @param p1 пар-р 1
	//! @param p2 пар-р 2
    //! @return Окно, которое пометило событие как обработанное
    public Window HandleEvent(Event.EType type, uint cmd, object p0 = null, object p1 = null, object p2 = null)
	{
        // Builds the event from the arguments and returns the window that handled it, or null.
        var e = new Event(type, cmd, p0, p1, p2);
		return HandleEvent( ref e );
	}

    //! @brief Передает событие для обработки на себя и дочерние окна.
	//
	//! Передает событие для обработки конкретному окну.
	//! Все окна обрабатывают события как Команды.
	//! @param cmd код команды
	//! @param p0 пар-р 0
	//! @param p1 пар-р 1
	//! @param p2 пар-р 2
    //! @return Окно, которое пометило событие как обработанное
    public Window HandleCommand(uint cmd, object p0 = null, object p1 = null, object p2 = null)
	{
        return HandleEvent(Event.EType.COMMAND, cmd, p0, p1, p2);
	}

    //! @brief Передает событие для обработки на себя и дочерние окна.
	//
	//! Метод для для обработки событий как Туннельная Команда.
	//! @param cmd код команды
	//! @param p0 пар-р 0
	//! @param p1 пар-р 1
	//! @param p2 пар-р 2
    //! @return Окно, которое пометило событие как обработанное
    public Window HandleTunnelCommand(uint cmd, object p0, object p1, object p2)
	{
        return HandleEvent(Event.EType.TUNNEL_COMMAND, cmd, p0, p1, p2);
	}

    //! @brief Передает событие для обработки на себя и дочерние окна.
	//
	//! Основной виртуальный метод для работы с событиями.
	//! Метод обрабатывет событие и передает дочерним окнам для обработки.
	//! Модальные и скрытые окна не получают событий.
	//! Порядок обработки определяется по выставленному флагу для окна.
	//! @param e событие
	//! @return окно, которое пометило событие, как обработанное.
        public Window HandleEvent(ref Event e)
	{
		// A window that takes no events returns the current e.m_window without looking at the
		// event.
		if( (m_flags & FLAG_ENABLE_EVENTS) == 0 ) {
			return e.m_window;
		}
		
		// if this window handle event - don't delegate event to child window
                e.m_skipChildren = false;
		// Without CHILD_FIRST the window handles the event itself first and keeps it from the
		// children once handled.
		if( (m_flags & FLAG_HANDLE_EVENTS_FOR_CHILD_FIRST) == 0 && DispatchEvent( ref e ) ) {
			return e.m_window;
		}
		
                // Set by DispatchEvent when a local-only pointer event falls outside this window.
                if (e.m_skipChildren)
                    return e.m_window;

		if( (m_flags & FLAG_CHILD_ENABLE_EVENTS) != 0 ) {
			// Delivery starts at m_focus when set, so children ahead of the focused one in the
			// list never get events. It then runs from front to back.
			for (Window c = ((m_focus != null) ? m_focus : m_child); c != null; c = c.m_next)
			{
				if ((c.m_flags & FLAG_INITIALIZED) != 0) {
					// Tunnel commands reach every live initialised child, including waiting,
					// opening, closing and modal ones, and stop only once handled.
					if (e.m_type == Event.EType.TUNNEL_COMMAND) {
						if ((c.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) == 0) {
							c.HandleEvent( ref e );
							if( e.m_type == Event.EType.NOTHING ) {
								return e.m_window;
							}
						}
					}
					else if ((c.m_flags & (FLAG_WAIT_TOP | FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) == 0) {
						// A child that is opening without IF_OPENING, or closing without
						// IF_CLOSING, is skipped; if it is modal, delivery ends and this window
						// does not handle the event itself.
						if ((c.m_flags & (FLAG_OPENING | FLAG_HANDLE_EVENTS_IF_OPENING)) == FLAG_OPENING) {
							if( (c.m_flags & FLAG_MODAL) != 0 ) {
								return e.m_window;
							}
						}
						else if ((c.m_flags & (FLAG_CLOSING | FLAG_HANDLE_EVENTS_IF_CLOSING)) == FLAG_CLOSING) {
							if( (c.m_flags & FLAG_MODAL) != 0 ) {
								return e.m_window;
							}
						}
						else {
							c.HandleEvent( ref e );
							// After a modal child has had the event, delivery stops even when the
							// child left it unhandled.
							if (e.m_type == Event.EType.NOTHING || (c.m_flags & FLAG_MODAL) != 0) {
								return e.m_window;
							}
						}
					}
				}
			}
		}
	
		if( (m_flags & FLAG_HANDLE_EVENTS_FOR_CHILD_FIRST) != 0 ) {
			DispatchEvent( ref e );
		}

		if( !e.IsClear() ) {
            Event.EType type = e.m_type;
            // The pointer id is read before OnUnhandledEvent, which may clear the event.
            short pointerID = (short)e.ParamsUint(2);
		
			// если у нас есть обработчики всяких клавиш, указателей и пр., то пошлем этот обработчик если они не обработались.
			OnUnhandledEvent( ref e );
			// OnUnhandledEvent runs on every window on the path that still sees the event
			// uncleared. The first one to clear it records itself and gains or releases the
			// pointer capture.
			if( (e.m_type == Event.EType.NOTHING) && (e.m_window == null) ) {
				e.m_window = this;
				switch( type )
				{
				case Event.EType.POINTER_PRESSED:
				case Event.EType.POINTER_DRAGGED:
					WindowApp.SetPointerCapture( pointerID, this );
					break;
				case Event.EType.POINTER_RELEASED:
					WindowApp.SetPointerCapture( pointerID, null );
					break;
	            default:
	                break;
				}
			}
		}
	
		return e.m_window;
	}

	//! Получить время с момента инициализации приложения с секундах.
	public float EasyTime()
	{
		// Seconds as a float; all start, delay and full times in the animation code use this
		// clock.
		return ICStdUtil.GetUpTimeMS() * 0.001f;
	}

	//! Определить, есть ли EasyParams для данного объекта.
	public bool IsEasyExist()
	{
		return m_easyParams != null;
	}

	//! Определить, запущена ли анимация движения данного объекта.
	public bool IsEasyRunning()
	{
		return (m_easyParams != null) && m_easyParams.IsRunning();
	}

	//! Определить, сдвигается ли данный объект.
	public bool IsEasyMoving()
	{
		return (m_easyParams != null) && m_easyParams.IsMoving();
	}

	//! Определить, расширяется ли объект.
	public bool IsEasyBubble()
	{
		return (m_easyParams != null) && m_easyParams.IsBubble();
	}

	//! Определить, меняет ли данный объект прозрачность.
	public bool IsEasyOpacity()
	{
		return (m_easyParams != null) && m_easyParams.IsOpacity();
	}

	//! Определить текущее направление движения объекта.
	public EasyLib.EDirType EasyDir()
	{
		if( m_easyParams == null ) {
			return EasyLib.EDirType.NOTHING;
		}
		return m_easyParams.dirType;
	}

	//! Начать движение объекта.
        public virtual void StartEasy(ref EasyParams p, int flags = FLAG_OPENING)
	{
		// The start times are scheduled from now plus each delay, and isStarted stays false, so
		// UpdateEasy schedules them again on its first step.
		m_easyParams = p;
		
		float time = EasyTime();
		m_easyParams.isStarted = false;
		m_easyParams.horizStartTime = time + m_easyParams.horizDelayTime;
		m_easyParams.vertStartTime = time + m_easyParams.vertDelayTime;
		m_easyParams.opacityStartTime = time + m_easyParams.opacityDelayTime;
		
		m_easyParams.dirType = EasyLib.EDirType.FORWARD;
		
		// Entry 0 of clearFlags and setFlags is applied when an animation starts, entry 1 when it
		// ends.
		ClearAndSetFlags( m_easyParams.clearFlags[0], m_easyParams.setFlags[0] | flags );
		// Opening and closing are kept exclusive: setting one clears the other.
		if((flags & FLAG_OPENING) != 0) {
			ClearFlags(FLAG_CLOSING);
		}
		else if((flags & FLAG_CLOSING) != 0) {
			ClearFlags(FLAG_OPENING);
		}
		
		// если анимация не очень, то сразу закроется
		if( !m_easyParams.IsMoving() && !m_easyParams.IsBubble() ) {
			// An animation that only fades keeps running under UpdateEasy; one that neither moves,
			// bubbles nor fades finishes at once.
			if( m_easyParams.IsOpacity() ) {
				return;
			}

			m_easyParams.dirType = EasyLib.EDirType.NOTHING;
			ClearAndSetFlags( m_easyParams.clearFlags[1], m_easyParams.setFlags[1] );
			FinishAuto();
			if( m_easyParams.isStarted ) {
				OnEasyFinished();
			}
		}
	}

	//! Вернуть движение в обратную движению сторону и запустить обратное движение.
	public virtual void ReverseEasy()
	{
		ReverseEasy( FLAG_CLOSING );
	}

	//! Вернуть движение в обратную движению сторону и запустить обратное движение.
	public virtual void ReverseEasy( int flags )
	{
		if( m_easyParams != null ) {
			// A window already running backwards only receives the flags, in the branch further
			// down.
			if( m_easyParams.dirType != EasyLib.EDirType.BACK ) {
				float now = EasyTime();
				m_easyParams.isStarted = false;
				// The backward fade is delayed by opacityTopSpaceTime instead of the forward
				// delay.
				m_easyParams.opacityStartTime = now + m_easyParams.opacityTopSpaceTime;
				m_easyParams.horizStartTime = now + m_easyParams.horizDelayTime;
				m_easyParams.vertStartTime = now + m_easyParams.vertDelayTime;
				
				float rejoinTime = MathLib.Min( m_easyParams.horizDelayTime, m_easyParams.vertDelayTime );
				if( m_easyParams.IsRunning() && m_easyParams.fullTimes[0] > 0 ) {
					float endTime = MathLib.Min( m_easyParams.horizStartTime, m_easyParams.vertStartTime );
					float deltaTime = now - endTime;
					if( deltaTime > 0 ) {
						float f = deltaTime / m_easyParams.fullTimes[0];
						rejoinTime += m_easyParams.fullTimes[1] * (1-f);
					}
				}
				else {
					// A window that is not running saves its current rectangle as the [1]
					// endpoint, so the backward run starts from where it stands now.
					m_easyParams.left[1] = (short)Left();
					m_easyParams.top[1] = (short)Top();
					m_easyParams.width[1] = (short)Width();
					m_easyParams.height[1] = (short)Height();
				}
				
				// The start times are moved earlier by rejoinTime.
				m_easyParams.horizStartTime -= rejoinTime;
				m_easyParams.vertStartTime -= rejoinTime;
				
				m_easyParams.dirType = EasyLib.EDirType.BACK;
				
				ClearAndSetFlags( m_easyParams.clearFlags[0], m_easyParams.setFlags[0] | flags );
				if((flags & FLAG_OPENING) != 0) {
					ClearFlags(FLAG_CLOSING);
				}
				else if((flags & FLAG_CLOSING) != 0) {
					ClearFlags(FLAG_OPENING);
				}
				
				// если анимация не очень, то сразу закроется
				if( !m_easyParams.IsMoving() && !m_easyParams.IsBubble() ) {
					if( m_easyParams.IsOpacity() ) {
						return;
					}

					m_easyParams.dirType = EasyLib.EDirType.NOTHING;
					ClearAndSetFlags( m_easyParams.clearFlags[1], m_easyParams.setFlags[1] );
					FinishAuto();
					if( m_easyParams.isStarted ) {
						OnEasyFinished();
					}
				}
			}
			else if(flags != 0) {
				SetFlags( flags );
				if((flags & FLAG_OPENING) != 0) {
					ClearFlags(FLAG_CLOSING);
				}
				else if((flags & FLAG_CLOSING) != 0) {
					ClearFlags(FLAG_OPENING);
				}
			}
		} else if((flags & FLAG_CLOSING) != 0) {
			// Without animation parameters there is nothing to reverse, so a close request closes
			// at once.
			Close();
		}
	}

	//! Остановить движение объекта.
	public virtual void StopEasy()
	{
		// Applies the end flags and FinishAuto, so an opening finishes or a closing closes, then
		// reports OnEasyStopped; an animation that is not running is left alone.
		if( (m_easyParams != null) && m_easyParams.IsRunning() ) {
			m_easyParams.dirType = EasyLib.EDirType.NOTHING;
			ClearAndSetFlags( m_easyParams.clearFlags[1], m_easyParams.setFlags[1] );
			FinishAuto();
			OnEasyStopped();
		}
	}

	//! Отменить и затереть параметры эффекта движения объекта.
	public virtual void ResetEasy()
	{
		// Stops first, so the end flags and FinishAuto still apply, and only then discards the
		// parameters.
		StopEasy();
		m_easyParams = null;
	}

	//! Обновить эффект объекта.
	//! Запускает все параметры в движение.
	public virtual void UpdateEasy()
	{
		// Guarded by FLAG_IN_EASY so that the SetRect calls below cannot re-enter. The same flag
		// makes SetRect skip OnLayoutEasy and content sizing while the animation moves the window.
		if( ( m_flags & FLAG_IN_EASY) != 0 ) {
			return;
		}
		m_flags |= FLAG_IN_EASY;
		
		// The first step starts the clock from now plus each delay. OnEasyStarted may close the
		// window, and then the step ends here.
		if( !m_easyParams.isStarted ) {
			m_easyParams.isStarted = true;
			m_easyParams.horizStartTime = EasyTime() + m_easyParams.horizDelayTime;
			m_easyParams.vertStartTime = EasyTime() + m_easyParams.vertDelayTime;
			m_easyParams.opacityStartTime = EasyTime() + m_easyParams.opacityDelayTime;
			OnEasyStarted();
			
			if( (m_flags & (FLAG_CLOSED|FLAG_READY_TO_SHUTDOWN)) != 0 ) {
				return;
			}
		}
		
		float time = EasyTime();
		// Elapsed time per channel; it is negative during a delay.
		float hTime = time - m_easyParams.horizStartTime;
		float vTime = time - m_easyParams.vertStartTime;
		float opacityTime = time - m_easyParams.opacityStartTime;
		
		int newLeft;
		int newTop;
		int newWidth;
		int newHeight;
		
		if( m_easyParams.isMovingEnabled || m_easyParams.isBubbleEnabled ) {
			
			if( m_easyParams.isMovingEnabled ) {
				// An axis is animated only when its two endpoints differ; otherwise the [0] value
				// is used.
				if( m_easyParams.left[1] != m_easyParams.left[0] ) {
					newLeft = m_easyParams.RunEasy( m_easyParams.horizMethods, hTime, m_easyParams.left, m_easyParams.horizBackParam );
				}
				else {
					newLeft = m_easyParams.left[0];
				}
				
				if( m_easyParams.top[1] != m_easyParams.top[0] ) {
					newTop = m_easyParams.RunEasy( m_easyParams.vertMethods, vTime, m_easyParams.top, m_easyParams.vertBackParam );
				}
				else {
					newTop = m_easyParams.top[0];
				}
			}
			else {
				newLeft = Left();
				newTop = Top();
			}
			
			if( m_easyParams.isBubbleEnabled ) {
				if( m_easyParams.width[1] != m_easyParams.width[0] ) {
					newWidth = m_easyParams.RunEasy( m_easyParams.horizMethods, hTime, m_easyParams.width, m_easyParams.horizBackParam );
				}
				else {
					newWidth = m_easyParams.width[0];
				}
				if( m_easyParams.height[1] != m_easyParams.height[0] ) {
					newHeight = m_easyParams.RunEasy( m_easyParams.vertMethods, vTime, m_easyParams.height, m_easyParams.vertBackParam );
				}
				else {
					newHeight = m_easyParams.height[0];
				}
			}
			else {
				newWidth = Width();
				newHeight = Height();
			}
			
			// Runs a full SetRect with children, but FLAG_IN_EASY keeps it from resetting this
			// animation.
			SetRect( newLeft, newTop, newWidth, newHeight );
		}
		
		float newOpacity;
		if( m_easyParams.opacity[1] != m_easyParams.opacity[0] ) {
			newOpacity = m_easyParams.RunOpacity( opacityTime );
		}
		else {
			newOpacity = m_easyParams.opacity[0];
		}
		SetOpacity( newOpacity );

		m_flags &= ~FLAG_IN_EASY;

		// The animation ends when the slower of the horizontal and vertical channels reaches the
		// full time for the direction, [1] when running backwards. The opacity time is not part of
		// this test.
		if( MathLib.Min( hTime, vTime ) >= m_easyParams.fullTimes[ (m_easyParams.dirType == EasyLib.EDirType.BACK) ? 1 : 0 ] ) {
			m_easyParams.dirType = EasyLib.EDirType.NOTHING;
			ClearAndSetFlags( m_easyParams.clearFlags[1], m_easyParams.setFlags[1] );
			FinishAuto();
			OnEasyFinished();
		}
	}

	//! Событие: пришло событие от layout'ера, что размер или или положение объекта было изменено.
	//! В некоторых случаях следует остановить эффект движения объекта, в некоторых случаях объект сам себя
	//! обрабатывает, в некоторых случаях необходимо передернуть следующий эффект.
	public virtual void OnLayoutEasy(float oldLeft, float oldTop, float oldWidth, float oldHeight)
	{
		// By default, a layout change during an animation cancels it and restores full opacity.
		ResetEasy();
		SetOpacity(1.0f);
	}

	//! Обновить объект.
	public virtual void HandleUpdate(bool updateEnabled)
	{
		// анимация
                if (m_easyParams != null && m_easyParams.IsRunning())
                {
                    // Each frame: step a running animation, or, with none running, end an opening
                    // or carry out a pending close. Then Update runs if enabled, and the child
                    // loop initialises, focuses, updates and removes children.
                    UpdateEasy();
			if( (m_flags & (FLAG_CLOSED|FLAG_READY_TO_SHUTDOWN)) != 0 ) {
				return;
			}
		}
                else if ((m_flags & (FLAG_OPENING)) != 0)
                {
                    ClearFlags(FLAG_OPENING);
                }
                else if ((m_flags & (FLAG_CLOSING)) != 0)
                {
                    // A closing window with no running animation closes at once, and its children
                    // are not processed this frame.
                    ClearFlags(FLAG_CLOSING);
			Close();
			return;
		}
		
                // Once a window lacks FLAG_ENABLE_UPDATE, false is passed to its whole subtree.
                if (updateEnabled)
                {
                    if ((m_flags & (FLAG_ENABLE_UPDATE)) != 0)
                        Update();
                    else
                        updateEnabled = false;
		}
		
		// The child pass reruns when the head of the list changes during a pass, for example when
		// Init or Update adds a window at the front, so new children are initialised in the same
		// frame. Counted reruns stop at ten.
		int iterationNumber = 0;
                bool shuttingDown = false;
		Window firstChild;
                Window w;
                while (true)
                {
                    // Listeners removed during the previous pass are unlinked before each pass.
                    HandleFreeEventListeners();
                    if ((m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0) {
                        return;
                    }
			
            bool shutdownChild = false;
                    bool firstUnLayouted = true;
            bool firstActiveChild = true;
            shuttingDown = false;
            firstChild = w = m_child;

                    for (; w != null; w = w.m_next)
                    {
                        // A child marked for shutdown is removed in the sweep below and forces a
                        // layout pass.
                        if ((w.m_flags & (FLAG_READY_TO_SHUTDOWN)) != 0)
                        {
                            m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
                            shutdownChild = true;
                        }
                        else if ((w.m_flags & (FLAG_CLOSED)) != 0)
                        {
                            // не отправляем запросы закрытым окнам, но следует проверить, может во всех дочерних окнах закончился эффект закрытия, и можно удалить их, как завершивших свое движение
                            shuttingDown = true;
                        }
                        else
                        {
                            if ((w.m_flags & FLAG_WAIT_TOP) != 0)
                            {
                                // A waiting child is released only if no child before it reached
                                // the end of the loop body in this pass, so queued windows appear
                                // one at a time as the ones in front of them close.
                                if (!firstUnLayouted) continue; // can be layouted by first
                                else
                                {
                                    w.m_flags &= ~FLAG_WAIT_TOP;
                                }
                            }

                            bool initializedOnStep = false;
                            // INITIALIZED is set before Init, so Init already sees it. A window
                            // that closes itself in Init gets OnClosed and is swept without ever
                            // being updated.
                            if ((w.m_flags & FLAG_INITIALIZED) == 0)
                            {
                                w.m_flags |= FLAG_INITIALIZED;
                                w.Init();
                                if ((w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0)
                                {
                                    m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
                                    w.m_flags |= FLAG_CLOSED | FLAG_CLOSED_HANDLED | FLAG_READY_TO_SHUTDOWN;
                                    w.OnClosed();
                                    shutdownChild = true;
                                    continue;
                                }
                                initializedOnStep = true;
                                // Marks this window for child layout so the new child gets placed.
                                w.LayoutChanged();
                                OnChildInitialized(w);
                            }

                            // A child takes focus only while this window is focused and the child
                            // can take focus, and either it is m_focus or nothing is focused and
                            // it is the first active child.
                            bool setFocus = ((m_flags & (FLAG_FOCUSED)) != 0) && ((w.m_flags & (FLAG_CAN_GET_FOCUS)) != 0)
                                            && (((m_focus == null) && firstActiveChild)
                                                || (m_focus == w)); // хотим захватить фокус

                            if (setFocus)
                            {
                                // Focus moves in two steps: every focused sibling loses it, then
                                // this child gains it, unless losing focus closed it.
                                if ((w.m_flags & FLAG_FOCUSED) == 0)
                                {
                                    // Необходимо снять фокус со всех дочерних окон
                                    for (Window other = m_child; other != null; other = other.m_next)
                                    {
                                        if ((other.m_flags & (FLAG_FOCUSED | FLAG_INITIALIZED)) == (FLAG_FOCUSED | FLAG_INITIALIZED)) {
                                            other.HandleLostFocus();
                                        }
                                    }
                                    if ((w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) == 0)
                                    {
                                        w.m_flags |= FLAG_FOCUSED;
                                        w.OnGetFocus();
                                    }

                                    // OnGetFocus may have closed the child; then the focus is
                                    // released and the child goes to the sweep.
                                    if ((w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0)
                                    {
                                        m_focus = null;
                                        if ((w.m_flags & (FLAG_READY_TO_SHUTDOWN)) != 0)
                                        {
                                            m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
                                            shutdownChild = true;
                                        }
                                        else
                                        {
                                            shuttingDown = true;
                                        }
                                        continue;
                                    }
                                }
                                // Only the child that gained focus clears firstActiveChild, so
                                // with m_focus null the first focusable active child is chosen.
                                firstActiveChild = false;
                            }
                            else
                            {
                                // A focused child that is not the focus target loses focus here,
                                // which may also close it.
                                if ((w.m_flags & FLAG_FOCUSED) != 0)
                                {
                                    w.HandleLostFocus();
                                    if ((w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0)
                                    {
                                        if ((w.m_flags & (FLAG_READY_TO_SHUTDOWN)) != 0)
                                        {
                                            m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
                                            shutdownChild = true;
                                            continue;
                                        }
                                        else
                                        {
                                            shuttingDown = true;
                                            continue;
                                        }
                                    }
                                }
                            }

                            // Every child is updated on the first iteration; later iterations
                            // update only newly initialised children, so no child is updated twice
                            // in one frame.
                            if (initializedOnStep || iterationNumber == 0)
                            {
                                w.HandleUpdate(updateEnabled);
                                if ((w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0)
                                {
                                    if ((w.m_flags & (FLAG_READY_TO_SHUTDOWN)) != 0)
                                    {
                                        m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
                                        shutdownChild = true;
                                        continue;
                                    }
                                    else
                                    {
                                        shuttingDown = true;
                                        continue;
                                    }
                                }

                            }
                    // Any child that gets this far blocks the waiting children behind it for this
                    // pass.
                    firstUnLayouted = false;
                        }
                }
			
			if((m_flags & (FLAG_CLOSED|FLAG_READY_TO_SHUTDOWN)) != 0) {
				return;
			}

			// Pending child layout runs here unless the parent also has it pending. Cell and
			// by-content windows pass it up instead, since their size depends on the parent's
			// layout.
			if((m_flags & FLAG_DELAYED_CHILD_LAYOUT) != 0) {
				if((m_parent == null) || ((m_parent.m_flags & FLAG_DELAYED_CHILD_LAYOUT) == 0) ) {

					if( m_parent != null
					    && ( (LayoutType() == ELayoutType.LT_CELL) ||
					    ( m_layout != null
					      && ( (m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT)
					      || (m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT) ) ) ) )
					{
						m_parent.m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
					}
					else {
						SetRect( m_left, m_top, m_width, m_height );
					}
				}
			}
			
			// The sweep: every closed or shutting-down child loses focus and gets OnClosed once.
			// Children marked ready are then unlinked, have their children deleted and Shutdown
			// called, lose their listeners, are reported to the application and are disposed.
			if (shuttingDown || shutdownChild) {
				WindowApp app = WindowApp.Instance();
				bool focusChanged = false;
				Window prev = null;
				w = m_child;
				while( w != null ) {
					Window next;
					
					if( (w.m_flags & (FLAG_CLOSED | FLAG_READY_TO_SHUTDOWN)) != 0 ) {
						focusChanged |= w.IsFocused();
						w.HandleLostFocus();
						if( w == m_focus ) {
							m_focus = null;
						}
						
						// OnClosed runs only for initialised windows, but CLOSED_HANDLED is set
						// either way.
						if( (w.m_flags & (FLAG_CLOSED|FLAG_CLOSED_HANDLED)) == FLAG_CLOSED ) {
							if( (w.m_flags & FLAG_INITIALIZED) != 0 ) {
								w.OnClosed();
							}
							w.m_flags |= FLAG_CLOSED_HANDLED;
						}

						if( (w.m_flags & (FLAG_READY_TO_SHUTDOWN)) != 0 ) {
							next = w.m_next;
							w.m_next = null;
							// prev is the last kept child, so the removed child is bridged over
							// whether it was the head or further down.
							if( m_child == w ) {
								m_child = next;
							}
							else if( prev.m_next == w ) {
								prev.m_next = next;
							}
							
							// Depending on this flag, the grandchildren go before Shutdown; the
							// unconditional DeleteChilds below removes any that are left.
							if( (w.m_flags & FLAG_DELETE_CHILD_BEFORE_SHUTDOWN) != 0 ) {
								w.DeleteChilds();
							}

							if( ((w.m_flags & FLAG_INITIALIZED) != 0) ) {
								w.m_flags &= ~FLAG_INITIALIZED;
								w.Shutdown();
							}
							
							w.DeleteChilds();
							w.ShutdownEventListeners();
							
							w.m_parent = null;
							app.OnWindowDestroyed( w );
                                                w.Dispose();

							w = next;
							continue;
						}
					}
					
					prev = w;
					w = w.m_next;
				}
				
				//поиск нового активного окна на вершине списка.
				if( focusChanged ) {
					// A removed child had focus, so the pass reruns to hand focus to the next
					// active child; this rerun is not counted toward the limit.
					continue;
				}
			}

                    // An unchanged head means no window was added at the front, so one pass is
                    // enough.
                    if (firstChild == m_child)
                    {
                        break;
                    }
                    if (++iterationNumber >= 10) break;
                }
			
                // Closed children had OnClosed in this frame's sweep; marking them ready makes the
                // next frame's sweep unlink and dispose them.
                if (shuttingDown) {
                    for (Window ww = m_child; ww != null; ww = ww.m_next)
                        if ((ww.m_flags & (FLAG_READY_TO_SHUTDOWN | FLAG_CLOSED)) == FLAG_CLOSED) {
					ww.m_flags |= FLAG_READY_TO_SHUTDOWN;
				}
			}
	}

	//! Вызвать все обработчики события Pause для текущего окна и для дочерних окон по цепочке.
	public virtual void HandlePause()
	{
		// The window handles the event before its children. Only initialised children are visited,
		// including closed ones still in the list.
		OnPause();

        for (Window child = m_child; child != null; child = child.m_next) {
            if ((child.m_flags & FLAG_INITIALIZED) != 0) {
				child.HandlePause();
			}
		}
	}

	//! Вызвать все обработчики события Resume для текущего окна и для дочерних окон по цепочке.
	public virtual void HandleResume()
	{
		OnResume();
        for (Window child = m_child; child != null; child = child.m_next) {
            if ((child.m_flags & FLAG_INITIALIZED) != 0) {
				child.HandleResume();
			}
		}
	}

	//! Вызвать все обработчики события EnterBackground для текущего окна и для дочерних окон по цепочке.
	public virtual void HandleEnterBackground()
	{
		OnEnterBackground();
        for (Window child = m_child; child != null; child = child.m_next) {
            if ((child.m_flags & FLAG_INITIALIZED) != 0) {
				child.HandleEnterBackground();
			}
		}
	}

	//! Вызвать все обработчики события EnterForeground для текущего окна и для дочерних окон по цепочке.
	public virtual void HandleEnterForeground()
	{
		OnEnterForeground();
        for (Window child = m_child; child != null; child = child.m_next) {
            if ((child.m_flags & FLAG_INITIALIZED) != 0) {
				child.HandleEnterForeground();
			}
		}
	}

	//! Вызвать все обработчики события LostFocus для текущего окна и для дочерних окон по цепочке.
	public virtual void HandleLostFocus()
	{
		// Children lose focus before this window; nothing happens when this window is not focused.
		// The parent's m_focus is cleared so HandleUpdate chooses a new focus.
		if((m_flags & FLAG_FOCUSED) != 0) {
            for (Window child = m_child; child != null; child = child.m_next) {
                if ((child.m_flags & FLAG_INITIALIZED) != 0) {
					child.HandleLostFocus();
				}
			}
			m_flags &= ~FLAG_FOCUSED;
			OnLostFocus();

			// Only a parent whose focus pointed at this window has it cleared.
			if((m_parent != null) && (m_parent.m_focus == this)) {
                m_parent.m_focus = null;
            }
		}
	}

	//! Вызвать все обработчики события Layout для текущего окна и для дочерних окон по цепочке.
	public virtual void HandleLayout()
	{
		// Children still marked FLAG_LAYOUTED, such as cell children placed by the table, are not
		// laid out again here.
		OnLayout();
        for (Window child = m_child; child != null; child = child.m_next) {
            if ((child.m_flags & (FLAG_LAYOUTED | FLAG_CLOSED | FLAG_INITIALIZED
				                      | FLAG_READY_TO_SHUTDOWN)) == FLAG_INITIALIZED) {
				child.HandleLayout();
			}
		}
	}

	public virtual void RunPaint3D( ref com.zenmetor.shared.ICGraphics2d g )
	{
		WindowApp app = WindowApp.Instance();
		
		// The application's begin and end hooks wrap the 3D pass.
		app.OnBeginWindowPaint3D( ref g, this );
        CSwerveGraphics3D swGraphics3d = CSwerveGraphics3D.GetInstance();
		com.zenmetor.shared.ICRenderSurface mainSurface = com.zenmetor.shared.ICGraphics.GetInstance().GetTargetSurface();
		
        Point translation = app.Translation();

		// The scissor is reset to the whole viewport before 3D drawing (each 2D draw is its own batch).
		Microsoft.Xna.Framework.Graphics.GraphicsDevice device = ((com.zenmetor.shared.CGraphics)com.zenmetor.shared.ICGraphics.GetInstance()).GetGraphicsDeviceXNA();
		// The scissor rectangle is reset to the whole viewport, so 2D clipping does not cut the 3D
		// drawing.
		device.ScissorRectangle = device.Viewport.Bounds;
		
		com.zenmetor.m3g.Graphics3D g3d = com.zenmetor.m3g.Graphics3D.getInstance();

		// The 3D viewport starts at the application's current translation and has this window's
		// size.
		g3d.setViewport( translation.x, translation.y, m_width, m_height );
		
		g3d.bindTarget( device );
		
		// System exceptions from Paint3D are swallowed, and finally always releases the render
		// target, so one failing frame does not leave the device bound.
		try {
			Paint3D(ref g3d);
		}
		catch( System.SystemException ) {
		}
		finally {
                    g3d.releaseTarget();
		}
		
		app.OnEndWindowPaint3D( ref g, this );
	}
	

	//! Отобразить окно.
        public void HandlePaint(ref com.zenmetor.shared.ICGraphics2d g)
	{
                HandlePaint(ref g, 1.0f);
	}

	//! Отобразить окно.
        public void HandlePaint(ref com.zenmetor.shared.ICGraphics2d g, float opacity)
	{
		// Only visible, initialised, open windows are drawn. An opening window is drawn only while
		// its animation runs; otherwise it waits until HandleUpdate clears FLAG_OPENING.
		int opening = ((m_easyParams != null) && m_easyParams.IsRunning()) ? 0 : FLAG_OPENING;
		if((m_flags & (FLAG_VISIBLE
		               | opening
		               | FLAG_CLOSED
		               | FLAG_INITIALIZED)) != (FLAG_VISIBLE
		                                        | FLAG_INITIALIZED)) {
			return;
		}

		// Pending layout is resolved before drawing, by the same rule as HandleUpdate.
		if( ( m_flags & FLAG_DELAYED_CHILD_LAYOUT ) == FLAG_DELAYED_CHILD_LAYOUT ) {
			if( m_parent != null
			    && ( (LayoutType() == ELayoutType.LT_CELL) ||
			    ( m_layout != null
			      && ( (m_layout.width.type == EUnitType.UT_AUTO_BY_CONTENT)
			      || (m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT) ) ) ) )
			{
				m_parent.m_flags |= FLAG_DELAYED_CHILD_LAYOUT;
			}
			else {
				SetRect( m_left, m_top, m_width, m_height );
			}
		}
		
		// The first frame of an animation that has not started is stepped before drawing, so the
		// window is not shown at its final rectangle.
		if( (m_easyParams != null) && m_easyParams.IsRunning() && !m_easyParams.isStarted ) {
			UpdateEasy();
		}
		
		WindowApp app = WindowApp.Instance();
		
		Point savedTranslation = new Point(m_left, m_top);
		
		// оставим предыдущую область на месте
                com.zenmetor.shared.CRectangle saveClip = g.GetClip();
                com.zenmetor.shared.CRectangle clip;
                clip = new com.zenmetor.shared.CRectangle();
                // A separate copy is used for this window's clip, so the saved clip can be put
                // back unchanged.
                clip.CopyFrom(saveClip);

		if( (m_width > 0) && (m_height > 0) )
		{
                    bool clipPositive = true;
                    // With the display clip area the window may draw anywhere on screen; otherwise
                    // the clip is the caller's clip intersected with this window's screen
                    // rectangle.
                    if ((m_flags & FLAG_USE_DISPLAY_CLIP_AREA) != 0)
				{
					clip.Set( 0, 0, WindowApp.Width(), WindowApp.Height() );
				}
                    else
                    {
                        com.zenmetor.shared.CMatrix2d transform;
                        com.zenmetor.shared.CVector2d local;
				g.GetTransform( out transform, out local );
				clip.Clip( new com.zenmetor.shared.CRectangle( (com.zenmetor.shared.CMathFixed.FixedToInt32( local.m_i ) + m_left),
						(com.zenmetor.shared.CMathFixed.FixedToInt32( local.m_j ) + m_top), m_width, m_height ) );
					}
			
			// After the translation, Paint and the children draw in this window's own coordinates.
			int x = com.zenmetor.shared.CMathFixed.Int32ToFixed( (int)m_left );
			int y = com.zenmetor.shared.CMathFixed.Int32ToFixed( (int)m_top );
                    g.Translate( (float)x, (float)y );

			if(clipPositive) {
				g.SetClip( clip );
			}
			
                // Opacity multiplies down the tree: a 0.5 parent with a 0.5 child paints the child
                // at 0.25.
                float alpha = opacity * m_opacity;

                g.SetColor( com.zenmetor.shared.CMathFixed.FloatToFixed( alpha ), 0, 0, 0 );
                // BeginBlend and EndBlend bracket only this window's own Paint; each child sets up
                // its own blending.
                BeginBlend( ref g, alpha );

                Paint( ref g );

                EndBlend( ref g);

			if( (m_flags & FLAG_CHILD_VISIBLE) != 0 ) {

                // Children are pushed in list order and popped in reverse, so the last child is
                // painted first and m_child last, on top. The starting count limits this call to
                // its own entries on the shared stack.
                int count = windowCache.Count;
				for (Window child = m_child; child != null; child = child.m_next) {
                    windowCache.Push(child);
				}

                while (windowCache.Count > count) {
                    Window child = windowCache.Pop();
                    child.HandlePaint(ref g, alpha);
                }

			}
			
                // The translation and clip are undone, leaving the graphics state as the caller
                // had it.
                g.Translate( (float)-x, (float)-y );

			if(clipPositive) {
				g.SetClip( saveClip );
			}
		}
		
	}

	//! Установить обрезание графической области.
        public bool ClipRect(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int aw, int ah)
	{


		// Converts the local rectangle to screen coordinates and narrows the clip to it. The
		// result is true when both width and height are 0 or either is negative (their bitwise OR
		// is not positive), meaning nothing can be drawn.
		LocalToGlobal(ref ax, ref ay);
                com.zenmetor.shared.CRectangle r = g.GetClip();
		r.Clip(new com.zenmetor.shared.CRectangle(ax, ay, aw, ah));
                g.SetClip(r);
                return ((r.m_dx | r.m_dy) <= 0);
	}


        public bool ClipByGlobalRect(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int aw, int ah)
	{
                // The same as ClipRect, but the rectangle is already in screen coordinates.
                com.zenmetor.shared.CRectangle r = g.GetClip();
		r.Clip(new com.zenmetor.shared.CRectangle(ax, ay, aw, ah));
                g.SetClip(r);
                return ((r.m_dx | r.m_dy) <= 0);
	}

	//! Определить ширину и высоту графического ресурса.
	public static void GetImageSize( ImageRes img, out int width, out int height )
	{
		GetImageSize( img.Surface, out width, out height );
	}

	//! Определить ширину и высоту графического ресурса.
        public static void GetImageSize(com.zenmetor.shared.ICRenderSurface img, out int width, out int height)
	{
		// A null surface reports 0 by 0.
		if( img != null ) {
                uint w, h;
				img.GetWidthAndHeight( out w, out h );
				width = (int)w;
				height = (int)h;
		}
		else {
			width = 0;
			height = 0;
		}
	}

	//! Определить ширину графического ресурса.
	public static int ImageWidth( ImageRes img )
	{
		return ImageWidth( img.Surface );
	}

	//! Определить ширину графического ресурса.
        public static int ImageWidth(com.zenmetor.shared.ICRenderSurface img)
	{
		if (img != null) {
                uint w, h;
				img.GetWidthAndHeight( out w, out h );
				return (int)w;
		}

		return 0;
	}

	//! Определить высоту графического ресурса.
	public static int ImageHeight( ImageRes img )
	{
		return ImageHeight( img.Surface );
	}

	//! Определить высоту графического ресурса.
        public static int ImageHeight(com.zenmetor.shared.ICRenderSurface img)
	{
		if (img != null) {
                uint w, h;
				img.GetWidthAndHeight( out w, out h );
				return (int)h;
		}

		return 0;
	}

	//! Отложить текст заданным шрифтом в точке (x,y) выбрануют заданный алигн.
        public virtual void DrawFontText(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.CFont font, string text, int ax, int ay, int align = ALIGN_NOTHING)
	{
		// The text is anchored at (ax, ay): centring subtracts half the measured width or height,
		// and RIGHT or BOTTOM subtracts the whole. JUSTIFY and EXPAND leave the point unchanged.
		if( (font == null) || (text == null) ) {
				return;
			}

			if( ( ( align & ALIGN_EXPAND) == 0) && (align != ALIGN_NOTHING) && (align != ALIGN_LEFT_TOP) ) {
				int w = font.MeasureTextWidth( text );
				int h = font.GetFontHeight();
				
				if((align & ALIGN_HORIZ_CENTER) == ALIGN_HORIZ_CENTER) {
					ax -= w / 2;
				} else if((align & ALIGN_HORIZ_JUSTIFY) == ALIGN_HORIZ_JUSTIFY) {
				} else if((align & ALIGN_LEFT) == ALIGN_LEFT) {
					// ничего не делаем.
				} else if((align & ALIGN_RIGHT) == ALIGN_RIGHT) {
					ax -= w;
				}
				
				if((align & ALIGN_VERT_CENTER) == ALIGN_VERT_CENTER) {
					ay -= h / 2;
				} else if((align & ALIGN_VERT_JUSTIFY) == ALIGN_VERT_JUSTIFY) {
				} else if((align & ALIGN_TOP) == ALIGN_TOP) {
					// ничего не делаем.
				} else if((align & ALIGN_BOTTOM) == ALIGN_BOTTOM) {
					ay -= h;
				}
				
			}
			
			font.PaintText( text, -1, ax, ay );
	}

	//! Залить прямоугольную область цветом.
        public virtual void FillRect(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int aw, int ah, com.zenmetor.shared.Color_A8R8G8B8 color)
		{
                // The colour's alpha is scaled by the application's opacity before filling: alpha
                // 200 at opacity 0.5 fills with 100.
                float opacity = WindowApp.Instance().Opacity();
                int alpha = color.GetAlpha();
                int fillAlpha = (int)(alpha * opacity);

                color.SetAlpha(fillAlpha);
                com.zenmetor.shared.CDrawUtil.FillRect(ax, ay, ax + aw, ay + ah, color.color);
		}

	//! Включить смешивание.
        public virtual void BeginBlend(ref com.zenmetor.shared.ICGraphics2d gr, float opacity, float r=0, float g=0, float b=0, bool forceBlending=false, bool forceExactOpacity=false)
	{
		WindowApp app = WindowApp.Instance();
		// The opacity is pushed on the application's stack, and that stack gives back the alpha to
		// use. EndBlend must be called to pop it.
		float alpha = forceExactOpacity ? app.PushOpacityExact(opacity) : app.PushOpacity(opacity);
		
                // The three render states are saved so EndBlend can restore them.
                gr.PushState(com.zenmetor.shared.ICGraphics2d.State.State_AlphaTest);
                gr.PushState(com.zenmetor.shared.ICGraphics2d.State.State_Blending);
                gr.PushState(com.zenmetor.shared.ICGraphics2d.State.State_DepthBufferWrites);

                // Blending is enabled only when translucent or forced; drawing that is effectively
                // opaque (alpha 0.999 or more) turns blending off.
                if (forceBlending || alpha < 0.999f)
		{
                    gr.Disable(com.zenmetor.shared.ICGraphics2d.State.State_AlphaTest);
                    gr.Enable(com.zenmetor.shared.ICGraphics2d.State.State_Blending);
                    gr.SetBlendArg(com.zenmetor.shared.ICGraphics2d.BlendArg.AlphaBlend);
		}
		else
		{
                    gr.Disable(com.zenmetor.shared.ICGraphics2d.State.State_Blending);
		}
		
		gr.SetColor( com.zenmetor.shared.CMathFixed.FloatToFixed( alpha ),
		             com.zenmetor.shared.CMathFixed.FloatToFixed( r ),
		             com.zenmetor.shared.CMathFixed.FloatToFixed( g ),
		             com.zenmetor.shared.CMathFixed.FloatToFixed( b ) );
	}

	//! Выключить смешивание.
        public virtual void EndBlend(ref com.zenmetor.shared.ICGraphics2d gr)
	{
		// восстановим значения
                gr.PopState(com.zenmetor.shared.ICGraphics2d.State.State_DepthBufferWrites);
                // States are popped in the reverse of BeginBlend's push order, and then the
                // opacity is popped.
                gr.PopState(com.zenmetor.shared.ICGraphics2d.State.State_Blending);
                gr.PopState(com.zenmetor.shared.ICGraphics2d.State.State_AlphaTest);
		
		WindowApp.Instance().PopOpacity();
	}

	//! Отобразить картинку внутри абсолютного графического контекста.
        public virtual void DrawImage(ref com.zenmetor.shared.ICGraphics2d g, ImageRes img, int ax, int ay, int align = ALIGN_NOTHING, int transform = TRANS_NONE)
	{
		DrawImage( ref g, img.Surface, ax, ay, align, transform );
	}

	//! Отобразить графический ресурс внутри абсолютного графического контекста.
        public virtual void DrawImage(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface img, int ax, int ay, int align = ALIGN_NOTHING, int transform = TRANS_NONE)
		{
			// Nothing is drawn for a null surface. The align bits turn (ax, ay) into an anchor on
			// the image, just as DrawFontText does for text.
			if(img != null) {
                        uint w, h;
				if( ( ( align & ALIGN_EXPAND) == 0 )
						 && (align != ALIGN_NOTHING) && (align != ALIGN_LEFT_TOP) ) {
					img.GetWidthAndHeight( out w, out h );
					
					// A 64-pixel-wide image centred at ax is drawn from ax - 32.
					if((align & ALIGN_HORIZ_CENTER) == ALIGN_HORIZ_CENTER) {
						ax -= (int)(w / 2);
					} else if((align & ALIGN_HORIZ_JUSTIFY) == ALIGN_HORIZ_JUSTIFY) {
					} else if((align & ALIGN_LEFT) == ALIGN_LEFT) {
						// ничего не делаем.
					} else if((align & ALIGN_RIGHT) == ALIGN_RIGHT) {
						ax -= (int)w;
					}
					
					if((align & ALIGN_VERT_CENTER) == ALIGN_VERT_CENTER) {
						ay -= (int)(h / 2);
					} else if((align & ALIGN_VERT_JUSTIFY) == ALIGN_VERT_JUSTIFY) {
					} else if((align & ALIGN_TOP) == ALIGN_TOP) {
						// ничего не делаем.
					} else if((align & ALIGN_BOTTOM) == ALIGN_BOTTOM) {
						ay -= (int)h;
					}
					
				}
				
                // The flip or rotation is set inside a pushed transform, so it does not last
                // beyond this draw.
                g.PushTransform();
                com.zenmetor.shared.ICGraphics2d.Flip flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE;
				switch( transform ) {
                case TRANS_ROT90:
                    g.Rotate(com.zenmetor.shared.CMathFixed.Int32ToFixed(90));
                    break;
                case TRANS_ROT180:
                    flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_XY;
                    break;
                case TRANS_ROT270:
                    g.Rotate( com.zenmetor.shared.CMathFixed.Int32ToFixed( 270 ) );
                    break;
                case TRANS_MIRROR: 
                    flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_X;
                    break;
				case TRANS_MIRROR_ROT90:
                    flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_X;
                    g.Rotate( com.zenmetor.shared.CMathFixed.Int32ToFixed( 90 ) );
					break;
                case TRANS_MIRROR_ROT180:
                    flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_Y;
                    break;
				case TRANS_MIRROR_ROT270:
                    flip = com.zenmetor.shared.ICGraphics2d.Flip.FLIP_X;
                    g.Rotate( com.zenmetor.shared.CMathFixed.Int32ToFixed( 270 ) );
					break;
                default:
                    break;
				}
                
                g.Translate(com.zenmetor.shared.CMathFixed.Int32ToFixed(ax), com.zenmetor.shared.CMathFixed.Int32ToFixed(ay));
                g.Draw(img, flip);
                g.PopTransform();
			}
		}

	//! Отобразить tiling-картинку внутри абсолютного графического контекста.
        public virtual void DrawTileImageRect(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface img, int ax, int ay, int aw, int ah)
	{
		// Covers aw by ah with tiles, cropping the last tile in each row and column. With aw 100
		// and a 40-pixel tile, a row holds tiles 40, 40 and 20 pixels wide.
		if (img != null)
        {
                g.PushTransform();

            uint w, h;
				img.GetWidthAndHeight( out w, out h );
				
                com.zenmetor.shared.CRectangle r;
                r = new com.zenmetor.shared.CRectangle();
				r.m_x = r.m_y = 0;
                int width = com.zenmetor.shared.CMathFixed.Int32ToFixed((int)w);
                int height = com.zenmetor.shared.CMathFixed.Int32ToFixed((int)h);

				int x2 = ax + aw;
				int y2 = ay + ah;
                // The start is one tile up and left, so the first translate in each loop lands on
                // the first tile. The inner push and pop reset x for every row.
                g.Translate(com.zenmetor.shared.CMathFixed.Int32ToFixed(ax) - width, com.zenmetor.shared.CMathFixed.Int32ToFixed(ay) - height);
				
				for (int y = ay; y < y2; y += (int)h) {
                    g.Translate(0, height);
					
					r.m_dy = (short)MathLib.Min( (float)h, (float)(y2 - y) );

                    g.PushTransform();
					for (int x = ax; x < x2; x += (int)w) {
                        g.Translate(width, 0);

						r.m_dx = (short)MathLib.Min( (float)w, (float)(x2 - x) );

                        g.Draw(img, com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE, r);
                    }
                    g.PopTransform();
                }

                g.PopTransform();
		}
	}

        public virtual void DrawTileImageRect(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface img)
	{
                DrawTileImageRect(ref g, img, 0, 0, (int)m_width, (int)m_height);
	}

	//! Отобразить tiling-картинку горизонтальной линией внутри абсолютного графического контекста.
        public virtual void DrawTileImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, ImageRes img, int ax, int ay, int aw)
	{
		DrawTileImageHoriz( ref g, img.Surface, ax, ay, aw );
	}

	//! Отобразить tiling-картинку горизонтальной линией внутри абсолютного графического контекста.
        public virtual void DrawTileImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface img, int ax, int ay, int aw)
	{
		// Draws whole tiles while a full tile still fits, then one cropped tile for the rest. With
		// aw 100 and tile width 40, the tiles are at 0 and 40, then one of width 20 at 80; with aw
		// less than a tile, only the cropped tile is drawn.
		if(img != null) {
                g.PushTransform();
            uint w, h;
				img.GetWidthAndHeight( out w, out h );
            var r = new com.zenmetor.shared.CRectangle();
            r.m_x = r.m_y = 0;
				r.m_dx = (short)w;
				r.m_dy = (short)h;
				
                int x = ax;
                int xmax = (int)(ax + aw - w);
                int width = com.zenmetor.shared.CMathFixed.Int32ToFixed((int)w);
                
                g.Translate(com.zenmetor.shared.CMathFixed.Int32ToFixed(ax), com.zenmetor.shared.CMathFixed.Int32ToFixed(ay));
				
				for (; x < xmax; x += (int)w) {
                    g.Draw(img, com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE,r);
                    g.Translate(width, 0);
                }
                r.m_dx = (short)(ax + aw - x);
                g.Draw(img, com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE, r);

                g.PopTransform();
		}
	}

	//! Выровнять вдоль горизонтали картинками.
        public virtual void DrawLineImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, ImageRes imgLeft, ImageRes imgMiddle, ImageRes imgRight, bool mirrorRightImage,
                                               int ax, int ay, int aw)
	{
		DrawLineImageHoriz( ref g, imgLeft.Surface, imgMiddle.Surface, imgRight.Surface, mirrorRightImage, ax, ay, aw );
	}

	//! Выровнять вдоль горизонтали картинками.
        public virtual void DrawLineImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface imgLeft, com.zenmetor.shared.ICRenderSurface imgMiddle, com.zenmetor.shared.ICRenderSurface imgRight, bool mirrorRightImage,
                                               int ax, int ay, int aw)
	{
		// Draws a left cap, a right cap and a tiled middle across aw.
		int lw = ImageWidth( imgLeft );
		int rw = ImageWidth( imgRight );
		
		// если места мало, то будем рисовать картинки рядом друг с другом.
		if( lw + rw > aw ) {
			// When the caps do not fit, they meet at a point split in proportion to their widths,
			// inside a clip limited to the span: aw 60 with two 40-pixel caps gives a meeting
			// point at ax + 30.
			SaveClipRect savedClip = new SaveClipRect( ref g );
			// ClipRect returns true when the clip is empty; nothing is drawn then, and the saved
			// clip is restored either way.
			if( ! ClipRect( ref g, ax, 0, aw, Height() ) ) {
				int x = ax + aw * lw / (lw + rw);
                DrawImage(ref g, imgLeft, x, ay, ALIGN_RIGHT_TOP, TRANS_NONE);
                DrawImage(ref g, imgRight, x, ay, ALIGN_LEFT_TOP, TRANS_NONE);
			}
			savedClip.Dispose();
			return;
		}
		
		// отображение картиночек с toggle'обвоками.
		if( imgLeft != null ) {
            DrawImage(ref g, imgLeft, ax, ay, ALIGN_NOTHING, TRANS_NONE);
			ax += lw;
			aw -= lw;
		}
		if( imgRight != null ) {
			// The mirrored right cap lets one image serve for both ends.
			if( mirrorRightImage ) {
                DrawImage(ref g, imgRight, ax + aw, ay, ALIGN_RIGHT_TOP, TRANS_MIRROR);
			} else {
                DrawImage(ref g, imgRight, ax + aw, ay, ALIGN_RIGHT_TOP, TRANS_NONE);
			}
			aw -= rw;
		}
		DrawTileImageHoriz( ref g, imgMiddle, ax, ay, aw );
	}

	//! Выровнять вдоль горизонтали картинками.
        public virtual void DrawLineImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, ImageRes imgLeft, ImageRes imgMiddle, ImageRes imgRight,
                                               int ax, int ay, int aw)
	{
		DrawLineImageHoriz( ref g, imgLeft.Surface, imgMiddle.Surface, imgRight.Surface, ax, ay, aw );
	}

	//! Выровнять вдоль горизонтали картинками.
        public virtual void DrawLineImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface imgLeft, com.zenmetor.shared.ICRenderSurface imgMiddle, com.zenmetor.shared.ICRenderSurface imgRight,
                                               int ax, int ay, int aw)
	{
		// The same as the overload above, without mirroring of the right cap.
		int lw = ImageWidth( imgLeft );
		int rw = ImageWidth( imgRight );
		
		// если места мало, то будем рисовать картинки рядом друг с другом.
		if( lw + rw > aw ) {
			SaveClipRect savedClip = new SaveClipRect( ref g );
			if( ! ClipRect( ref g, ax, 0, aw, Height() ) ) {
				int x = ax + aw * lw / (lw + rw);
                DrawImage(ref g, imgLeft, x, ay, ALIGN_RIGHT_TOP,TRANS_NONE);
                DrawImage(ref g, imgRight, x, ay, ALIGN_LEFT_TOP, TRANS_NONE);
			}
			savedClip.Dispose();
			return;
		}
		
		// отображение картиночек.
		if( imgLeft != null ) {
            DrawImage(ref g, imgLeft, ax, ay, ALIGN_NOTHING, TRANS_NONE);
			ax += lw;
			aw -= lw;
		}
		if( imgRight != null ) {
            DrawImage(ref g, imgRight, ax + aw, ay, ALIGN_RIGHT_TOP, TRANS_NONE);
			aw -= rw;
		}
		DrawTileImageHoriz( ref g, imgMiddle, ax, ay, aw );
	}

	//! Отобразить картинками прямоугольник.
        public virtual void DrawRectImageHoriz(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface imgLeft, com.zenmetor.shared.ICRenderSurface imgMiddle, com.zenmetor.shared.ICRenderSurface imgRight,
                                               int ax, int ay, int aw, int ah)
	{
		int w;
		// The left and right images are tiled as full-height columns, and the middle image fills
		// the space between them.
		if( imgLeft != null ) {
			DrawTileImageVert( ref g, imgLeft, ax, ay, ah );
			
			w = ImageWidth( imgLeft );
			ax += w;
			aw -= w;
		}
		if( imgRight != null ) {
			
			w = ImageWidth( imgRight );
			DrawTileImageVert( ref g, imgRight, ax + aw - w, ay, ah );
			aw -= w;
		}
		DrawTileImageRect( ref g, imgMiddle, ax, ay, aw, ah );
	}

	//! Отобразить tiling-картинку вертикальной линией внутри абсолютного графического контекста.
        public virtual void DrawTileImageVert(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface img, int ax, int ay, int ah)
	{
		// The vertical version of DrawTileImageHoriz: whole tiles downward, then one tile cropped
		// to the remaining height.
		if(img != null) {
                g.PushTransform();
                uint w, h;
				img.GetWidthAndHeight( out w, out h );
                var r = new com.zenmetor.shared.CRectangle();
                r.m_x = r.m_y = 0;
				r.m_dx = (short)w;
				r.m_dy = (short)h;
				
				int y = ay;
				int ymax = (int)(ay + ah - h);
                int height = com.zenmetor.shared.CMathFixed.Int32ToFixed((int)h);
                
                g.Translate(com.zenmetor.shared.CMathFixed.Int32ToFixed(ax), com.zenmetor.shared.CMathFixed.Int32ToFixed(ay));
				
				for (; y < ymax; y += (int)h) {
                    g.Draw(img, com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE, r);
                    g.Translate(0, height);
					
                }
				r.m_dy = (short)(ay + ah - y);
                g.Draw(img, com.zenmetor.shared.ICGraphics2d.Flip.FLIP_NONE, r);

                g.PopTransform();
		}
	}

	//! Выровнять вдоль вертикали картинками.
        public virtual void DrawLineImageVert(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface imgTop, com.zenmetor.shared.ICRenderSurface imgMiddle,
                                                    com.zenmetor.shared.ICRenderSurface imgBottom, int ax, int ay, int ah)
	{
		// Draws a top cap, a bottom cap and a tiled middle down ah; caps that do not fit meet at a
		// point split in proportion to their heights.
		int th = ImageHeight( imgTop );
		int bh = ImageHeight( imgBottom );
		
		// если места мало, то будем рисовать картинки рядом друг с другом.
		if( th + bh > ah ) {
			SaveClipRect savedClip = new SaveClipRect( ref g );
			if( ! ClipRect( ref g, 0, ay, Width(), ah ) ) {
				int y = ay + ah * th / (th + bh);
                DrawImage(ref g, imgTop, ax, y, ALIGN_LEFT_BOTTOM, TRANS_NONE);
                DrawImage(ref g, imgBottom, ax, y, ALIGN_LEFT_TOP, TRANS_NONE);
			}
			savedClip.Dispose();
			return;
		}
		
		// отображение картиночек.
		if( imgTop != null ) {
            DrawImage(ref g, imgTop, ax, ay, ALIGN_NOTHING, TRANS_NONE);
			ay += th;
			ah -= th;
		}
		if( imgBottom != null ) {
            DrawImage(ref g, imgBottom, ax, ay + ah, ALIGN_LEFT_BOTTOM, TRANS_NONE);
			ah -= bh;
		}
		DrawTileImageVert( ref g, imgMiddle, ax, ay, ah );
	}

	//! Отобразить картинками прямоугольник.
        public virtual void DrawRectImageVert(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface imgTop, com.zenmetor.shared.ICRenderSurface imgMiddle, com.zenmetor.shared.ICRenderSurface imgBottom,
                                              int ax, int ay, int aw, int ah)
	{
		int h;
		// The top and bottom images are tiled as full-width rows, and the middle image fills the
		// space between them.
		if( imgTop != null ) {
			DrawTileImageHoriz( ref g, imgTop, ax, ay, aw );
			
			h = ImageHeight( imgTop );
			ay += h;
			ah -= h;
		}
		if( imgBottom != null ) {
			
			h = ImageHeight( imgBottom );
			DrawTileImageHoriz( ref g, imgBottom, ax, ay + ah - h, aw );
			ah -= h;
		}
		DrawTileImageRect( ref g, imgMiddle, ax, ay, aw, ah );
	}

	//! Отобразить бордеры.
        public virtual void DrawBorderRect(ref com.zenmetor.shared.ICGraphics2d g, ImageRes leftBorderImage, ImageRes leftTopCornerImage, ImageRes topBorderImage, ImageRes rightTopCornerImage,
                                           ImageRes rightBorderImage, ImageRes rightBottomCornerImage, ImageRes bottomBorderImage, ImageRes leftBottomCornerImage,
                                           int ax, int ay, int aw, int ah)
	{
		DrawBorderRect(ref g, leftBorderImage.Surface, leftTopCornerImage.Surface, topBorderImage.Surface, rightTopCornerImage.Surface, rightBorderImage.Surface, rightBottomCornerImage.Surface, bottomBorderImage.Surface, leftBottomCornerImage.Surface,
		ax, ay, aw, ah);
	}

	//! Отобразить бордеры.
        public virtual void DrawBorderRect(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface leftBorderImage, com.zenmetor.shared.ICRenderSurface leftTopCornerImage, com.zenmetor.shared.ICRenderSurface topBorderImage, com.zenmetor.shared.ICRenderSurface rightTopCornerImage,
                                           com.zenmetor.shared.ICRenderSurface rightBorderImage, com.zenmetor.shared.ICRenderSurface rightBottomCornerImage, com.zenmetor.shared.ICRenderSurface bottomBorderImage, com.zenmetor.shared.ICRenderSurface leftBottomCornerImage,
                                           int ax, int ay, int aw, int ah)
	{
		// Draws the border only; a null fill image leaves the inside untouched.
		DrawBorderFillRect(ref g, leftBorderImage, leftTopCornerImage, topBorderImage, rightTopCornerImage, rightBorderImage, rightBottomCornerImage, bottomBorderImage, leftBottomCornerImage, null,
		ax, ay, aw, ah );
	}

	//! Отобразить рамку и внутри рамки картинкой залить область. Вызов функции с fillImage = 0 отображает только бордеры.
        public virtual void DrawBorderFillRect(ref com.zenmetor.shared.ICGraphics2d g, ImageRes leftBorderImage, ImageRes leftTopCornerImage, ImageRes topBorderImage, ImageRes rightTopCornerImage,
                                               ImageRes rightBorderImage, ImageRes rightBottomCornerImage, ImageRes bottomBorderImage, ImageRes leftBottomCornerImage, ImageRes fillImage,
                                               int ax, int ay, int aw, int ah)
	{
		// Each null ImageRes becomes a null surface, and the drawing helpers skip null surfaces.
		DrawBorderFillRect( ref g,
		                    ( leftBorderImage == null ) ? null : leftBorderImage.Surface,
		                    ( leftTopCornerImage == null ) ? null : leftTopCornerImage.Surface,
		                    ( topBorderImage == null ) ? null : topBorderImage.Surface,
		                    ( rightTopCornerImage == null ) ? null : rightTopCornerImage.Surface,
		                    ( rightBorderImage == null ) ? null : rightBorderImage.Surface,
		                    ( rightBottomCornerImage == null ) ? null : rightBottomCornerImage.Surface,
		                    ( bottomBorderImage == null ) ? null : bottomBorderImage.Surface,
		                    ( leftBottomCornerImage == null ) ? null : leftBottomCornerImage.Surface,
		                    ( fillImage == null ) ? null : fillImage.Surface,
		                    ax, ay, aw, ah );
	}

	//! Отобразить рамку и внутри рамки картинкой залить область. Вызов функции с fillImage = 0 отображает только бордеры.
        public virtual void DrawBorderFillRect(ref com.zenmetor.shared.ICGraphics2d g, com.zenmetor.shared.ICRenderSurface leftBorderImage, com.zenmetor.shared.ICRenderSurface leftTopCornerImage, com.zenmetor.shared.ICRenderSurface topBorderImage, com.zenmetor.shared.ICRenderSurface rightTopCornerImage,
                                               com.zenmetor.shared.ICRenderSurface rightBorderImage, com.zenmetor.shared.ICRenderSurface rightBottomCornerImage, com.zenmetor.shared.ICRenderSurface bottomBorderImage, com.zenmetor.shared.ICRenderSurface leftBottomCornerImage, com.zenmetor.shared.ICRenderSurface fillImage,
                                               int ax, int ay, int aw, int ah)
	{
		new SaveClipRect( ref g );

		// fx/fw and fy/fh are the spans of the top and left edges; hx/hw and hy/hh those of the
		// bottom and right edges. Each corner trims the edges it touches: with aw 100 and 10-pixel
		// corners, the top edge runs from ax + 10 for 80 pixels.
		int otx = ax;
		int oty = ay;
		int offx = aw;
		int offy = ah;

		int fx = otx;
		int fw = offx;
		int hx = otx;
		int hw = offx;
		int fy = oty;
		int fh = offy;
		int hy = oty;
		int hh = offy;

		int w = 0;
		int h = 0;

		if(leftTopCornerImage != null) {
            DrawImage( ref g, leftTopCornerImage, ax, ay, ALIGN_LEFT_TOP );
			GetImageSize( leftTopCornerImage, out w, out h );
			fx += w;
			fw -= w;
			fy += h;
			fh -= h;
		}

		if(rightTopCornerImage != null) {
			DrawImage(ref g, rightTopCornerImage, ax + aw, ay, ALIGN_RIGHT_TOP);
			GetImageSize( rightTopCornerImage, out w, out h );
			fw -= w;
			hy += h;
			hh -= h;
		}

		if(rightBottomCornerImage != null) {
                DrawImage(ref g, rightBottomCornerImage, ax + aw, ay + ah, ALIGN_RIGHT_BOTTOM);
			GetImageSize( rightBottomCornerImage, out w, out h );
			hw -= w;
			hh -= h;
		}

		if(leftBottomCornerImage != null) {
            DrawImage(ref g, leftBottomCornerImage, ax, ay + ah, ALIGN_LEFT_BOTTOM);
			GetImageSize( leftBottomCornerImage, out w, out h );
			fh -= h;
			hx += w;
			hw -= w;
		}

		// ix and iy are the fill's left and top, iw and ih its right and bottom edges. The border
		// thicknesses move them inward, and the fill size is iw - ix by ih - iy.
		int ix = ax;
		int iy = ay;
		int iw = ax + aw;
		int ih = ay + ah;

		if(topBorderImage != null) {
			DrawTileImageHoriz( ref g, topBorderImage, fx, ay, fw );
			iy += ImageHeight( topBorderImage );
		}


		if(bottomBorderImage != null) {
			h = ImageHeight( bottomBorderImage );
			DrawTileImageHoriz( ref g, bottomBorderImage, hx, ay + ah - h, hw );
			ih -= h;
		}


		if(leftBorderImage != null) {
			DrawTileImageVert( ref g, leftBorderImage, ax, fy, fh );
			ix += ImageWidth( leftBorderImage );
		}

		if(rightBorderImage != null) {
			w = ImageWidth( rightBorderImage );
			DrawTileImageVert( ref g, rightBorderImage, ax + aw - w, hy, hh );
			iw -= w;
		}

		if(fillImage != null) {
			DrawTileImageRect( ref g, fillImage, ix, iy, iw - ix, ih - iy );
		}
	}

	//! Рисует вертикальную полосу прокрутки. <BR> pos - текущее положение полосы от 0 до 1 <BR> scrollSize - размер полосы от 0 до 1.
        public virtual void DrawVertScrollbar(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int ah, ImageRes arrowUpImage, ImageRes arrowDownImage, ImageRes backgroundImage, ImageRes scrollingImage,
                                              float pos, float scrollSize = 0.2f, bool autoHideArrows = true)
	{
		DrawVertScrollbar( ref g, ax, ay, ah, arrowUpImage.Surface, arrowDownImage.Surface,
		                   backgroundImage.Surface, scrollingImage.Surface, pos, scrollSize, autoHideArrows );
	}

	//! Рисует вертикальную полосу прокрутки. <BR> pos - текущее положение полосы от 0 до 1 <BR> scrollSize - размер полосы от 0 до 1.
        public virtual void DrawVertScrollbar(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int ah, com.zenmetor.shared.ICRenderSurface arrowUpImage, com.zenmetor.shared.ICRenderSurface arrowDownImage, com.zenmetor.shared.ICRenderSurface backgroundImage, com.zenmetor.shared.ICRenderSurface scrollingImage,
                                              float pos, float scrollSize = 0.2f, bool autoHideArrows = true)
	{
		// pos runs from 0 at the top to 1 at the bottom. With autoHideArrows, the up arrow is
		// hidden at 0 and the down arrow at 1.
		if( !autoHideArrows || pos > 0 ) {
            DrawImage(ref g, arrowUpImage, ax, ay, ALIGN_LEFT_TOP, TRANS_NONE);
		}
		if( !autoHideArrows || pos < 1 ) {
            DrawImage(ref g, arrowDownImage, ax, ay + ah, ALIGN_LEFT_BOTTOM, TRANS_NONE);
		}

		// The track lies between the two arrows with a 1-pixel gap on each side. A 240-high bar
		// with 19-pixel arrows gives a 200-pixel track.
		int oy = ay + ImageHeight( arrowUpImage ) + 1;
		int ownH = ah - (oy - ay) - (ImageHeight( arrowDownImage ) + 1);

		DrawTileImageVert( ref g, backgroundImage, ax, oy, ownH );

                // The thumb is drawn only when it is smaller than the whole track.
                if (scrollSize < 1f)
                {

                    scrollSize = scrollSize > 0.15f ? scrollSize : 0.15f;

                    // The thumb is at least 15% of the track and travels over the rest. On a 200
                    // track, size 0.1 becomes 0.15, so it is 30 high, and at pos 0.5 it sits 0.85
                    // × 100 = 85 below the track top.
                    float sizepos = (1 - scrollSize) * pos;
			int y = oy + MathLib.Round( ownH * sizepos );
			int h = MathLib.Round( ownH * scrollSize );

			DrawTileImageVert( ref g, scrollingImage, ax, y, h );
                }
	}

	//! См. аналогичную функцию, но с двумя уголками.
        public virtual void DrawVertScrollbar(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int ah, ImageRes arrowUpImage, ImageRes arrowDownImage, ImageRes backgroundImage, ImageRes scrollingImage, ImageRes imgCornerTop, ImageRes imgCornerBottom,
                                              float pos, float scrollSize = 0.2f, bool autoHideArrows = true)
	{
            DrawVertScrollbar(ref g, ax, ay, ah, arrowUpImage.Surface, arrowDownImage.Surface,
		                   backgroundImage.Surface, scrollingImage.Surface, imgCornerTop.Surface, imgCornerBottom.Surface, pos, scrollSize, autoHideArrows );
	}

	//! См. аналогичную функцию, но с двумя уголками.
        public virtual void DrawVertScrollbar(ref com.zenmetor.shared.ICGraphics2d g, int ax, int ay, int ah, com.zenmetor.shared.ICRenderSurface arrowUpImage, com.zenmetor.shared.ICRenderSurface arrowDownImage, com.zenmetor.shared.ICRenderSurface backgroundImage, com.zenmetor.shared.ICRenderSurface scrollingImage, com.zenmetor.shared.ICRenderSurface imgCornerTop, com.zenmetor.shared.ICRenderSurface imgCornerBottom,
                                              float pos, float scrollSize = 0.2f, bool autoHideArrows = true)
	{
		if( !autoHideArrows || pos > 0 ) {
            DrawImage(ref g, arrowUpImage, ax, ay, ALIGN_LEFT_TOP, TRANS_NONE);
		}
		if( !autoHideArrows || pos < 1 ) {
            DrawImage(ref g, arrowDownImage, ax, ay + ah, ALIGN_LEFT_BOTTOM, TRANS_NONE);
		}

		int oy = ay + ImageHeight( arrowUpImage ) + 1;
		int ownH = ah - (oy - ay) - (ImageHeight( arrowDownImage ) + 1);

		DrawTileImageVert( ref g, backgroundImage, ax, oy, ownH );

                if (scrollSize < 1f)
                {

                    float minVal = 0.15f;
                    scrollSize = scrollSize > minVal ? scrollSize : minVal;

                    float sizepos = (1 - scrollSize) * pos;
			int y = oy + MathLib.Round( ownH * sizepos );
			int h = MathLib.Round( ownH * scrollSize );

                    // The two corner images are placed relative to the thumb using the fixed
                    // offsets below; the bottom corner is optional.
                    int saveRowsY = 7;

			DrawTileImageVert( ref g, scrollingImage, ax, y, h );
                    int horizOffset = 7;
                    DrawImage(ref g, imgCornerTop, ax + horizOffset, y - saveRowsY, ALIGN_LEFT_TOP);
			if(imgCornerBottom != null) {
                        DrawImage(ref g, imgCornerBottom, ax + horizOffset, y + h - saveRowsY, ALIGN_LEFT_TOP);
			}
                }
	}

	//! Загрузить текст из resource.
	public static string ResString( string handle )
	{
            // An empty string is returned when the resource is missing; otherwise its data is cast
            // to string.
            SmartRes res = new SmartRes(handle);
            if (res.Res() == null)
                return "";
		return (string)res.Res().GetData();
    }

	#region state machine works.
	//! Установка прерывания системы по окончании текущего цикла
	public virtual void SetInterrupt(int interrupt) {
		m_interrupt = interrupt;
		// The parent handles the interrupt with its own top state, so the parent's stack must not
		// be empty.
		Parent().fireInterrupt();
	}
	//! Событие прерывания текущего тсостояния (Вызывает виртуальную функцию OnStateInterrupt)
	public virtual void fireInterrupt(){
		// Reports the top state's id and window; it reads the top entry without checking that one
		// exists.
		OnStateInterrupt(m_stateStack[m_stateStackSize-1].m_id, m_stateStack[m_stateStackSize-1].m_pState);
	}

	//! Получить прерывание приложения
	public virtual int GetInterrupt() {
		return m_interrupt;
	}

	//! Сбросить предыдущее прерывание перехода.
	public virtual void ClearInterrupt() {
		m_interrupt = 0;
	}

	//! Удаление текущего состояния из стэка состояний
	public virtual void PopState() {
		// Closes the top state's window and clears the entry. m_stateID then follows the new top,
		// or is -1 when the stack is empty.
		if (m_stateStackSize > 0) {
			m_stateStackSize--;
			m_stateStack[m_stateStackSize].m_pState.Close();
			m_stateStack[m_stateStackSize].m_pState = null;
			m_stateStack[m_stateStackSize].m_id = -1;
		}
		m_stateID = (m_stateStackSize > 0) ? m_stateStack[m_stateStackSize-1].m_id : -1;
	}
	
	//! Очистка стэка состояний
	public virtual void ClearStates() {
		while( m_stateStackSize > 0 ) {
			PopState();
		}
	}

	//! Добавление состояния в стэк состояний
	public virtual void PushState(int id, Window pState) {
		// The entry is recorded before the window is added as a child, modal when ShouldBeModal
		// says so; indexes are valid up to STACK_SIZE - 1.
		m_stateStack[m_stateStackSize].m_id = id;
		m_stateStack[m_stateStackSize].m_pState = pState;
		m_stateStackSize++;
		m_stateID = id;
		if (pState.ShouldBeModal()) {
			AddModal(pState);
		} else {
			AddToFront(pState);
		}
	}

	//! переход к состоянию.
	public virtual void GoToState(int id) {
		// Pops until the top has this id. If none has it, the stack ends up empty and a new state
		// is created: with stack 1,2,3, GoToState(2) pops 3, and GoToState(5) pops all three and
		// pushes 5.
		while( m_stateStackSize > 0 && m_stateStack[m_stateStackSize - 1].m_id != id ) {
			PopState();
		}
		if (m_stateStackSize == 0) {
			AddNewState(id);
		}
	}


	//! Добавить новое окно состояния.
	public virtual void AddNewState(int id) {
		// The subclass decides in OnCreateState which window stands for the id; a null result
		// pushes nothing.
		Window p = null;
		OnCreateState( out p, id );
		if( p != null ) {
			PushState( id, p );
		}
	}

	//! Функция принудительного перехода на новое состояние.
	public virtual void ChangeState( int id, eStateTransitionType type ) {
		// Only records the request; the next Update applies it, and a second call before then
		// replaces the first.
		m_stateTransitionID = id;
		m_stateTransitionType = type;
	}

	//! Обновление стэка состояний
	public virtual void Update() {
		int     id = m_stateTransitionID;
		eStateTransitionType type = m_stateTransitionType;
		
		// The request is reset before it is carried out, so a ChangeState made while it runs is
		// kept for the next Update.
		m_stateTransitionID = 0;
		m_stateTransitionType = eStateTransitionType.STATE_CHANGE_NONE;
		
		switch( type ) 
		{
			case eStateTransitionType.STATE_CHANGE_ADD:
				AddNewState( id );
				break;
			case eStateTransitionType.STATE_CHANGE_REPLACE:
				PopState();
				AddNewState( id );
				break;
			case eStateTransitionType.STATE_CHANGE_REPLACEALL:
				ClearStates();
				AddNewState( id );
				break;
			case eStateTransitionType.STATE_CHANGE_PREVIOUS:
				PopState();
				// PREVIOUS with id 0 only pops.
				if( id != 0 ) AddNewState( id );
				break;
			case eStateTransitionType.STATE_CHANGE_GOTO:
				GoToState( id );
				break;
		}
		
	}
	#endregion

	//! Добавить дочернее окно.
	public virtual void setWidget( Window widget, int widget_x, int widget_y)
	{
		// The same as AddToFront with a 1 by 1 cell at the given column and row.
		widget.SetCellPos(widget_x, widget_y, 1, 1);
		AddToFront(widget);
	}
	
	public bool HasModalChild()
	{
		// Any modal child counts, including one that is closed but not yet removed.
		for(Window w = m_child; w != null; w = w.m_next) {
			if (w.Flag(FLAG_MODAL)) return true;
		}
		
		return false;
	}	
}
