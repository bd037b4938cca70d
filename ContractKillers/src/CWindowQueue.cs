/// <summary>
/// Implementation of modal window queue
/// </summary>
public class CWindowQueue
	: Window
{
    /// <summary>
    /// Singly linked FIFO node; windows are shown in the order they were added.
    /// </summary>
    private class SWindowQueueNode
	{
		public Window           pWindow;
		public SWindowQueueNode pNext;
	}

	private Window m_pCurrWindow;

    private SWindowQueueNode m_pQueueRoot;
    private SWindowQueueNode m_pLastQueueNode;

    public CWindowQueue() : base(false) 
	{
		m_pQueueRoot =  null;
        m_pLastQueueNode = null;
        m_pCurrWindow = null;
    }

    /// <summary>
    /// Unlinks the pending nodes; windows still queued are not disposed here.
    /// </summary>
    public override void Dispose()
    {
        // free queue
        while (m_pQueueRoot != null)
        {
            SWindowQueueNode pNext = m_pQueueRoot.pNext;
            m_pQueueRoot = null;
            m_pQueueRoot = pNext;
        }

        base.Dispose();
    }

	/// <summary>
    /// Add window to queue. Before start(ShowNext) only
    /// </summary>
    /// <param name="pWindow">Window to show</param>
    public bool Add(Window pWindow)
    {
        SWindowQueueNode pNewNode = new SWindowQueueNode();
        pNewNode.pWindow = pWindow;
        pNewNode.pNext = null;

        if (m_pQueueRoot == null)
        {
            m_pQueueRoot = pNewNode;
        }
        else
        {
            // With a non-empty queue the tail is always set, so appending is constant time.
            m_pLastQueueNode.pNext = pNewNode;
        }

        m_pLastQueueNode = pNewNode;

        return true;
    }

	/// <summary>
    /// Shows next window in queue
    /// </summary>
    /// <returns>True if the next has been show, otherwise there isn't any window in queue</returns>
    public bool ShowNext()
    {
        // An empty queue also clears the current window, so Start can run again after the queue
        // drains.
        if (m_pQueueRoot == null)
        {
            m_pCurrWindow = null;
            return false;
        }

        m_pCurrWindow = m_pQueueRoot.pWindow;
        // The window is shown as a modal before the node is taken off the queue.
        App.GameLayer().AddModal(m_pCurrWindow);

        // remove current
        SWindowQueueNode pNext = m_pQueueRoot.pNext;
        m_pQueueRoot = null;

        m_pQueueRoot = pNext;

        return true;
    }

	/// <summary>
	/// Call only when you add all windows to queue, and want to show firstly added
	/// </summary>
    public bool Start()
    {
        // Does nothing while a window from this queue is still current, so repeated calls cannot
        // show two at once.
        if (m_pCurrWindow == null)
        {
            return ShowNext();
        }

        return false;
    }

    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;

        if (cmd == GlobalEventIds.EventId_NextQueueDialog)
        {
            ShowNext();
            return;
        }
    }

    public override void Update()
    {
        // Moves on once the current window reports its close as handled.
        if (m_pCurrWindow != null && m_pCurrWindow.Flag(FLAG_CLOSED_HANDLED))
        {
            ShowNext();
        }
    }
}
