/*
 * Builds a centered, always-on-top dialog with an optional row of left and right soft buttons
 * below whatever content a subclass places in its layout. Callers set the button texts through
 * setButtons before Init, because Init reads those texts to decide which buttons exist. Init then
 * fills the row and puts it in the bottom slot of the layout inherited from CDH_WidgetScreen.
 * OnCommand maps the left button's command to a CANCELED result and the right one's to ACCEPTED.
 * Visibility follows focus, and createLineSelector and createLineSplitter give subclasses image
 * strips for separating rows.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
    public class CDH_BaseScreen : CDH_WidgetScreen
    {
        /// <summary>
        /// Null until Init creates it, and it stays null when no left text was given; getLeftButton
        /// returns this field as it is.
        /// </summary>
        private CDH_ButtonWidget m_leftButton;
        private CDH_ButtonWidget m_rightButton;

        /// <summary>
        /// Holds the button row. It is created in the constructor, so getStatusPanel can return it
        /// before Init, and Init always places it in the bottom layout slot, even when it holds no
        /// buttons.
        /// </summary>
        private Window buttonsTable;

        private XString m_text = new XString();
        private XString m_buttonLeft = new XString();
        private XString m_buttonRight = new XString();

        private ImageRes m_imgSelectorLeft = new ImageRes();
        private ImageRes m_imgSelectorMiddle = new ImageRes();
        private ImageRes m_imgSelectorRight = new ImageRes();

        private ImageRes m_imgSplitterLeft = new ImageRes();
        private ImageRes m_imgSplitterMiddle = new ImageRes();
        private ImageRes m_imgSplitterRight = new ImageRes();

        private uint m_command;

        public CDH_BaseScreen()
        {
            SetFlag(FLAG_ALWAYS_ON_TOP, true);
	        SetAlign(ICGraphics2dConstants.POS_CENTER);

	        m_imgSelectorLeft.Create("SUR_DLG_TITLE_SELECTOR_LEFT");
            m_imgSelectorMiddle.Create("SUR_DLG_TITLE_SELECTOR_MIDDLE");
            m_imgSelectorRight.Create("SUR_DLG_TITLE_SELECTOR_RIGHT");

	        m_imgSplitterLeft.Create("SUR_DLG_ITEM_SPLITTER_LEFT");
	        m_imgSplitterMiddle.Create("SUR_DLG_ITEM_SPLITTER_MIDDLE");
	        m_imgSplitterRight.Create("SUR_DLG_ITEM_SPLITTER_RIGHT");

	        buttonsTable = new Window(false);
        }

        public override void Dispose()
        {
	        base.Dispose();
        }

        /// <summary>
        /// A null ID keeps the text already stored, so each side can be set on its own; a side
        /// whose stored text is empty gets no button in Init.
        /// </summary>
        public void setButtons(string buttonLeftID, string buttonRightID) {
	        if (buttonLeftID != null) {
		        m_buttonLeft = CUtility.GetString(buttonLeftID).ToString();
	        }
	        if (buttonRightID != null) {
		        m_buttonRight = CUtility.GetString(buttonRightID).ToString();
	        }
        }

        public CDH_ButtonWidget getLeftButton() {
            return m_leftButton;
        }

        public CDH_ButtonWidget getRightButton() {
            return m_rightButton;
        }

        public Window getStatusPanel() {
            return buttonsTable;
        }

        /// <summary>
        /// Builds a strip from the left, middle and right selector images at a fixed height of 20.
        /// The cell is set only when both col and row are zero or more, so the defaults of -1 leave
        /// placement to the container.
        /// </summary>
        public Window createLineSelector(int col = -1, int row = -1)
        {
	        HorizImageWindow lineSelectorLeft = new HorizImageWindow(m_imgSelectorLeft, m_imgSelectorMiddle, m_imgSelectorRight, false);
	        if (col > -1 && row > -1)
	        {
		        lineSelectorLeft.SetCellPos(col, row, 1, 1);
	        }

	        lineSelectorLeft.SetDesiredHeight(20);

	        return lineSelectorLeft;
        }

        public Window createLineSplitter(int col = -1, int row = -1)
        {
	        HorizImageWindow lineSplitterLeft = new HorizImageWindow(m_imgSplitterLeft, m_imgSplitterMiddle, m_imgSplitterRight, false);
	        if (col > -1 && row > -1)
	        {
		        lineSplitterLeft.SetCellPos(col, row, 1, 1);
	        }
	        lineSplitterLeft.SetDesiredHeight(20);

	        return lineSplitterLeft;
        }

        public override void Init()
        {
	        base.Init();

	        com.zenmetor.shared.CFont menuFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD);

	        // The whole row, spacers included, is built only when at least one side has text; with
	        // neither, buttonsTable is still added to the bottom slot but stays empty.
	        if (m_buttonLeft.IsEmpty() == false || m_buttonRight.IsEmpty() == false)
	        {
                if (m_buttonLeft.IsEmpty() == false)
                {
                    m_leftButton = new CDH_ButtonWidget();
                    m_leftButton.SetAlign(ICGraphics2dConstants.POS_LEFT);
                    m_leftButton.setText(m_buttonLeft);
                    m_leftButton.setCommand(ButtonMappingHelper.LeftButton);
                    // Cells are given column first: the left button is at column 0, the second
                    // spacer at column 2 and the right button at column 3.
                    m_leftButton.SetCellPos(0, 0, 1, 1);
                    buttonsTable.AddToFront(m_leftButton);
                }

                CDH_SpacerWidget spacer;

                spacer = new CDH_SpacerWidget(1, 0, 100, 100);
                buttonsTable.AddToFront(spacer);

                // spacer between the two buttons -- always set to something
                spacer = new CDH_SpacerWidget(50, 50);
                spacer.SetCellPos(2, 0, 1, 1);
                buttonsTable.AddToFront(spacer);

                if (m_buttonRight.IsEmpty() == false)
                {
                    m_rightButton = new CDH_ButtonWidget();
                    m_rightButton.SetAlign(ICGraphics2dConstants.POS_RIGHT);
                    m_rightButton.setText(m_buttonRight);
                    m_rightButton.setCommand(ButtonMappingHelper.RightButton);
                    m_rightButton.SetCellPos(3, 0, 1, 1);
                    buttonsTable.AddToFront(m_rightButton);
                }

                buttonsTable.SetWidthByContent(0, 0);
                buttonsTable.SetHeightByContent(0, 0);
	        }

	        setLayoutWidget(buttonsTable, eLayoutPosition.LAYOUT_BOTTOM);
        }

        /// <summary>
        /// Only the two soft-button commands are handled and cleared; any other command is left
        /// untouched in the event.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            switch (e.m_cmd)
            {
                case ButtonMappingHelper.LeftButton:

             	    SetInterrupt(IResult.CANCELED);		// left button is usually the cancel option
                    e.Clear();
                    break;

                case ButtonMappingHelper.RightButton:
                    SetInterrupt(IResult.ACCEPTED);
                    e.Clear();
                    break;
            }

            
        }

        /// <summary>
        /// The screen is shown only while it has focus: gaining focus sets the visible flag and
        /// losing focus clears it.
        /// </summary>
        public override void OnGetFocus()
        {
            SetFlags(FLAG_VISIBLE);
        }

        public override void OnLostFocus()
        {
            ClearFlags(FLAG_VISIBLE);
        }
    }
}
