/*
 * Flows child windows into stacked rows: each CArrangedLine takes windows until one does not fit
 * across, then a new line is created below the last one, offset by the padding and spacing values.
 */
using System.Linq;
using com.zenmetor.shared;

namespace ContractKillers
{
	public class CArrangedWindow : Window
	{
		public const int DEFAULT_ITEM_PADDING = 15;
		public const int DEFAULT_ITEM_SPACING = 10;

		public CArrangedWindow(int width, int height, int spacingX = DEFAULT_ITEM_SPACING, int spacingY = DEFAULT_ITEM_SPACING,
		int paddingX = DEFAULT_ITEM_PADDING, int paddingY = DEFAULT_ITEM_PADDING) : base(false)
		{
			m_itemSpacingX = spacingX;
			m_itemSpacingY = spacingY;
			m_itemPaddingX = paddingX;
			m_itemPaddingY = paddingY;
			SetLayoutType(ELayoutType.LT_SIMPLE);
			SetSize(width, height);
			m_currLine = AdnewLine();
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Returns false only when the current line is full and the window would not fit below it;
		/// e.g. line top 15, line height 40, window height 50 and spacing 10 give 115, so the
		/// window is rejected when this window is under 115 tall.
		/// </summary>
		public bool Add(Window w)
		{
			if(!m_currLine.Add(w))
			{
				if((m_currLine.Top() + m_currLine.Height() + w.Height() + m_itemSpacingY) > Height())
				{
					return false;
				}

				m_currLine = AdnewLine();
				// The result is not checked because a fresh line always accepts its first window.
				m_currLine.Add(w);
			}

			return true;
		}

		private int WidthForContent()
		{
			return Width() - m_itemPaddingX * 2;
		}

		private CArrangedLine AdnewLine()
		{
			CArrangedLine pNewLine = new CArrangedLine(Width(), m_itemSpacingX);
			pNewLine.SetLayoutType(Window.ELayoutType.LT_SIMPLE);

			// Every line starts at the horizontal padding; the first sits at the vertical padding,
			// and later ones sit one spacing below the previous line's bottom.
			if(m_lines.Size() > 0)
			{
				CArrangedLine pLastLine = m_lines.ElementAt(m_lines.Size() - 1);
				pNewLine.SetCorner(m_itemPaddingX, pLastLine.Top() + pLastLine.Height() + m_itemSpacingY);
			}
			else
			{
				pNewLine.SetCorner(m_itemPaddingX, m_itemPaddingY);
			}

			m_lines.AddElement(pNewLine);

			AddToFront(pNewLine);

			return pNewLine;
		}

		private CVector<CArrangedLine> m_lines = new CVector<CArrangedLine>();
		private CArrangedLine m_currLine;

		private int m_itemPaddingX;
		private int m_itemPaddingY;

		private int m_itemSpacingX;
		private int m_itemSpacingY;
	}
}
