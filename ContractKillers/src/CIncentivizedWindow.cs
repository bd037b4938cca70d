/*
 * A dialog that lists named friends with checkboxes and has accept and ignore buttons, showing up
 * to 255 rows per page. AddFriend stores every id and name. Only the first 255 get checkboxes at
 * once, and the first name beyond that creates the next and previous page buttons. ShowPage
 * rebuilds a page's checkboxes from the stored names and ids, and restores their checks from
 * m_checkedIds, which outlives page changes. Checkbox events add or remove ids in that set, and
 * single-choice mode clears the others first. Accept sends the configured command to the event
 * receiver if one is set, or tunnels it otherwise.
 */
using System;

public class CIncentivizedWindow : CTextDialog
{
	public const int MAX_ROWS_PER_PAGE = 255;

	public const int MAX_NAME_SYMBOLS = 40;

	private com.zenmetor.shared.CVector<CCheckBox> m_checkBoxes = new com.zenmetor.shared.CVector<CCheckBox>();

	private com.zenmetor.shared.CVector<int> m_checkBoxesIds = new com.zenmetor.shared.CVector<int>();

	private com.zenmetor.shared.CVector<XString> m_userNames = new com.zenmetor.shared.CVector<XString>();

	private com.zenmetor.shared.CVector<int> m_checkedIds = new com.zenmetor.shared.CVector<int>();

	private int m_currPage;

	private int m_lastAddedRow;

	private int m_lastAddedChecklistPageY;

	private uint m_acceptCommand;

	private Window m_checklistContainer;

	private CImageButton m_pNextPageButton;

	private CImageButton m_pPrevPageButton;

	private ScrollingContainer scrollWindow;

	private Window m_checklistPage;

	private bool m_isSingleChoiceMode;

	private Window m_pEventReciever;

