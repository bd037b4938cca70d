/*
 * Builds a modal dialog window with an optional title, a scrolling text area and a list of rows,
 * where each row may carry a ring of subitems that the user steps through with left and right
 * arrows. SimpleDialog owns the text area from construction and creates its ItemsWindow only when
 * the first row, separator or subitem is added; its row wrappers return 0, -1 or null, or do
 * nothing, while that window is absent. ItemsWindow.Paint stores each drawn row's y and height and
 * the selected row's arrow zones, and OnPointerEvent hit-tests against those stored values, so
 * touch input relies on an earlier paint. Selection and subitem changes, clicks and cancels are
 * reported back through the dialog's virtual methods, which subclasses override. OnLayout and
 * AdjustByRect size the text area and the row window from their virtual sizes and from the spacing
 * fields set by setStyle or SetSpaces.
 */
using com.zenmetor.shared;

public class SimpleDialog : CDH_SoftkeysScreen
{
	// DrawFontText alignments (ItemsWindow uses them too).
	public enum eDrawTextAlign { DT_LEFT = ALIGN_LEFT, DT_TOP = ALIGN_TOP, DT_CENTER = ALIGN_HORIZ_CENTER, DT_VCENTER = ALIGN_VERT_CENTER }
//////////////////////////////////
#region STATICS
//////////////////////////////////
	public static CFont DLG_TITLE_FONT				= CFontMgr.GetInstance().GetFont( eGameFont.FONT_HEAD );
	/// <summary>
	/// The font statics are fetched from the font manager once, when the class is first
	/// initialised, so they keep whatever fonts it returned at that moment.
	/// </summary>
	public static CFont DLG_MESSAGE_FONT_ACTIVE		= CFontMgr.GetInstance().GetFont( eGameFont.FONT_TEXT );
	public static CFont DLG_ITEM_FONT_SELECTED		= CFontMgr.GetInstance().GetFont( eGameFont.FONT_YELLOW );
	public static CFont DLG_ITEM_FONT = CFontMgr.GetInstance().GetFont( eGameFont.FONT_WHITE );

	/// <summary>
	/// Added only when some row icon is wider than zero, in both VirtualWidth and Paint.
	/// </summary>
	public static int DLG_MIN_SPACE_BETWEEN_IMG_TEXT = 1; // between image and item text
	/// <summary>
	/// Added once to the width reserved for a row's subitem column in VirtualWidth.
	/// </summary>
	public static int DLG_SUBITEM_INDENT = 10;

	/// <summary>
	/// Defaults copied by setStyle for any style other than DS_CHAL; they are cast to sbyte there,
	/// so each must stay within -128..127.
	/// </summary>
	public static int DLG_DEF_TOP_SPACE		= 20;
	public static int DLG_DEF_BOTTOM_SPACE	= 26;
	public static int DLG_DEF_SPLIT_SPACE	= 10;
	public static int DLG_DEF_ITEMS_SPACE	= 0;
	public static int DLG_DEF_TOP_TITLE_SPACE = 0;
	public static int DLG_DEF_HOR_SPACE = 10;
	/// <summary>
	/// Vertical position of the title text in PaintBackground: with the values above it is 10 + 0 +
	/// 10 = 20. It is computed once at initialisation, so later changes to DLG_DEF_HOR_SPACE do not
	/// reach it.
	/// </summary>
	public static int DLG_DEF_TOP_TITLE_TEXT_SPACE = DLG_DEF_HOR_SPACE + DLG_DEF_TOP_TITLE_SPACE + 10;
	/// <summary>
	/// Left x of the title text; AdjustByRect also adds it twice to the measured title width, so a
	/// 100-pixel title asks for 152.
	/// </summary>
	public static int DLG_DEF_TITLE_SIDE_SPACE = 26;

	/// <summary>
	/// Default row icons, used by Item whenever no image id is given.
	/// </summary>
	public const string DLG_IMG_STATUS_SELECTED = "SUR_ITEM_STATUS_SEL_PURCHASED";
	public const string DLG_IMG_STATUS_NON_SELECTED = "SUR_ITEM_STATUS_PURCHASED";

	/// <summary>
	/// Splitter pieces drawn under every row but the last: the retro style uses all three across
	/// the full width, the other style repeats the middle piece and ends with the right one over
	/// half the width.
	/// </summary>
	public const string DLG_IMG_ITEM_SPLITTER_LEFT = "SUR_DLG_ITEM_SPLITTER_LEFT";
	public const string DLG_IMG_ITEM_SPLITTER_MIDDLE = "SUR_DLG_ITEM_SPLITTER_MIDDLE";
	public const string DLG_IMG_ITEM_SPLITTER_RIGHT = "SUR_DLG_ITEM_SPLITTER_RIGHT";

	public static int DLG_IMG_ARROW_LEFT = 0;
	public static int DLG_IMG_ARROW_RIGHT = 0;

	public static float DLG_MOVE_TIME_SEC = 0.7f;
	
	/// <summary>
	/// Chooses the spacing in setStyle and what gets painted: DS_RETRO gets the bordered
	/// background, centred row text and no icon column; DS_CHAL gets icons and left-aligned text.
	/// </summary>
	public enum EDialogStyle 
	{
		DS_CHAL,
		DS_RETRO
	};
	
//////////////////////////////////
#endregion 
//////////////////////////////////
	
//////////////////////////////////
#region ITEM FONTS
//////////////////////////////////
	public class ItemFonts
	{
		/// <summary>
		/// Font pair for one row: m_active for the selected row and m_inactive for every other row,
		/// as ItemsWindow.ItemFontByIndex picks them.
		/// </summary>
		public CFont	m_active;
		public CFont	m_inactive;
		
		public ItemFonts()											{ m_active = m_inactive = null; }
		public ItemFonts(CFont a, CFont b)							{ m_active = a; m_inactive = b; }
	};
//////////////////////////////////
#endregion 
//////////////////////////////////
	
//////////////////////////////////
#region SUBITEM
//////////////////////////////////
	public class SubItem
	{
		/// <summary>
		/// m_key identifies the subitem in SelectedSubitemChanged and ClickSubitem; m_type is
		/// copied from the owning row's type when ItemsWindow.AddSubitemByKey(int, int, XString,
		/// bool) builds it.
		/// </summary>
		public int m_type;
		public int m_key;
		public XString m_text = new XString();

		public SubItem()										{ m_type = 0; m_key = 0; }
		public SubItem(int k, XString t, int type)				{ m_text = t; m_type = type; m_key = k; }
	};
//////////////////////////////////
#endregion 
//////////////////////////////////

//////////////////////////////////
#region ITEM
//////////////////////////////////
	public class Item
	{
		/// <summary>
		/// m_text is the row label; m_type holds the DlgItemTypes value cast into EDialogType, and
		/// Paint compares it with the separator value.
		/// </summary>
		public XString m_text = new XString();
		public ImageRes m_imgSelected = new ImageRes();
		public ImageRes m_imgNonSelected = new ImageRes();
		public EDialogType m_type;
		public int m_key;
		public CVector<SubItem> m_subitems = new CVector<SubItem>();
		/// <summary>
		/// m_selectable decides whether selection can land on the row; AddItem clears it for
		/// non-selectable rows and separators. m_selectedSubitemIndex indexes m_subitems and is
		/// kept in range by the setters.
		/// </summary>
		public bool m_selectable;
		public int m_selectedSubitemIndex;

		/// <summary>
		/// Two horizontal touch zones, written by PaintSubItem only for the selected row with
		/// subitems: [0] steps left and [1] steps right.
		/// </summary>
		public short	[]m_optX = new short[2];
		public short	[]m_optWidth = new short[2];
		/// <summary>
		/// Row top and height in window coordinates as of the last Paint, already offset by the
		/// scroll. Separators are cleared by Paint but never set again, so they keep a zero height
		/// and never match a pointer.
		/// </summary>
		public short	m_y;
		public short	m_height;

		/// <summary>
		/// A default row is a plain, non-selectable item with key 0 and the default status icons.
		/// </summary>
		public Item()
		{ 
			m_type = EDialogType.DT_SIMPLE; m_key = 0; m_selectable = false; 
			m_imgSelected.Create(DLG_IMG_STATUS_SELECTED); m_imgNonSelected.Create(DLG_IMG_STATUS_NON_SELECTED);
			m_selectedSubitemIndex = 0;
			this.ClearRects();
		}

		/// <summary>
		/// Uses imgId for both the selected and the unselected icon when given, otherwise the two
		/// default status images.
		/// </summary>
		public Item(int k, XString t, EDialogType type, string imgId, bool s)
		{
			m_text = t; m_type = type; m_key = k; m_selectable = s; 
			m_selectedSubitemIndex = 0;
			if(imgId != null)
			{
				m_imgSelected.Create(imgId);
				m_imgNonSelected.Create(imgId);
			}
			else
			{
				m_imgSelected.Create(DLG_IMG_STATUS_SELECTED); m_imgNonSelected.Create(DLG_IMG_STATUS_NON_SELECTED);
			}
			this.ClearRects();
		}

