/*
 * A window that places same-size child windows in an evenly spaced grid. Add appends an item and
 * recomputes the grid, undoing the append when the grid cannot hold every item. SetOneLineMode
 * also recomputes the grid. SetMaxRows and SetMaxCols only store limits, which apply at the next
 * Add or SetOneLineMode. The size of the last item added is used as the cell size for all items.
 */
using System.Linq;

namespace com.zenmetor.swerve
{
    public class CAutoArrangedWindow : Window
    {
        /// <summary>
        /// UpdateContentLayout adds this value once, below the top gap, before the first row.
        /// </summary>
        public static SScreenAdaptingConstant ELEMENTS_SPACING_Y = new SScreenAdaptingConstant(4, 3, 10);

        /// <summary>
        /// The actual size and the desired size are both set to the width and height passed in.
        /// </summary>
        public CAutoArrangedWindow(int width, int height)
            : base(false)
        {
            this.m_oneLineMode = false;
            this.m_maxRows = 0;
            this.m_maxCols = 0;
            this.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
            this.SetSize( width, height );
            this.SetDesiredWidth(width);
            this.SetDesiredHeight(height);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Ids are indexes in add order. Out-of-range ids return null, and the cast throws if the
        /// item is not a CShopItemButton.
        /// </summary>
        public CShopItemButton GetItem(int id)
        {
            if (id >= 0 && id < m_items.Size())
            {
                return (CShopItemButton)m_items[id];
            }

            return null;
        }

        public bool Add(Window w)
        {
            // The item is appended first, because the layout counts it when checking whether
            // everything fits.
            m_items.AddElement(w);
            if (!UpdateContentLayout())
            {
                // The failed item is always the last one in the list, so removing the last element
                // undoes exactly this Add.
                m_items.RemoveElementAt(m_items.Size() - 1);
                return false;
            }
            return true;
        }

        public void SetMaxRows(int maxRows)
        {
            m_maxRows = maxRows;
        }

        public void SetMaxCols(int maxCols)
        {
            m_maxCols = maxCols;
        }

        public int GetItemsCount()
        {
            return m_items.Size();
        }

        public void SetOneLineMode(bool isOneLine)
        {
            m_oneLineMode = isOneLine;
            UpdateContentLayout();
        }

        /// <summary>
        /// Returns the tallest item height, or 0 when there are no items.
        /// </summary>
        private int GetMaxHeight()
        {
            int result = 0;
            for (int i = 0; i < m_items.Size(); ++i)
            {
                Window item = m_items.ElementAt(i);
                if (item.Height() > result)
                {
                    result = item.Height();
                }
            }

            return result;
        }

        private bool UpdateContentLayout()
        {
            if (m_items.IsEmpty())
            {
                return true;
            }

            // The cell size comes from the last item only, so items of other sizes can overlap or
            // leave gaps.
            int itemWidth = m_items[m_items.Size() - 1].Width();
            int itemHeight = m_items[m_items.Size() - 1].Height();
            int fitCols = Width() / itemWidth;

            if (m_maxCols != 0 && fitCols > m_maxCols)
            {
                fitCols = m_maxCols;
            }

            // In one-line mode the grid is forced to a single row, whatever the height.
            int fitRows = m_oneLineMode ? 1 : Height() / itemHeight;

            if (m_maxRows != 0 && fitRows > m_maxRows)
            {
                fitRows = m_maxRows;
            }

            // This fails when the window is smaller than one item in either direction. Nothing has
            // been moved yet, so the previous layout stays.
            if (fitRows <= 0 || fitCols <= 0)
            {
                return false;
            }

            // Example: a 300x200 window with 80x60 items fits 3x3, so a tenth item fails here.
            if (fitRows * fitCols < m_items.Size())
            {
                return false;
            }

            // Gaps are shared equally, with one more gap than cells. Continuing the example,
            // spaceX = (300-240)/4 = 15 and spaceY = (200-180)/4 = 5.
            int spaceX = (Width() - itemWidth * fitCols) / (fitCols + 1);
            int spaceY = m_oneLineMode ? 0 : (Height() - itemHeight * fitRows) / (fitRows + 1);
            // Existing children are detached first so that re-adding them below places none of
            // them twice.
            for (int i = 0; i < m_items.Size(); ++i)
            {
                if (IsChildExisting(m_items[i]))
                {
                    Remove(m_items[i]);
                }
            }

            int thisItemX = spaceX;
            int thisItemY = spaceY;
            {
                thisItemY += (int)ELEMENTS_SPACING_Y;
            }
            int thisRow = 0;
            int thisCol = 0;
            for (int i = 0; i < m_items.Size(); ++i)
            {
                Window thisItem = m_items[i];
                if (m_maxRows != 0 && thisRow >= m_maxRows)
                {
                    return false;
                }

                if (m_maxCols != 0 && thisCol > m_maxCols)
                {
                    return false;
                }

                // Items are re-added in list order, each at its computed corner.
                AddToFront(thisItem);
                thisItem.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
                thisItem.SetCorner(thisItemX, thisItemY);
                thisItemX += spaceX + itemWidth;
                thisCol++;
                // When a row is full, placement wraps to the next row, going back to x = spaceX
                // and moving down by one cell height plus the gap.
                if (thisCol == fitCols)
                {
                    thisCol = 0;
                    thisRow++;
                    thisItemX = spaceX;
                    thisItemY += spaceY + itemHeight;
                }
            }
            return true;
        }

        /// <summary>
        /// This list keeps every item in add order, separate from the child list the layout
        /// rebuilds.
        /// </summary>
        private CVector<Window> m_items = new CVector<Window>();
        private bool m_oneLineMode;
        private int m_maxRows;
        private int m_maxCols;
    }
}
