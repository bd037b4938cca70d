/*
 * A button that cycles through a list of items, each an icon and a description shown under a
 * common name, one item at a time. setData copies the item lists and the starting index and must
 * come before Init, since Init builds the children by indexing those lists at the selected item.
 * Each press moves to the next item, wrapping to the first, and rebuilds the children. When a
 * command was set, the press also sends it through WindowApp.HandleCommand so the owner can read
 * the new index through selected(). m_param is an extra integer the owner can attach and read
 * back.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
    public class CDH_SelectorButtonWidget : Window
    {
        internal static int BORDER_GAP = 8;

        private int m_itemsCount;
        private int m_selectedItem;

        XString m_name = new XString();
        private uint m_command;

        private XString[] m_itemsDescs;
        private ICRenderSurface[] m_itemsImages;

        private int m_param;

        public CDH_SelectorButtonWidget() : base(false)
        {
            m_itemsImages = null;
            m_itemsDescs = null;
            m_itemsCount = 0;
            m_selectedItem = 0;
            m_command = 0;
        }

        /// <summary>
        /// itemsDescs and itemsImages must each hold at least itemsCount entries. Only those
        /// entries are copied, into new arrays, so later changes to the caller's arrays do not
        /// change the item list. selectedItem is stored as given and must be below itemsCount.
        /// </summary>
        public void setData(ref XString name, XString[] itemsDescs, ICRenderSurface[] itemsImages, int itemsCount, int selectedItem)
        {
            reset();
            m_name = name;
            m_itemsCount = itemsCount;

            m_itemsDescs = new XString[m_itemsCount];
            m_itemsImages = new ICRenderSurface[m_itemsCount];

            for (int i = 0; i < m_itemsCount; i++) {
                m_itemsDescs[i] = itemsDescs[i];
                m_itemsImages[i] = itemsImages[i];
            }
            m_selectedItem = selectedItem;
        }

        public void setCommand(uint command)
        {
            m_command = command;
        }

        public float selected()
        {
            return m_selectedItem;
        }

        public override void Init()
        {
            base.Init();
            createElements();
        }

        /// <summary>
        /// Only presses act; other pointer events return without clearing the event.
        /// </summary>
        public override void OnPointerEvent(ref Event e)
        {
            Event.EType type = e.m_type;

            if (type != Event.EType.POINTER_PRESSED)
            {
                return;
            }

            // next item
            if (++m_selectedItem >= m_itemsCount)
                m_selectedItem = 0;

            createElements();
            e.Clear();

            if (m_command != 0)
            {
                // Sent only when setCommand gave a non-zero command, with int.MaxValue as the
                // second argument.
                WindowApp.HandleCommand(m_command, int.MaxValue, null, null);
            }
        }

        public override void Dispose()
        {
            reset();
        }

        public override void Paint(ref ICGraphics2d g)
        {
            base.Paint(ref g);
        }

        /// <summary>
        /// Drops the item arrays and zeroes the count and index, so setData must run again before
        /// the children are rebuilt.
        /// </summary>
        void reset()
        {
            m_itemsImages = null;
            m_itemsDescs = null;
            m_itemsCount = m_selectedItem = 0;
        }

        void createElements()
        {
            // Removes the previous children first, so each rebuild shows only the current item.
            CloseChilds();

            CDH_ItemSurfaceWidget itemWidget = new CDH_ItemSurfaceWidget();
            AddToFront(itemWidget);

            Window container = new Window(false);

            ImageWindow icon = new ImageWindow();
            icon.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            icon.SetImage(m_itemsImages[m_selectedItem]);
            icon.SetAlign(ICGraphics2dConstants.POS_CENTER);
            // The icon is in cell (0,0) of the container, and the name sits above the description
            // in a column at cell (1,0). BORDER_GAP adds 8 of outset spacing around the container.
            container.setWidget(icon, 0, 0);

            Window vContainer = new Window(false);

            TextWindow nameTW = new TextWindow(m_name, CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD));
            nameTW.SetAlign(ICGraphics2dConstants.POS_CENTER);
            vContainer.setWidget(nameTW, 0, 0);

            TextWindow tw = new TextWindow(m_itemsDescs[m_selectedItem], CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
            tw.SetAlign(ICGraphics2dConstants.POS_CENTER);
            vContainer.setWidget(tw, 0, 1);

            vContainer.SetWidthByContent(0, 0);
            vContainer.SetHeightByContent(0, 0);
            container.setWidget(vContainer, 1, 0);

            container.SetOutsetSpacing(BORDER_GAP, BORDER_GAP);
            container.SetWidthByContent(0, 0);
            container.SetHeightByContent(0, 0);
            AddToFront(container);

            SetWidthByContent(0, 0);
            SetHeightByContent(0, 0);
        }

        public void setParam(int param) {
            m_param = param;
        }

        public int getParam() {
            return m_param;
        }
    }
}