		/// <summary>
		/// A null unselected image is replaced by a new empty ImageRes, so the field is never null
		/// after this call.
		/// </summary>
		public void		SetImages(ImageRes imgSelected, ImageRes imgNonSelected = null)
		{
			if(imgNonSelected == null) imgNonSelected = new ImageRes();
			m_imgSelected = imgSelected; m_imgNonSelected = imgNonSelected;
		}

		public void ClearRects() 
		{
			m_y = m_height = 0; 
			m_optX[0] = m_optX[1] = 0;
			m_optWidth[0] = m_optWidth[1] = 0;
		}
	};
//////////////////////////////////
#endregion 
//////////////////////////////////

//////////////////////////////////
#region ITEMS WINDOW
//////////////////////////////////
	public class ItemsWindow : Window
	{
		/// <summary>
		/// Starts with no rows, selection and top row at index 0 and no scroll; the arrow and
		/// splitter images are loaded here.
		/// </summary>
		public ItemsWindow() : base(false)
		{
			FreeLayout();
			SetAlign(16);
			m_isItemsScrolledByTouch = false;
			m_virtualScrollY = 0;
			m_selectedIndex = 0; m_topIndex = 0; 
			m_imgArrowLeft.Create( "DLG_IMG_ARROW_LEFT" );
			m_imgArrowRight.Create( "DLG_IMG_ARROW_RIGHT" );
			m_imgItemSplitterLeft.Create( DLG_IMG_ITEM_SPLITTER_LEFT );
			m_imgItemSplitterMiddle.Create( DLG_IMG_ITEM_SPLITTER_MIDDLE );
			m_imgItemSplitterRight.Create( DLG_IMG_ITEM_SPLITTER_RIGHT );
		}

		/// <summary>
		/// Returns the widest valid icon among both states of every row, or 0 when none is valid;
		/// this sets the icon column used by VirtualWidth and Paint.
		/// </summary>
		protected int MaxIconWidth()
		{
			int w = 0;

			for(int i=0; i < ItemsNumber(); i++)
			{
				Item item = m_items.ElementAt(i);
				uint width,height;
				if(item.m_imgSelected.IsValid())
				{
					item.m_imgSelected.Surface.GetWidthAndHeight(out width, out height ); 
					if(w < width) 
						w = (int)width;
				}
				if(item.m_imgNonSelected.IsValid())
				{
					item.m_imgNonSelected.Surface.GetWidthAndHeight(out width, out height ); 
					if(w < width) 
						w = (int)width;
				}
			}

			return w;
		}

		/// <summary>
		/// Moves m_topIndex so the selected row is on screen. The row height is row 0's current
		/// font height plus m_itemsSpace (not added when the last row is selected), and
		/// allowItemNum is how many such rows fit. Moving below the last visible slot puts the
		/// selection in that slot; moving above the top puts it first. Example: height 100, row 20,
		/// 10 rows, top 0, selection 6: 6 &gt;= 0 + 5 - 1, so index becomes 2 and m_topIndex is 2.
		/// </summary>
		protected void UpdateTopIndex()
		{
			int itemNum = ItemsNumber();
			if(itemNum > 0)
			{
				int index = SelectedIndex();
				int itemH = ItemFontByIndex(0).GetFontHeight();
				if(index < itemNum - 1 && ((SimpleDialog)Parent()) != null)
					itemH += ((SimpleDialog)Parent()).m_itemsSpace;
				int allowItemNum = m_height / itemH;

				// A selection at or below the top that still lies before the last visible slot
				// needs no change.
				if(index >= m_topIndex)
				{
					if(index >= m_topIndex + allowItemNum - 1)
						index -= allowItemNum - 1;
					else
						return;
				}
				// When fewer than allowItemNum rows remain from index on, the top is pulled back
				// to itemNum - allowItemNum so the last page is full, then floored at 0.
				int top = itemNum - index;
				if(top < allowItemNum)
				{
					index = itemNum - allowItemNum;
				}
				if(index < 0) index = 0;
				m_topIndex = index;
			}
		}

		/// <summary>
		/// Returns 0 whenever all rows fit, so painting and hit-testing start from the first row.
		/// </summary>
		protected int TopIndex() { return IsFullVisible() ? m_topIndex : 0; }

		/// <summary>
		/// Sets the scroll offset to the summed height of the rows above m_topIndex, each counted
		/// as getItemHeight() plus m_itemsSpace; SetVirtualScrollY then clamps it. Example: row
		/// height 26, spacing 0, m_topIndex 3 gives 78.
		/// </summary>
		protected void UpdateScrollYByTopIndex()
		{
			int itemsScrollY = 0;
			ItemsNumber();
			SimpleDialog dlg = (SimpleDialog)Parent();
			for( int i = 0; i < m_topIndex; i++)
			{
				ItemFontByIndex(i);
				int h = dlg.getItemHeight();

				itemsScrollY += h + dlg.m_itemsSpace;
			}
			SetVirtualScrollY(itemsScrollY);
		}

		/// <summary>
		/// Drags scroll the rows; a press or release on a row selects it, steps its subitem through
		/// the arrow zones, or, on release, clicks it. Hit-testing uses the m_y and m_height values
		/// stored by the last Paint.
		/// </summary>
		public override void OnPointerEvent(ref Event e) 
		{
			if(ItemsNumber() <= 0) return;

			int ofsX = 0;
			int ofsY = 0;
			WindowApp.GetPointerOffset(e.ParamsUint(2), out ofsX, out ofsY);

			// A drag shifts the offset by the pointer's movement; if the rows overflow, the
			// gesture is marked as a scroll so that its release neither selects nor clicks.
			if(e.m_type == Event.EType.POINTER_DRAGGED)
			{
				SetVirtualScrollY(VirtualScrollY() - ofsY);
				if(!IsFullVisible())
					m_isItemsScrolledByTouch = true;
			}
			else if(e.m_type == Event.EType.POINTER_PRESSED)
			{
				// A new press starts a fresh gesture that can select again.
				m_isItemsScrolledByTouch = false;
			}

			if(!m_isItemsScrolledByTouch)
			{
				int pointerX = e.ParamsUint(0);
				int pointerY = e.ParamsUint(1);
				int selIndex = SelectedIndex();
				int itemNum = ItemsNumber();
				int visiblePos = 0;
				int i = 0;
				// Walks the rows from TopIndex() until a row's bottom, less the scroll offset,
				// reaches the window height.
				while(visiblePos < m_height)
				{
					int index = TopIndex() + i;
					if(index >= itemNum)
						break;
					Item item = ItemByIndex(index);
					visiblePos = item.m_y + item.m_height - VirtualScrollY();
					
					if(pointerY >= item.m_y && pointerY < item.m_y + item.m_height)
					{
						// Touching a non-selectable row consumes the event and changes nothing.
						if(!item.m_selectable) 
						{
							e.Clear();
							return;
						}
						// if item is already selected, check subitems arrows
						if(selIndex == index)
						{
							// On the row that is already selected, a touch inside either arrow
							// zone is consumed; only the release becomes a left or right command,
							// routed through OnCommand to step the subitem.
							for(int j = 0; j < 2; j++)
							{
								if(pointerX >= item.m_optX[j] && pointerX < item.m_optX[j] + item.m_optWidth[j])
								{
									if(e.m_type == Event.EType.POINTER_RELEASED)
									{
										e.Init(Event.EType.COMMAND, (uint)(j == 0 ? Event.ECommand.COMMAND_INPUT_LEFT : 
											Event.ECommand.COMMAND_INPUT_RIGHT), null, null, null);
										OnCommand(ref e);
									}
									e.Clear();
									return;
								}
							}
						}
						else
							SetSelectedIndex(index);
						// Touching another row first selects it through SetSelectedIndex. On
						// release the row is clicked with fromTouch true: ClickItem when it has no
						// subitems, otherwise ClickSubitem with the current subitem key. The x
						// test adds Left() and requires the result inside the parent's width.
						if(e.m_type == Event.EType.POINTER_RELEASED)
						{
							int scrolledPointerX = pointerX + Left();
							if(scrolledPointerX >= 0 && scrolledPointerX < Parent().Width())
								if(item.m_subitems.Size() <= 0)
									((SimpleDialog)m_parent).ClickItem(item.m_key, true);
								else
									((SimpleDialog)m_parent).ClickSubitem(item.m_key, item.m_subitems.ElementAt(item.m_selectedSubitemIndex).m_key, true);
						}
						e.Clear();
						return;
					}
					++i;
				}
			}
		}

