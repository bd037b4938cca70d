/*
 * Lays out child windows left to right in a single row, advancing x by each width plus spacing and
 * growing the row to its tallest child.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
	public class CArrangedLine : Window
	{
		public CArrangedLine(int width, int spacingX = 10) : base(false)
		{
			m_lastAddedWindow = null;
			m_nextX = 0;
			m_nextY = 0;
			m_itemSpacingX = spacingX;
			SetLayoutType(Window.ELayoutType.LT_SIMPLE);
			SetSize(width, 0);
		}

		public bool Add(Window w)
		{
			// The first window is always accepted, even if wider than the row; later ones are
			// rejected once their right edge, shifted by Left(), passes Width().
			if(m_lastAddedWindow != null && (m_nextX + w.Width() + Left()) > Width())
			{
				return false;
			}

			if(w.Height() > Height())
			{
				SetSize(Width(), w.Height());
			}

			w.SetCorner(m_nextX, m_nextY);
			m_nextX += w.Width() + m_itemSpacingX;
			m_lastAddedWindow = w;
			AddToFront(w);
			return true;
		}

		private Window m_lastAddedWindow;
		private int m_nextX;
		private int m_nextY;
		private int m_itemSpacingX;
	}
}