	public CIncentivizedWindow(XString acceptButtonName)
	{
		m_currPage = 0;
		m_lastAddedRow = 0;
		m_lastAddedChecklistPageY = 0;
		m_acceptCommand = 0u;
		m_isSingleChoiceMode = false;
		m_pNextPageButton = null;
		m_pPrevPageButton = null;
		m_pEventReciever = null;
		m_titleTextWindow.SetAlign(0xC);
		Window window = new Window(false);
		// The padded host window holds the scrolling list and its scroller.
		window.SetOutsetSpacing(new SScreenAdaptingConstant(90, 180), new SScreenAdaptingConstant(50, 100), new SScreenAdaptingConstant(85, 180), new SScreenAdaptingConstant(75, 150));
		AddToFront(window);
		m_checklistContainer = new Window(false);
		m_checklistContainer.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		m_checklistContainer.SetWidthByContent();
		m_checklistContainer.SetHeightByContent();
		m_checklistPage = new Window(false);
		m_checklistPage.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		m_checklistPage.SetPercentWidth(100);
		m_checklistPage.SetHeightByContent();
		Window page = m_checklistPage;
		Window container = m_checklistContainer;
		int x = 0;
		// The container goes into the page's layout at the next free row, and the row counter then
		// advances.
		int row = m_lastAddedChecklistPageY;
		m_lastAddedChecklistPageY = row + 1;
		page.AddToFront(container, x, row);
		scrollWindow = new ScrollingContainer();
		scrollWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		scrollWindow.SetPercentHeight(100);
		scrollWindow.SetPercentWidth(100);
		scrollWindow.AddToFront(m_checklistPage);
		VertScrollerSimpleRed vertScrollerSimpleRed = new VertScrollerSimpleRed(scrollWindow);
		vertScrollerSimpleRed.SetOutsetSpacing(3, 5, 3, 4);
		// The scroller sits in column 1, beside the scroll window in column 0.
		window.AddToFront(scrollWindow, 0, 0);
		window.AddToFront(vertScrollerSimpleRed, 1, 0);
		CImageButton acceptButton = new CImageButton();
		acceptButton.AddImage("IDB_BUTTON_SET_BOUNTY");
		acceptButton.SetText(acceptButtonName, 20);
		acceptButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		acceptButton.SetAlign(17);
		acceptButton.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(25, 50), new SScreenAdaptingConstant(125, 250));
		acceptButton.setCommand(GlobalEventIds.EventId_HirePressed);
		AddToFront(acceptButton);
		CImageButton ignoreButton = new CImageButton();
		ignoreButton.AddImage("IDB_DIALOG_IGNORE_BUTTON");
		ignoreButton.SetText(Window.ResString("IDS_DIALOG_BUTTON_IGNORE"), 20);
		ignoreButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		ignoreButton.SetAlign(18);
		ignoreButton.SetOutsetSpacing(0, new SScreenAdaptingConstant(125, 250), new SScreenAdaptingConstant(25, 50), 0);
		ignoreButton.setCommand(GlobalEventIds.EventId_CancelPressed);
		AddToFront(ignoreButton);
	}

	private void HandleAcceptPressed()
	{
		// When no accept command is set (value 0), pressing accept does nothing. The receiver or
		// tunnel gets this dialog as parameter 0.
		if (m_pEventReciever != null && m_acceptCommand > 0)
		{
			Event @event = new Event();
			@event.m_cmd = m_acceptCommand;
			@event.m_params[0] = this;
			m_pEventReciever.OnCommand(ref @event);
		}
		else if (m_acceptCommand > 0)
		{
			WindowApp.HandleTunnelCommand(m_acceptCommand, this);
		}
	}

	private void HandleCheckBoxSelected(int id)
	{
		// In single-choice mode, every check and stored id is cleared first. The checkbox with
		// this id is then found among the current page's boxes and selected again.
		if (m_isSingleChoiceMode)
		{
			m_checkedIds.RemoveAllElements();
			DeselectAllCheckBoxes();
			int index = -1;
			for (int i = 0; i < m_checkBoxes.Size(); i++)
			{
				CCheckBox cCheckBox = m_checkBoxes.ElementAt(i);
				if (cCheckBox.GetId() == id)
				{
					index = i;
					break;
				}
			}
			if (index > -1)
			{
				SelectCheckBox(index);
			}
		}
		// In multi-choice mode, the id is added here if it is not already present. In
		// single-choice mode, SelectCheckBox has normally added it already, and this check avoids
		// a duplicate.
		if (!m_checkedIds.Contains(id))
		{
			m_checkedIds.AddElement(id);
		}
	}

	private void HandleCheckBoxDeselected(int id)
	{
		// An id that is not stored is ignored.
		int index = m_checkedIds.IndexOf(id);
		if (index > -1)
		{
			m_checkedIds.RemoveElementAt(index);
		}
	}

	private void HandleNextPagePressed()
	{
		// ShowPage ignores page numbers outside the valid range, so these handlers can't move past
		// either end.
		ShowPage(m_currPage + 1);
	}

	private void HandlePrevPagePressed()
	{
		ShowPage(m_currPage - 1);
	}

	private void HandleSelectAllPressed()
	{
		SelectAllCheckBoxes();
	}

	private CCheckBox CreateCheckBox(XString name, int id, int row)
	{
		Window window = new Window(false);
		window.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		window.SetWidthByContent();
		window.SetHeightByContent();
		CCheckBox cCheckBox = new CCheckBox(id);
		cCheckBox.SetAlign(1);
		window.AddToFront(cCheckBox, 0, 0);
		cCheckBox.SetPercentWidth(15);
		XString xString = name.Clone();
		// Names are cut to 40 symbols, the MAX_NAME_SYMBOLS value. The clone keeps the stored name
		// unchanged.
		DGHelper.CropString(ref xString, 40);
		TextWindow label = new TextWindow(xString, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		label.SetAlign(33);
		window.AddToFront(label, 1, 0);
		// Rows are placed one per layout row, in the order given.
		m_checklistContainer.AddToFront(window, 0, row);
		return cCheckBox;
	}

	public void DeselectAllCheckBoxes()
	{
		for (int i = 0; i < m_checkBoxes.Size(); i++)
		{
			CCheckBox cCheckBox = m_checkBoxes.ElementAt(i);
			cCheckBox.SetChecked(false);
		}
	}

	public void SelectAllCheckBoxes()
	{
		for (int i = 0; i < m_checkBoxes.Size(); i++)
		{
			SelectCheckBox(i);
		}
	}

	public com.zenmetor.shared.CVector<int> GetSelectedIds()
	{
		return m_checkedIds;
	}

	public void SetEventReciever(Window pReciever)
	{
		m_pEventReciever = pReciever;
	}

	public void SelectCheckBox(int id)
	{
		// The argument is a position in m_checkBoxes, not a checkbox id. Only the upper bound is
		// asserted.
		GlobalFunctions.ASSERT(id < m_checkBoxes.Size(), "Trying to set nonexistent checkbox");
		CCheckBox cCheckBox = m_checkBoxes.ElementAt(id);
		int val = cCheckBox.GetId();
		if (!m_checkedIds.Contains(val))
		{
			m_checkedIds.AddElement(val);
		}
		cCheckBox.SetChecked(true);
	}

	public void AddFriend(XString name, int id)
	{
		m_checkBoxesIds.AddElement(id);
		m_userNames.AddElement(name.Clone());
		// The count is taken after this name was added, so name 255 still gets a checkbox and name
		// 256 does not.
		if (m_userNames.Size() <= 255)
		{
			XString rowName = name;
			int rowId = id;
			int row = m_lastAddedRow;
			m_lastAddedRow = row + 1;
			CCheckBox checkBox = CreateCheckBox(rowName, rowId, row);
			m_checkBoxes.AddElement(checkBox);
		}
		else if (m_pNextPageButton == null)
		{
			m_pNextPageButton = new CImageButton();
			m_pNextPageButton.SetText("NEXT", 36);
			m_pNextPageButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			m_pNextPageButton.SetAlign(18);
			m_pNextPageButton.setCommand(GlobalEventIds.EventId_NextPage);
			m_pNextPageButton.SetOutsetSpacing(0, new SScreenAdaptingConstant(70, 140), new SScreenAdaptingConstant(70, 140), 0);
			AddToFront(m_pNextPageButton);
			m_pPrevPageButton = new CImageButton();
			m_pPrevPageButton.SetText("PREV", 36);
			m_pPrevPageButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			m_pPrevPageButton.SetAlign(17);
			m_pPrevPageButton.setCommand(GlobalEventIds.EventId_PrevPage);
			m_pPrevPageButton.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(70, 140), new SScreenAdaptingConstant(70, 140));
			// The previous-page button starts hidden because the dialog opens on page 0.
			m_pPrevPageButton.Hide();
			AddToFront(m_pPrevPageButton);
		}
	}

	public void SetCommand(uint acceptCommand)
	{
		m_acceptCommand = acceptCommand;
	}

	public void SetSingleChoiceMode(bool isSingleChoice)
	{
		m_isSingleChoiceMode = isSingleChoice;
	}

	public void ShowPage(int pageId)
	{
		// The last valid page is the name count divided by 255. For example, 300 names give 300 /
		// 255 = 1, so pages 0 and 1 are accepted. Page 1 shows indices 255..299 and hides the next
		// button. Precondition: the page buttons exist, which happens once more than 255 friends
		// have been added.
		if (m_userNames.Size() / 255 >= pageId && pageId >= 0)
		{
			m_currPage = pageId;
			if (pageId == 0)
			{
				m_pPrevPageButton.Hide();
			}
			else
			{
				m_pPrevPageButton.Show();
			}
			if (m_userNames.Size() / 255 == pageId)
			{
				m_pNextPageButton.Hide();
			}
			else
			{
				m_pNextPageButton.Show();
			}
			// Each page opens scrolled to the top.
			scrollWindow.SetContentTop(0);
			// The old rows are closed, and the checkbox list is cleared, before the new rows are
			// built.
			m_checklistContainer.CloseChilds();
			m_checkBoxes.RemoveAllElements();
			int count = m_userNames.Size();
			int row = 0;
			// Rebuilt checkboxes carry the friend ids kept beside the names, as AddFriend's do.
			for (int i = pageId * 255; i < pageId * 255 + 255 && i < count; i++)
			{
				XString name = m_userNames.ElementAt(i);
				CCheckBox cCheckBox = CreateCheckBox(name, m_checkBoxesIds.ElementAt(i), row++);
				m_checkBoxes.AddElement(cCheckBox);
				// Checks come from m_checkedIds, so selections made on other pages survive paging.
				if (m_checkedIds.Contains(m_checkBoxesIds.ElementAt(i)))
				{
					cCheckBox.SetChecked(true);
				}
				m_checkBoxes.AddElement(cCheckBox);
			}
		}
	}

	public void SetExtraButton(XString caption, string imgId, uint command)
	{
		CImageButton cImageButton = new CImageButton();
		cImageButton.AddImage(imgId);
		cImageButton.SetText(caption, 20);
		cImageButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		cImageButton.SetAlign(18);
		cImageButton.SetOutsetSpacing(0, new SScreenAdaptingConstant(195, 450), new SScreenAdaptingConstant(25, 50), 0);
		cImageButton.setCommand(command);
		AddToFront(cImageButton);
	}

	public void ShowSelectAllButton()
	{
		// This uses the same image as the accept button and sends the select-all event.
		SetExtraButton("Select All", "IDB_BUTTON_SET_BOUNTY", GlobalEventIds.EventId_SelectAllPressed);
	}

	public override void OnCommand(ref Event e)
	{
		// Commands that match no case leave the switch without reaching the base class.
		switch (e.m_cmd)
		{
		case GlobalEventIds.EventId_SelectAllPressed:
			SelectAllCheckBoxes();
			return;
		// This raw command id closes the dialog just as cancel does.
		case 2535475076u:
		case GlobalEventIds.EventId_CancelPressed:
			Close();
			e.Clear();
			return;
		case GlobalEventIds.EventId_HirePressed:
			HandleAcceptPressed();
			e.Clear();
			return;
		case GlobalEventIds.EventId_CheckBoxSelected:
			// The checkbox id arrives as an unsigned parameter and is cast back to int.
			HandleCheckBoxSelected((int)e.ParamsUint(0));
			return;
		case GlobalEventIds.EventId_CheckBoxDeselected:
			HandleCheckBoxDeselected((int)e.ParamsUint(0));
			return;
		case GlobalEventIds.EventId_NextPage:
			HandleNextPagePressed();
			return;
		case GlobalEventIds.EventId_PrevPage:
			HandlePrevPagePressed();
			return;
		}
	}
}