		public int VirtualScrollY()
		{
			return m_virtualScrollY;
		}

		/// <summary>
		/// Clamps the scroll offset so it never goes past VirtualHeight() minus m_height and never below
		/// zero. When the rows fit without scrolling, the result is always 0.
		/// </summary>
		public void SetVirtualScrollY(int ay)
		{
			// Example: virtual height 200, window 100, request 150: 200 - 150 = 50 is under 100,
			// so the offset becomes 100.
			int vh = VirtualHeight();
			int deltaH = vh - ay;
			if(deltaH < m_height)
				ay = vh - m_height;
			if(ay < 0) ay = 0;
			m_virtualScrollY = ay;
		}

		/// <summary>
		/// Rows in display order; every index in this class refers to this vector. Keys need not be
		/// unique, and key lookups return the first match.
		/// </summary>
		protected CVector<Item> m_items = new CVector<Item>();

		protected ImageRes	m_imgArrowLeft = new ImageRes();
		protected ImageRes	m_imgArrowRight = new ImageRes();
		protected ImageRes	m_imgItemSplitterLeft = new ImageRes();
		protected ImageRes	m_imgItemSplitterMiddle = new ImageRes();
		protected ImageRes	m_imgItemSplitterRight = new ImageRes();

		/// <summary>
		/// m_selectedIndex indexes m_items; m_topIndex is the first row scrolled into view when
		/// rows overflow; m_virtualScrollY is the pixel offset kept by SetVirtualScrollY;
		/// m_isItemsScrolledByTouch marks the current pointer gesture as a drag scroll.
		/// </summary>
		protected int m_selectedIndex;
		protected int m_topIndex;
		protected int m_virtualScrollY;
		protected bool m_isItemsScrolledByTouch;
		
		/// <summary>
		/// Row fonts come from the parent, which is cast to SimpleDialog, through its overridable
		/// ItemFontsByIndex.
		/// </summary>
		public SimpleDialog.ItemFonts ItemFontsByIndex(float i)							{ return ((SimpleDialog)m_parent).ItemFontsByIndex(i); }
		/// <summary>
		/// The active font goes to the selected row and the inactive font to every other row.
		/// </summary>
		public CFont ItemFontByIndex(float i)											{ ItemFonts fonts = ((SimpleDialog)m_parent).ItemFontsByIndex(i); if(SelectedIndex() != i) return fonts.m_inactive; return fonts.m_active; }
		public int ItemsNumber()														{ return m_items.Size(); }
		public int SelectedIndex()														{ return m_selectedIndex; }
		/// <summary>
		/// Both index m_items at the selected position without a size check, so at least one row
		/// must exist.
		/// </summary>
		public int SelectedKey()														{ return m_items.ElementAt(m_selectedIndex).m_key; }
		public Item SelectedItem()														{ return m_items.ElementAt(m_selectedIndex); }
		/// <summary>
		/// Returns -1 when i is past the last row.
		/// </summary>
		public int SelectedSubitemIndex(int i)											{ if(i < m_items.Size()) return m_items.ElementAt(i).m_selectedSubitemIndex; return -1;}

		/// <summary>
		/// A null unselected image becomes an empty ImageRes, as in Item.SetImages; the row looked
		/// up by index or key must exist.
		/// </summary>
		public void SetItemImagesByIndex(int i, ImageRes imgSelected, ImageRes imgNonSelected = null)	
		{ 
			if(imgNonSelected == null) imgNonSelected = new ImageRes();
			ItemByIndex(i).SetImages(imgSelected, imgNonSelected); 
		}
		public void SetItemImagesByKey(int key, ImageRes imgSelected, ImageRes imgNonSelected = null)
		{ 
			if(imgNonSelected == null) imgNonSelected = new ImageRes();
			ItemByKey(key).SetImages(imgSelected, imgNonSelected);
		}

		/// <summary>
		/// Releases both icon images of every row, walking from the last row to the first.
		/// </summary>
		public void ClearItemImages()
		{
			for(int i = ItemsNumber()-1; i >= 0; --i)
			{
				Item item = ItemByIndex(i);
				item.m_imgSelected.Release(); item.m_imgNonSelected.Release();
			}
		}

		/// <summary>
		/// Selects row i or, if it is not selectable, the nearest selectable row beyond it in the
		/// direction of travel, wrapping at both ends. The direction is +1 when i is above the
		/// current index and -1 otherwise. Example: four rows with row 2 a separator and the
		/// current row 1; i = 2 skips row 2 and picks row 3, and from row 0, i = -1 wraps to row 3.
		/// </summary>
		public void SetSelectedIndex(int i)
		{
			int prev = m_selectedIndex;

			int diff = (i > m_selectedIndex) ? 1 : -1; // direction

			m_selectedIndex = i;
			
			// search next
			int n = ItemsNumber();
			// This makes at most n attempts and wraps around both ends, so separators and
			// non-selectable rows are skipped. If no row is selectable, the previous selection is
			// kept.
			for( i = 0; i < n; ++i)
			{
				if(m_selectedIndex < 0) m_selectedIndex = n-1;
				else if(m_selectedIndex >= n)
					m_selectedIndex = 0;
				if(m_items.ElementAt(m_selectedIndex).m_selectable)
					break;
				m_selectedIndex += diff;
			}
			if(i == n) m_selectedIndex = prev;

			// Only a real change moves the top row, notifies the dialog through
			// SelectedItemChanged and plays the selection sound.
			if(prev != m_selectedIndex)
			{
				UpdateTopIndex();
				if(m_parent != null)
				{
					((SimpleDialog)m_parent).SelectedItemChanged(m_items.ElementAt(m_selectedIndex).m_key);
					App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, ((SimpleDialog)m_parent).m_sndItemSelected);
				}
			}
		}

		/// <summary>
		/// Selects the first row whose key equals key; nothing changes when no row matches.
		/// </summary>
		public void SetSelectedKey(float key)
		{
			int n = ItemsNumber();
			for(int i = 0; i < n; ++i)
			{
				if(m_items.ElementAt(i).m_key == key)
				{
					SetSelectedIndex(i);
					return;
				}
			}
		}

