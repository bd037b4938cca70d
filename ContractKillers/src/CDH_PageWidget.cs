/// <summary>
/// Stacks added windows into a one-column grid, giving each the next row index from 0 and adding it
/// in front.
/// </summary>
public class CDH_PageWidget : Window
{

	private int m_curRow;

	public CDH_PageWidget() : 
		base(false)
	{
		m_curRow = 0;	
		SetWidthByContent(0, 0);
		SetHeightByContent(0, 0);
	}

	public void Add(Window w)
	{
        Window self = w;
        int cellX = 0;
        int cellY;
        cellY = m_curRow++;
        self.SetCellPos(cellX, cellY, 1, 1);
        this.AddToFront(w);
	}
}