		/// <summary>
		/// Wraps value into 0..n-1 with (value % n + n) % n, so -1 with three subitems becomes 2
		/// and 3 becomes 0; casting i to uint also rejects a negative row index. Rows without
		/// subitems and unchanged indexes are ignored, and a change fires SelectedSubitemChanged
		/// and the selection sound.
		/// </summary>
		public void SetSubitemSelectedIndex(int i, int value)
		{
			if((uint)i < m_items.Size())
			{
				Item item = m_items.ElementAt(i);
				int n = item.m_subitems.Size();
				if(n > 0)
				{
					int newIndex = (value % n + n) % n;
					if(item.m_selectedSubitemIndex != newIndex)
					{
						item.m_selectedSubitemIndex = newIndex;
						if(m_parent != null)
						{
							((SimpleDialog)m_parent).SelectedSubitemChanged(item.m_key, item.m_subitems.ElementAt(item.m_selectedSubitemIndex).m_key);
							App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, ((SimpleDialog)m_parent).m_sndItemSelected);
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects the subitem with the given key in the first row keyed itemKey and fires
		/// SelectedSubitemChanged on a change, with no sound; nothing happens when either key is
		/// absent.
		/// </summary>
		public void SetSubitemSelectedKey(int itemKey, int subitemKey)
		{
			Item item = ItemByKey(itemKey);
			if(item != null)
			{
				for(int i=0; i < item.m_subitems.Size(); ++i)
				{
					if(item.m_subitems.ElementAt(i).m_key == subitemKey)
					{
						if(item.m_selectedSubitemIndex != i)
						{
							item.m_selectedSubitemIndex = i;
							if(m_parent != null)
							{
								((SimpleDialog)m_parent).SelectedSubitemChanged(item.m_key, item.m_subitems.ElementAt(item.m_selectedSubitemIndex).m_key);
							}
						}
						break;
					}
				}
			}
		}

		public void AddItem(Item item)
		{
			m_items.AddElement(item);
		}

		/// <summary>
		/// Builds a row from a DlgItemTypes value: it is selectable unless the type is
		/// non-selectable or separator, and a null image id gives the default status icons.
		/// </summary>
		public void AddItem(int key, XString text, string imgID, int type)
		{
			Item item = new Item(key, text, (EDialogType)type, imgID, type != (int)DlgItemTypes.DLG_ITEM_TYPE_NON_SELECTABLE && type != (int)DlgItemTypes.DLG_ITEM_TYPE_SEPARATOR);
			AddItem(item);
		}

		/// <summary>
		/// Unless duplicates are allowed, a subitem whose key is already present replaces the old
		/// one at the same position; otherwise the subitem is appended.
		/// </summary>
		public void AddSubitemByIndex(int i, SubItem subItem, bool allowDublicate = false)
		{
			Item item = ItemByIndex(i);
			if(item != null)
			{
				if(!allowDublicate)
				{
					for(int j = 0; j < item.m_subitems.Size(); ++j)
					{
						if(item.m_subitems.ElementAt(j).m_key == subItem.m_key)
						{
							item.m_subitems.RemoveElementAt(j);
							item.m_subitems.InsertElementAt(subItem, j);
							return;
						}
					}
				}
				item.m_subitems.AddElement(subItem);
			}
		}

		/// <summary>
		/// Same replace-or-append rule, applied to the first row keyed itemKey; nothing is added
		/// when no row has that key.
		/// </summary>
		public void AddSubitemByKey(int itemKey, SubItem subItem, bool allowDublicate = false)
		{
			for(int i=0; i < m_items.Size(); ++i)
			{
				Item item = m_items.ElementAt(i);
				if(item.m_key == itemKey)
				{
					if(!allowDublicate)
					{
						for(int j = 0; j < item.m_subitems.Size(); ++j)
						{
							if(item.m_subitems.ElementAt(j).m_key == subItem.m_key)
							{
								item.m_subitems.RemoveElementAt(j);
								item.m_subitems.InsertElementAt(subItem, j);
								return;
							}
						}
					}
					item.m_subitems.AddElement(subItem);
					break;
				}
			}
		}

		/// <summary>
		/// Builds the subitem here, copying the row's type into it, then applies the same
		/// replace-or-append rule.
		/// </summary>
		public void AddSubitemByKey(int itemKey, int subKey, XString text, bool allowDublicate = false)
		{
			Item item = ItemByKey(itemKey);
			if(item != null)
			{
				SubItem subItem = new SubItem(subKey, text, (int)item.m_type);
				if(!allowDublicate)
				{
					for(int j = 0; j < item.m_subitems.Size(); ++j)
					{
						if(item.m_subitems.ElementAt(j).m_key == subKey)
						{
							item.m_subitems.RemoveElementAt(j);
							item.m_subitems.InsertElementAt(subItem, j);
							return;
						}
					}
				}
				item.m_subitems.AddElement(subItem);
			}
		}

		public Item ItemByIndex(int i)														{ return m_items.ElementAt(i); }
		/// <summary>
		/// Compares each int key with the float argument and returns the first match, or null.
		/// </summary>
		public Item ItemByKey(float key)
		{
			for(int i=0; i < m_items.Size(); ++i)
			{
				if(m_items.ElementAt(i).m_key == key) 
					return m_items.ElementAt(i);
			}
			return null;
		}

		/// <summary>
		/// Width needed by the widest row: label width plus, when it has subitems, the widest
		/// subitem text, both arrow widths, two spaces and DLG_SUBITEM_INDENT; then the icon column
		/// and its gap. All text is measured in the yellow font. Example: label 80, subitem 50,
		/// arrows 20, space 4 gives 80 + 88 = 168, and a 16-pixel icon makes 185.
		/// </summary>
		public int VirtualWidth()
		{
			if(ItemsNumber() <= 0)
				return 0;
			int subitemW = 0;
			int arrowsW = 0;

			// size of arrows (in left side and right side)
			uint w; uint h;
			if(m_imgArrowLeft.IsValid())
			{
				m_imgArrowLeft.Surface.GetWidthAndHeight(out w, out h);
				arrowsW = (int)w;
				m_imgArrowRight.Surface.GetWidthAndHeight(out w, out h);
				arrowsW += (int)w;
			}

			for(int i=ItemsNumber() - 1; i >= 0 ; --i)
			{
				Item item = ItemByIndex(i);
				CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW);
				int spaceW = font.MeasureTextWidth(" ");

				// get maximum subitems width
				int subW = 0;
				for(int j = 0; j < item.m_subitems.Size(); j++)
				{
					int measure = font.MeasureTextWidth(item.m_subitems.ElementAt(j).m_text);
					if(subW < measure) subW = measure;
				}
				if(subW > 0) subW += arrowsW + spaceW * 2 + SimpleDialog.DLG_SUBITEM_INDENT;

				int tw = font.MeasureTextWidth(item.m_text) + subW;
				if(subitemW < tw) subitemW = tw;
			}

			int maxIconWidth = MaxIconWidth();
			return subitemW + maxIconWidth + (maxIconWidth > 0 ? DLG_MIN_SPACE_BETWEEN_IMG_TEXT : 0);
		}

		/// <summary>
		/// Every row, separators included, counts getItemHeight(), with m_itemsSpace between rows
		/// but not after the last. Example: five rows of 26 with spacing 2 give 130 + 8 = 138.
		/// </summary>
		public int VirtualHeight()
		{
			SimpleDialog dlg = (SimpleDialog)Parent();
			int itemsSpace = dlg == null ? 0 : dlg.m_itemsSpace;
			int height = 0;
			int n = ItemsNumber();
			for(int i = 0; i < n; i++)
			{
				height += dlg.getItemHeight();

				if(i < n - 1)
					height += itemsSpace;
			}
			return height;
		}

		/// <summary>
		/// True when the window height holds every row; then TopIndex() is 0 and drags do not mark
		/// a scroll.
		/// </summary>
		public bool IsFullVisible()
		{
			return m_height >= VirtualHeight();
		}

		/// <summary>
		/// Scroll fraction from 0 at the top to 1 at the bottom, reported as 1 when everything
		/// fits; offset 50 with virtual height 200 and window 100 gives 0.5.
		/// </summary>
		public float ScrollPos()
		{
			if(IsFullVisible())
				return 1;
			return (float)m_virtualScrollY / (float)(VirtualHeight() - m_height);
		}

		/// <summary>
		/// Draws the splitter under every row but the last at ay + h, then the label vertically
		/// centred on ay + h / 2; retro rows centre the label on ax, others start it at ax.
		/// </summary>
		public virtual void PaintItem(ref ICGraphics2d g, int itemIdx, int ax, int ay, int h, bool retroLine = false)
		{
			CFont font = ItemFontByIndex(itemIdx);
			Item item = ItemByIndex(itemIdx);

			// splitter
			if(itemIdx < this.ItemsNumber()-1)
			{
				if(retroLine)
					DrawLineImageHoriz(ref g, m_imgItemSplitterLeft, m_imgItemSplitterMiddle, m_imgItemSplitterRight, 
						0, ay + h, Width());
				else
					DrawLineImageHoriz(ref g, m_imgItemSplitterMiddle, m_imgItemSplitterMiddle, m_imgItemSplitterRight,
						0, ay + h, Width() / 2);
			}

			DrawFontText(ref g, font, item.m_text, ax, ay + h/2, retroLine ? (int)eDrawTextAlign.DT_VCENTER | (int)eDrawTextAlign.DT_CENTER : 
				(int)eDrawTextAlign.DT_VCENTER | (int)eDrawTextAlign.DT_LEFT);
		}

		/// <summary>
		/// Draws the current subitem text right-aligned before the right arrow; for the selected
		/// row it also draws both arrows and stores the two touch zones.
		/// </summary>
		public virtual void PaintSubItem(ref ICGraphics2d g, int itemIdx, int ax ,int ay)
		{
			CFont font = ItemFontByIndex(itemIdx);
			Item item = ItemByIndex(itemIdx);
			int fh = font.GetFontHeight();
			int halfFh = fh / 2;
			int selIndex = SelectedIndex();

			// draw subitem (contract) string
			int arrowW = 0, arrowH = 0, arrowLeftW = 0, arrowLeftH = 0;
			// arrowW and arrowH take the left arrow image's size, while arrowLeftW and arrowLeftH
			// take the right arrow image's size, and that image is drawn at the far right edge.
			if(m_imgArrowLeft.IsValid())
			{
				uint w;
				uint h;
				m_imgArrowLeft.Surface.GetWidthAndHeight(out w, out h);
				arrowW = (int)w; arrowH = (int)h;
				m_imgArrowRight.Surface.GetWidthAndHeight(out w, out h);
				arrowLeftW = (int)w; arrowLeftH = (int)h;
			}

			if(item.m_subitems.Size() > 0)
			{
				SubItem subItem = item.m_subitems.ElementAt(item.m_selectedSubitemIndex);
				int subW = font.MeasureTextWidth(subItem.m_text);
				int spaceW = font.MeasureTextWidth(" ");
				if(selIndex == itemIdx)
				{
					// Options are right-aligned against m_width: the right arrow sits at the edge, then
					// a space, then the text, then a space and the left arrow.
					int ax2 = m_width - subW - spaceW * 2 - arrowLeftW; // ax of text
					item.m_optX[0] = (short)(ax2 - arrowW - spaceW);
					item.m_optWidth[0] = (short)(arrowW + spaceW * 2);
					item.m_optX[1] = (short)(m_width - arrowLeftW - spaceW);
					item.m_optWidth[1] = (short)(arrowLeftW + spaceW * 2);
					// The two zones become equal halves. Example: width 200, text 50, space 4,
					// both arrows 10: ax2 is 132, zone 0 starts at 118 and zone 1 first starts at
					// 186 with width 18; the split becomes (186 - 118 + 18) / 2 + 118 = 161, so
					// zone 0 spans 118..161 and zone 1 spans 161..204.
					item.m_optX[1] = (short)((item.m_optX[1] - item.m_optX[0] + item.m_optWidth[1])/ 2 + item.m_optX[0]);
					item.m_optWidth[0] = item.m_optWidth[1] = (short)(item.m_optX[1] - item.m_optX[0]);

					int xx; int yy;
					if(m_imgArrowLeft != null)
					{
						xx = m_width - arrowLeftW;
						yy = ay + halfFh - arrowLeftH / 2;
						g.PushTransform();
						g.Translate(CMathFixed.Int32ToFixed(xx),CMathFixed.Int32ToFixed(yy));
						g.Draw( m_imgArrowRight.Surface );
						g.PopTransform();

						xx = ax2 - arrowW;
						yy = ay + halfFh - arrowH / 2;
						g.PushTransform();
						g.Translate(CMathFixed.Int32ToFixed(xx),CMathFixed.Int32ToFixed(yy));
						g.Draw( m_imgArrowLeft.Surface );
						g.PopTransform();
					}
				}

				// The text starts one space right of ax2, at 136 in the example; unselected rows
				// draw the same text without arrows or zones.
				DrawFontText(ref g, font, subItem.m_text, m_width - subW - spaceW - arrowLeftW, ay, 0);
			}
		}

		/// <summary>
		/// Paints rows from TopIndex(): the first at minus the scroll offset and each next one
		/// getItemHeight() plus m_itemsSpace lower, stopping at the window bottom or after the last
		/// row. Each visited row's hit rectangle is cleared, and for every row but separators it is
		/// rewritten for OnPointerEvent.
		/// </summary>
		public override void Paint(ref ICGraphics2d g)
		{
			if(ItemsNumber() <= 0) return;

			SimpleDialog dlg = (SimpleDialog)Parent();
			int selIndex = SelectedIndex();
			int n = ItemsNumber();

			// Retro style reserves no icon column; otherwise the column is the widest icon plus
			// the 1-pixel gap.
			int iconMaxW = dlg.getStyle() == (int)SimpleDialog.EDialogStyle.DS_RETRO ? 0 : MaxIconWidth();
			int iconItemSpace = iconMaxW + (iconMaxW > 0 ? DLG_MIN_SPACE_BETWEEN_IMG_TEXT : 0);

			int visiblePos = 0;

			CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW);
			int itemH = dlg.getItemHeight();

			visiblePos -= VirtualScrollY(); 
			int i = 0; 
			while(visiblePos < m_height)
			{
				int index = TopIndex() + i;
				if(index >= n) break;

				int halfH = itemH / 2;
				Item item = ItemByIndex(index);
				item.ClearRects();
				if(item.m_type != (EDialogType)DlgItemTypes.DLG_ITEM_TYPE_SEPARATOR)
				{
					if(dlg.getStyle() == (int)SimpleDialog.EDialogStyle.DS_CHAL)
					{
						dlg.PaintItemIcon(ref g, index, selIndex == index, item, iconMaxW, visiblePos + halfH);
					}

					// The stored height includes the spacing below the row, so a touch in that gap
					// counts for the row above.
					item.m_y = (short)visiblePos;
					item.m_height = (short)(itemH + dlg.m_itemsSpace);

					if(dlg.getStyle() == (int)SimpleDialog.EDialogStyle.DS_RETRO)
					{
						this.PaintItem(ref g, index, Width() / 2, visiblePos, itemH, true);
					} 
					else
					{
						this.PaintItem(ref g, index, iconItemSpace, visiblePos, itemH);
					}

					this.PaintSubItem(ref g, index, iconItemSpace, visiblePos);
				}

				++i;
				visiblePos += itemH + dlg.m_itemsSpace;
			}
		}

		/// <summary>
		/// Up and down move the selection by one through SetSelectedIndex, which skips unselectable
		/// rows and wraps; left and right step the selected row's subitem with wrapping; action
		/// clicks the row or its current subitem with fromTouch false. Handled commands are
		/// cleared, and after a move the scroll offset is rebuilt from the top row.
		/// </summary>
		public override void OnCommand(ref Event e)
		{
			base.OnCommand(ref e);

			// see if the selected item exists; if not - reject command
			Item item = SelectedItem();
			if(item == null) return;

			switch((Event.ECommand)e.m_cmd)
			{
				case Event.ECommand.COMMAND_INPUT_UP:
				case Event.ECommand.COMMAND_INPUT_DOWN:
				{
					SetSelectedIndex(SelectedIndex() + (((Event.ECommand)e.m_cmd == Event.ECommand.COMMAND_INPUT_UP) ? -1 : 1));
					UpdateScrollYByTopIndex();
					e.Clear();
					break;
				}
				case Event.ECommand.COMMAND_INPUT_LEFT:
				case Event.ECommand.COMMAND_INPUT_RIGHT:
				{
					SetSubitemSelectedIndex(SelectedIndex(), item.m_selectedSubitemIndex + (((Event.ECommand)e.m_cmd == Event.ECommand.COMMAND_INPUT_LEFT) ? -1 : 1));
					UpdateScrollYByTopIndex();
					e.Clear();
					break;
				}
				case Event.ECommand.COMMAND_INPUT_ACTION:
				{
					if(item.m_subitems.Size() <= 0)
						((SimpleDialog)m_parent).ClickItem(item.m_key);
					else
						((SimpleDialog)m_parent).ClickSubitem(item.m_key, item.m_subitems.ElementAt(item.m_selectedSubitemIndex).m_key);
					e.Clear();
					break;
				}
			}
			return;
		}

		
		/// <summary>
		/// Resizing resets the top row to 0 and recomputes it, so the selection stays visible in
		/// the new height.
		/// </summary>
		public override void SetRect (int p_x, int p_y, int p_width, int p_height, bool forceLayout)
		{
		    base.SetRect (p_x, p_y, p_width, p_height, forceLayout);
		    m_topIndex = 0;
		    UpdateTopIndex();
		}
	}

//////////////////////////////////
#endregion 
//////////////////////////////////

//////////////////////////////////
#region SIMPLE DIALOG
//////////////////////////////////
	public enum EDialogType 
	{
		/// <summary>
		/// For the dialog itself, PaintBackground treats both values alike.
		/// </summary>
		DT_SIMPLE,
		DT_COMPLEX
	};

	/// <summary>
	/// Row kinds passed as int to AddItem and stored in Item.m_type; only NON_SELECTABLE and
	/// SEPARATOR change behaviour in this class.
	/// </summary>
	public enum DlgItemTypes
	{
		DLG_ITEM_TYPE_NORMAL			= 0,
		DLG_ITEM_TYPE_NON_SELECTABLE	= 1,
		DLG_ITEM_TYPE_SEPARATOR			= 2,
		DLG_ITEM_TYPE_COUNT				= 3,
		DLG_ITEM_TYPE_USER_DEFINED		= 4		
	};

	/// <summary>
	/// The spacing fields are sbyte, so setStyle and SetSpaces values must fit -128..127. Side
	/// space pads left and right, top and bottom space pad vertically, split space separates text
	/// from rows, items space separates rows, and top title space is added to the title height in
	/// the retro layout and in AdjustByRect.
	/// </summary>
	protected EDialogType m_type;
	protected sbyte m_sideSpace;
	protected sbyte m_topSpace;
	protected sbyte m_bottomSpace;
	protected sbyte m_splitSpace;
	protected sbyte m_itemsSpace;
	protected sbyte m_topTitleSpace;

	// border images
	protected ImageRes m_imgBorderLeft = new ImageRes();
	protected ImageRes m_imgBorderRight = new ImageRes();
	protected ImageRes m_imgBorderTop = new ImageRes();
	protected ImageRes m_imgBorderBottom = new ImageRes();
	protected ImageRes m_imgCornerLeftTop = new ImageRes();
	protected ImageRes m_imgCornerRightTop = new ImageRes();
	protected ImageRes m_imgCornerLeftBottom = new ImageRes();
	protected ImageRes m_imgCornerRightBottom = new ImageRes();
	protected ImageRes m_imgCornerTitleRightInner = new ImageRes();
    protected ImageRes m_imgFiller = new ImageRes();

	protected ImageRes m_imgSelectorLeftBottom = new ImageRes();
	protected ImageRes m_imgSelectorMiddleBottom = new ImageRes();
	protected ImageRes m_imgSelectorRightBottom = new ImageRes();

	protected ImageRes m_imgScrollerArrowTop = new ImageRes();
	protected ImageRes m_imgScrollerArrowBottom = new ImageRes();
	protected ImageRes m_imgScrollerBg = new ImageRes();
	protected ImageRes m_imgScrollerSelector = new ImageRes();
	protected ImageRes m_imgScrollerCornerTop = new ImageRes();
	protected ImageRes m_imgScrollerCornerBottom = new ImageRes();

	/// <summary>
	/// m_sndEasyStarted plays while the dialog opens; m_sndItemSelected plays on selection and on
	/// subitem index changes in the row window.
	/// </summary>
	protected MediaRes m_sndEasyStarted = new MediaRes();
	protected MediaRes m_sndItemSelected = new MediaRes();
	
	protected SimpleTextArea m_textArea;
	/// <summary>
	/// Null until the first row, separator or subitem is added, and again after RemoveAllItems.
	/// </summary>
	protected ItemsWindow m_items;

	protected XString m_title = new XString();
	protected CFont m_titleFont;
	/// <summary>
	/// When set, UI keys and softkeys are registered on focus and unregistered on focus loss.
	/// </summary>
	protected bool m_registerKeys;

	public int m_style;
	public int getStyle() { return m_style; }
	/// <summary>
	/// DS_CHAL uses fixed spacing with no side or bottom padding; every other value takes the
	/// DLG_DEF_ defaults with a side space of 16.
	/// </summary>
	public void setStyle(int style)
	{
		m_style = style;
		if(m_style == (int)EDialogStyle.DS_CHAL)
		{
			m_sideSpace = 0;
			m_topSpace = 14;
			m_bottomSpace = 0;
			m_splitSpace = 10;
			m_itemsSpace = 0;
			m_topTitleSpace = 10;
		}
		else
		{
			m_sideSpace = 16;
			m_topSpace = (sbyte)SimpleDialog.DLG_DEF_TOP_SPACE;
			m_bottomSpace = (sbyte)SimpleDialog.DLG_DEF_BOTTOM_SPACE;
			m_splitSpace = (sbyte)SimpleDialog.DLG_DEF_SPLIT_SPACE;
			m_itemsSpace = (sbyte)SimpleDialog.DLG_DEF_ITEMS_SPACE;
			m_topTitleSpace = (sbyte)SimpleDialog.DLG_DEF_TOP_TITLE_SPACE;
		}
	}

	// ctor
	public SimpleDialog(EDialogType f_type = EDialogType.DT_COMPLEX)
	{
		// Construction applies the retro spacing before the text area is built, so its first
		// rectangle uses those spaces; OnLayout later gives it its real size.
		FreeLayout();
		ClearAndSetFlags(32, 98312);
		SetAlign(0);
		setStyle((int)EDialogStyle.DS_RETRO);
		this.m_type = f_type;
		m_titleFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD);
		m_registerKeys = true;

		// load and create common dialog images
		m_imgScrollerArrowTop.Create("SUR_SCROLL_ARROW_UP");
		m_imgScrollerArrowBottom.Create("SUR_SCROLL_ARROW_DOWN");
		m_imgScrollerSelector.Create("SUR_SCROLL_BAR_CENTER");
		m_imgScrollerCornerTop.Create("SUR_SCROLL_BAR_TOP");
		m_imgScrollerCornerBottom.Create("SUR_SCROLL_BAR_BOTTOM");
		m_imgBorderLeft.Create("SUR_DLG_SIDE_LEFT");
		m_imgBorderRight.Create("SUR_DLG_SIDE_RIGHT");
		m_imgBorderTop.Create("SUR_DLG_SIDE_TOP");
		m_imgBorderBottom.Create("SUR_DLG_SIDE_BOTTOM");
		m_imgCornerLeftTop.Create("SUR_DLG_CORNER_LEFT_TOP");
		m_imgCornerRightTop.Create("SUR_DLG_CORNER_RIGHT_TOP");
		m_imgCornerLeftBottom.Create("SUR_DLG_CORNER_LEFT_BOTTOM");
		m_imgCornerRightBottom.Create("SUR_DLG_CORNER_RIGHT_BOTTOM");
		m_imgCornerTitleRightInner.Create("SUR_DLG_CORNER_TITLE_INNER_RIGHT");
		m_imgFiller.Create("SUR_DLG_FILLER");
		m_imgSelectorLeftBottom.Create("SUR_DLG_TITLE_SELECTOR_LEFT");
		m_imgSelectorMiddleBottom.Create("SUR_DLG_TITLE_SELECTOR_MIDDLE");
		m_imgSelectorRightBottom.Create("SUR_DLG_TITLE_SELECTOR_RIGHT");

		// Both sounds come from the media cache; SetEasyStartedSound can replace the opening sound
		// later.
		m_sndEasyStarted = App.MediaCacheRes("IDM_WINDOW_FLYOUT", true);
		m_sndItemSelected = App.MediaCacheRes("IDM_MENU_CLICK", true);
		
		m_items = null;

		m_textArea = new SimpleTextArea(CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
		m_textArea.SetRect(m_sideSpace, m_topSpace, m_width - m_sideSpace * 2, m_height - m_topSpace - m_bottomSpace, false);
		AddToFront(m_textArea);
	}

	public int ItemsNumber()															{ return m_items == null ? 0 : m_items.ItemsNumber(); }
	public int SelectedIndex()															{ return m_items == null ? -1 : m_items.SelectedIndex(); }
	public int SelectedKey()															{ return m_items == null ? -1 : m_items.SelectedKey(); }
	public int SelectedSubitemIndex(int i)												{ return m_items == null ? -1 : m_items.SelectedSubitemIndex(i); }

	/// <summary>
	/// The images are taken by ref but passed on unchanged; the row must exist, and with duplicate
	/// keys the first matching row gets them.
	/// </summary>
	public void SetItemImagesByIndex(int i, ref ImageRes imgSelected, ref ImageRes imgNonSelected)
	{
		ItemByIndex(i).SetImages(imgSelected, imgNonSelected); 
	}

	public void SetItemImagesByKey(int key, ref ImageRes imgSelected, ref ImageRes imgNonSelected)
	{
		ItemByKey(key).SetImages(imgSelected, imgNonSelected);
	}

	/// <summary>
	/// Layout runs again afterwards, since row icons feed the virtual width.
	/// </summary>
	public void ClearItemImages()
	{
		if(m_items != null)
		{
			m_items.ClearItemImages();
			HandleLayout();
		}
	}

	public void SetSelectedIndex(int value)												{ if(m_items != null) m_items.SetSelectedIndex(value); }
	public void SetSelectedKey(int key)													{ if(m_items != null) m_items.SetSelectedKey(key); }

	public void SetSubitemSelectedIndex(int i, int value)								{ if(m_items != null) m_items.SetSubitemSelectedIndex(i, value); }
	public void SetSubitemSelectedKey(int itemKey, int subitemKey)						{ if(m_items != null) m_items.SetSubitemSelectedKey(itemKey, subitemKey); }

	/// <summary>
	/// Subclasses may return a derived ItemsWindow; it is called each time the row window has to be
	/// created.
	/// </summary>
	public virtual ItemsWindow CreateItemInstance() { return new ItemsWindow(); }

	/// <summary>
	/// The first call creates the row window and adds it as modal before the row goes in.
	/// </summary>
	public void AddItem(int key, XString text, int type = (int)DlgItemTypes.DLG_ITEM_TYPE_NORMAL)
	{
		if(m_items == null)
		{
			m_items = CreateItemInstance(); 
			AddModal(m_items);
		}
		m_items.AddItem(key, text, null, type);
	}
	public void AddItem(int key, XString text, ref ImageRes imgSelected, ref ImageRes imgNonSelected, int type = (int)DlgItemTypes.DLG_ITEM_TYPE_NORMAL) 
	{
		AddItem(key, text, type);
		SetItemImagesByKey(key, ref imgSelected, ref imgNonSelected);
	}

	/// <summary>
	/// The resource text is upper-cased. The default key is -1, so several such rows can share it,
	/// and key lookups then find the first.
	/// </summary>
	public void AddResourceItem(string id, int key = -1, int type = (int)DlgItemTypes.DLG_ITEM_TYPE_NORMAL)
	{
		XString t = new XString(ResString(id)).Upper();
		AddItem(key, t, type);
	}
	/// <summary>
	/// The images go to the first row keyed key, which with the shared -1 default may be an earlier
	/// row.
	/// </summary>
	public void AddResourceItem(string id, ref ImageRes imgSelected, ref ImageRes imgNonSelected, int key = -1, int type = (int)DlgItemTypes.DLG_ITEM_TYPE_NORMAL)
	{
		AddResourceItem(id, key, type);
		SetItemImagesByKey(key, ref imgSelected, ref imgNonSelected);
	}

	public void AddSubitemByKey(int itemKey, int newKey, XString text, bool allowDublicate = false)
	{
		if(m_items == null)
		{
			m_items = CreateItemInstance();
			AddModal(m_items);
		}
		m_items.AddSubitemByKey(itemKey, newKey, text, allowDublicate);
	}
	/// <summary>
	/// The subitem key is CBigFile.Hash of the resource id cast to int, and its text is the
	/// resource string without upper-casing.
	/// </summary>
	public void AddResourceSubitemByKey(int itemKey, string id)
	{
		AddSubitemByKey(itemKey, (int)CBigFile.Hash(id), ResString(id));
	}

	/// <summary>
	/// A separator is key 0 with empty text: it cannot be selected, is not drawn and is never hit
	/// by touch, yet it still adds a row height to VirtualHeight.
	/// </summary>
	public void AddSeparator()
	{
		if(m_items == null)
		{
			m_items = CreateItemInstance(); 
			AddModal(m_items);
		}
		m_items.AddItem(0, "", null, (int)DlgItemTypes.DLG_ITEM_TYPE_SEPARATOR);
	}

	/// <summary>
	/// Closes the row window and drops it; the next add creates a fresh one through
	/// CreateItemInstance.
	/// </summary>
	public void RemoveAllItems()
	{
		if(m_items != null)
		{
			m_items.Close();
			m_items = null;
		}
	}

	public Item ItemByIndex(int i)														{ return m_items == null ? null : m_items.ItemByIndex(i); }
	public Item ItemByKey(int key)														{ return m_items == null ? null : m_items.ItemByKey(key); }
	public Item SelectedItem()															{ return m_items == null ? null : m_items.SelectedItem(); }

	/// <summary>
	/// Returns a new pair on each call: yellow for the selected row and white for the others.
	/// </summary>
	public virtual ItemFonts ItemFontsByIndex(float i) { return new ItemFonts(CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW), 
		CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE)); }
	/// <summary>
	/// Copies the text into the row's existing string and runs layout again; the index must name an
	/// existing row.
	/// </summary>
	public void SetItemText(int i, ref XString text)									{ Item item = ItemByIndex(i); item.m_text.CopyFrom(ref text);  HandleLayout();}
	public virtual void SetText(XString text)											{ m_textArea.SetText(text); }
	public virtual void SetTextFont(CFont font)											{ m_textArea.SetFont(font); }
	public virtual void SetTitle(XString title)											{ m_title.CopyFrom(ref title); HandleLayout(); }
	public virtual void SetTitleFont(CFont font)										{ m_titleFont = font; HandleLayout(); }
	public override void SetRect(int p_x, int p_y, int p_width, int p_height, bool forceLayout)
	{
		base.SetRect (p_x, p_y, p_width, p_height, forceLayout);
	}

	/// <summary>
	/// Each float is cast to sbyte, dropping any fraction, and then layout runs again.
	/// </summary>
	public void SetSpaces(float side, float top, float bottom, float split, float itemsSpace,float topTitleSpace)
	{
		m_sideSpace = (sbyte)side;
		m_topSpace = (sbyte)top;
		m_bottomSpace = (sbyte)bottom;
		m_splitSpace = (sbyte)split;
		m_itemsSpace = (sbyte)itemsSpace;
		m_topTitleSpace = (sbyte)topTitleSpace;
		HandleLayout();
	}

	public void SetEasyStartedSound(ref MediaRes snd) { m_sndEasyStarted = snd; }
	public override void Init()
	{
		base.Init();
	}

	public override void Shutdown()
	{
		base.Shutdown();
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// The retro style with a title reserves m_topTitleSpace plus the title font height at the top.
	/// With rows, the text area goes under the title and the row window below it; without rows, the
	/// text fills the inner area.
	/// </summary>
	public override void OnLayout()
	{
		int titleHeight = 0;
		if(getStyle() == (int)EDialogStyle.DS_RETRO && !m_title.IsEmpty())
			titleHeight = m_topTitleSpace + m_titleFont.GetFontHeight();

		if(m_items != null)
		{
			int itemsTop = m_topSpace + titleHeight;
			int itemsWidth = m_items.VirtualWidth();
			int itemsHeight = m_items.VirtualHeight();
			int textHeight = m_textArea.VirtualHeight();
			// Text height is capped by the room left after title, spacing and rows, then raised to
			// the text minimum. Example: height 300, top 20, no title, bottom 26, split 10, rows
			// 104, text 200: the cap is 300 - 20 - 26 - 114 = 140, rows start at 20 + 140 + 10 =
			// 170 and get 300 - 26 - 170 = 104.
			if(textHeight != 0)
			{
				int minTextHeight = m_textArea.MinHeight();
				int maxTextHeight = m_height - m_topSpace - titleHeight - m_bottomSpace - (itemsHeight != 0 ? m_splitSpace + itemsHeight : 0);
				if(textHeight > maxTextHeight)
					textHeight = maxTextHeight;
				if(textHeight < minTextHeight)
					textHeight = minTextHeight;
				m_textArea.SetRect(m_sideSpace, m_topSpace + titleHeight, m_width - m_sideSpace * 2, textHeight, true);
				itemsTop = m_textArea.Top() + m_textArea.Height() + m_splitSpace;
			}
			else
			{
				m_textArea.SetRect(m_sideSpace, m_topSpace + titleHeight, m_width - m_sideSpace * 2, 0, true);
			}

			// Rows are no wider than the inner width, centred, and never left of the side space;
			// they take all the height down to the bottom space.
			if(itemsWidth > m_width - m_sideSpace * 2)
				itemsWidth = m_width - m_sideSpace * 2;
			itemsHeight = m_height - m_bottomSpace - itemsTop;
			int itemsLeft = (m_width - itemsWidth) / 2;
			if(itemsLeft < m_sideSpace)
				itemsLeft = m_sideSpace;
			m_items.SetRect(itemsLeft, itemsTop, itemsWidth, itemsHeight, true);
			return;
		}

		// Without rows, the text fills the whole inner height below the title.
		m_textArea.SetRect(m_sideSpace, m_topSpace + titleHeight, m_width - m_sideSpace * 2, m_height - m_bottomSpace - m_topSpace - titleHeight, true);
	}

	public override void OnGetFocus()
	{
		base.OnGetFocus();
		if(m_registerKeys)
		{
			CUtility.RegisterUIKeys();
			CUtility.RegisterUISoftkeys();
		}
}

	/// <summary>
	/// Softkeys are unregistered before keys, the reverse of OnGetFocus, and before the base call.
	/// </summary>
	public override void OnLostFocus()
	{
		if(m_registerKeys)
		{		
			CUtility.UnregisterUISoftkeys();
			CUtility.UnregisterUIKeys();
		}
		base.OnLostFocus();
	}

	/// <summary>
	/// While opening, the sound starts after half the summed horizontal and vertical delays plus 30
	/// percent of the matching full time (entry 1 for BACK, entry 0 otherwise); delays 0.2 and 0.4
	/// with full time 1.0 give 0.3 + 0.3 = 0.6.
	/// </summary>
	public override void OnEasyStarted()
	{
		if ( IsOpening() ) 
			App.Media().Play( AppMedia.ESoundChannel.CHANNELS_NUMBER, 
				m_sndEasyStarted, 
				((m_easyParams.horizDelayTime + m_easyParams.vertDelayTime) * 0.5f + m_easyParams.fullTimes[ (m_easyParams.dirType == EasyLib.EDirType.BACK) ? 1 : 0 ] * 0.3f),
				AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY );
	}

	/// <summary>
	/// Only the retro style paints the bordered background; the scrollbar is drawn one 2D layer
	/// above it.
	/// </summary>
	public override void Paint(ref ICGraphics2d g)
	{
		if(m_style == (int)EDialogStyle.DS_RETRO)
			PaintBackground(ref g);
		App.Inc2DLayer();
		PaintScrollbar(ref g);
	}

	/// <summary>
	/// Without a title the border fills the whole window; with one it is inset by DLG_DEF_HOR_SPACE
	/// at top and bottom.
	/// </summary>
	public virtual void PaintBackground(ref ICGraphics2d g)
	{
		switch(m_type)
		{
			case EDialogType.DT_SIMPLE:
			case EDialogType.DT_COMPLEX:
				if(m_title.IsEmpty())
				{
					this.DrawBorderFillRect(ref g, m_imgBorderLeft, m_imgCornerLeftTop, m_imgBorderTop, 
						m_imgCornerRightTop, m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, m_imgCornerLeftBottom,
						m_imgFiller, 0, 0, Width(), Height());
				}
				else
				{
					m_titleFont.MeasureTextWidth(m_title);
					m_titleFont.GetFontHeight();

					this.DrawBorderFillRect(ref g, m_imgBorderLeft, m_imgCornerLeftTop, m_imgBorderTop, 
						m_imgCornerRightTop, m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, m_imgCornerLeftBottom,
						m_imgFiller, 0, DLG_DEF_HOR_SPACE, Width(), Height() - DLG_DEF_HOR_SPACE * 2);
				}

				// draw title string
				if(!m_title.IsEmpty())
				{
					// With the default statics the title sits at x 26 and y 20, and its underline
					// runs from m_sideSpace across the width less both side spaces, just below the
					// title font height.
					App.Inc2DLayer();
					DrawFontText(ref g, m_titleFont, m_title, DLG_DEF_TITLE_SIDE_SPACE, DLG_DEF_TOP_TITLE_TEXT_SPACE, (int)eDrawTextAlign.DT_TOP | (int)eDrawTextAlign.DT_LEFT);
					DrawLineImageHoriz(ref g, m_imgSelectorLeftBottom, m_imgSelectorMiddleBottom, m_imgSelectorRightBottom, 
										m_sideSpace, DLG_DEF_TOP_TITLE_TEXT_SPACE + m_titleFont.GetFontHeight(), Width() - m_sideSpace * 2);
				}
				break;
		}
	}

	/// <summary>
	/// Draws nothing while opening or closing or without FLAG_SCROLLABLE. Text-only dialogs get a
	/// bar just right of the text area; with rows, a bar appears only when they overflow, spanning
	/// the row window, and the thumb size is visible height over virtual height.
	/// </summary>
	public virtual void PaintScrollbar(ref ICGraphics2d g)
	{
		if(IsOpeningOrClosing())
			return;
		if((m_flags & FLAG_SCROLLABLE) != 0)
		{
			if(m_items == null)
			{
				this.DrawVertScrollbar(ref g, m_textArea.Left() + m_textArea.Width() + 1, m_textArea.Top(), 
					m_textArea.Height(), m_imgScrollerArrowTop, m_imgScrollerArrowBottom,
					m_imgScrollerBg, m_imgScrollerSelector, 
					m_textArea.ScrollPos(), (float)m_textArea.Height() / (float)m_textArea.VirtualHeight(), true);
			}
			else
			{
				if(!m_items.IsFullVisible())
				{
					this.DrawVertScrollbar(ref g, m_textArea.Left() + m_textArea.Width() - 7, m_items.Top(), 
						m_items.Height(), m_imgScrollerArrowTop, m_imgScrollerArrowBottom,
						m_imgScrollerBg, m_imgScrollerSelector, 
						m_imgScrollerCornerTop, m_imgScrollerCornerBottom,
						m_items.ScrollPos(), (float)m_items.Height() / (float)m_items.VirtualHeight());
				}
			}
		}
	}

	/// <summary>
	/// Centres the icon in the icon column and on y_center; a 16-pixel icon in a 24-pixel column is
	/// drawn at x 4.
	/// </summary>
	public virtual void PaintItemIcon(ref ICGraphics2d g, int i, bool isSelected, Item item, int maxIconsWidth, int y_center)
	{
		ICRenderSurface img = null;
		if(isSelected)
			img = item.m_imgSelected.Surface;
		else
			img = item.m_imgNonSelected.Surface;

		if(img != null)
		{
			uint width, height;
			img.GetWidthAndHeight(out width, out height);
			int xx = ((int)maxIconsWidth - (int)width) / 2;
			int yy = y_center - (int)(height / 2);
			g.PushTransform();
			g.Translate(CMathFixed.Int32ToFixed(xx),CMathFixed.Int32ToFixed(yy));
			g.Draw( img );
			g.PopTransform();
		}
	}

	/// <summary>
	/// Back closes the dialog through CancelDialog only when FLAG_CLR_CANCEL_DIALOG is set, and
	/// only then is the event cleared.
	/// </summary>
	public override void OnCommand(ref Event e)
	{
		base.OnCommand(ref e);

		switch((Event.ECommand)e.m_cmd)
		{
			case Event.ECommand.COMMAND_INPUT_BACK:
			{
				if((m_flags & FLAG_CLR_CANCEL_DIALOG) != 0)
				{
                    CancelDialog();
					e.Clear();
				}
			} break;
		}
	}

//////////////////////////////////
#region VIRTUALS
//////////////////////////////////
	public virtual void SelectedItemChanged(int key) {}
	/// <summary>
	/// Hooks for subclasses that do nothing here; fromTouch is true only for clicks that come from
	/// OnPointerEvent.
	/// </summary>
	public virtual void ClickItem(int key, bool fromTouch = false) {}
	public virtual void SelectedSubitemChanged(int itemKey, int subitemKey) {}
	public virtual void ClickSubitem(int itemKey, int subitemKey, bool fromTouch = false) {}
	/// <summary>
	/// The default cancel calls StartClosing.
	/// </summary>
	public virtual void CancelDialog() { this.StartClosing(); }
	/// <summary>
	/// Sizes the dialog to its content inside the given rectangle over up to five passes. Each pass
	/// measures title, text and rows, centres that size on the current centre and shifts it into
	/// the rectangle. Another pass runs only when the width had to be shrunk, because the new width
	/// can change the text height.
	/// </summary>
	public virtual void AdjustByRect(int x, int y, int width, int height)
	{
		bool goon = true;
		for(int iter = 0; goon && iter < 5; iter++)
		{
			goon = false;
			int titleHeight = 0, titleWidth = 0;
			if(!m_title.IsEmpty())
			{
				titleHeight = m_topTitleSpace + m_titleFont.GetFontHeight();
				titleWidth = m_titleFont.MeasureTextWidth(m_title) + DLG_DEF_TITLE_SIDE_SPACE * 2;
			}
			int textHeight = m_textArea.VirtualHeight();
			if(textHeight != 0 && textHeight < m_textArea.MinHeight())
				textHeight = m_textArea.MinHeight();
			int itemsHeight = m_items == null ? 0 : m_items.VirtualHeight();
			int splitSpace = (textHeight != 0 && itemsHeight != 0) ? m_splitSpace : 0;
			int tvSpaces = m_topSpace + m_bottomSpace + titleHeight;
			int tw = textHeight != 0 ? m_textArea.MinWidth() + m_sideSpace * 2 : 0;
			// The width never drops below the dialog's current width before it is fitted to the
			// rectangle.
			if(tw < Width()) tw = Width();
			int iw = m_items == null ? 0 : m_items.VirtualWidth() + m_sideSpace * 2;

			int w = CMath.Max(CMath.Max(iw, tw), titleWidth);
			int h = textHeight + splitSpace + itemsHeight + tvSpaces;
			
			int mcx = Left() + Width() / 2;
			int mcy = Top() + Height() / 2;

			int lx = mcx - w / 2;
			int ty = mcy - h / 2;
			int nx = x;
			int ny = y;
			int rx = x + width;
			int by = y + height;
			if(lx < nx)
				lx = nx;
			if(ty < ny)
				ty = ny;
			// Example: content 300 wide in a rectangle from 0 to 240: the left edge is shifted to
			// -60, clamped to 0, still overflows, so the width becomes 240 and another pass
			// follows.
			if(lx + w > rx)
			{
				lx = rx - w;
				if(lx < nx)
					lx = nx;
				if(lx + w > rx)
				{
					w = rx - lx;// cannot shift rectangle to fit width; problem on small screens
					goon = true;
				}
			}
			if(ty + h > by)
			{
				ty = by - h;
				if(ty < ny)
					ty = ny;
				if(ty + h > by) // cannot shift rectangle to fit height; problem on small screens
				{
					h = by - ty;
					goon = false;//no issues over width, no need for the next iteration
				}
			}

			// Each pass applies its rectangle, so the next pass measures and centres around it.
			SetRect(lx, ty, w, h, true);
		}
	}

	/// <summary>
	/// Fits the dialog into a centred square whose side is the smaller parent or screen dimension
	/// less 10; for 480 by 320 that square is 310 wide at (85, 5).
	/// </summary>
	public virtual void AdjustByDefRect()
	{
		int w,h;
		if(Parent() != null)
		{
			w = Parent().Width();
			h = Parent().Height();
		}
		else
		{
			w = WindowApp.Width();
			h = WindowApp.Height();
		}

		int minSide = CMath.Min(w,h);
		int side = minSide - 10;
		AdjustByRect(w / 2 - side / 2, h / 2 - side / 2, side, side);
	}
//////////////////////////////////
#endregion 
//////////////////////////////////
	public int getItemHeight()
	{
		// Every row is the yellow font's height plus 10, whatever font it is drawn with;
		// VirtualHeight, Paint and UpdateScrollYByTopIndex all use this height.
		return CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW).GetFontHeight() + 10;
	}
//////////////////////////////////
#endregion 
//////////////////////////////////
}
