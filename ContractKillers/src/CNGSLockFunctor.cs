/*
 * Wraps a lock-manager request. The constructor keeps the manager and handler and always creates a
 * fresh lock. When the server response arrives, it is passed to the handler together with this
 * functor, so the handler can reach the lock and its release flag.
 */
using com.zenmetor.shared;

public class CNGSLockMgrResponse
{
	public int errorCode;
	public CStrWChar errorMessage;

	public CNGSLockMgrResponse()
	{
		errorCode = 0;
		errorMessage = "";
	}
	/// <summary>
	/// Zero is the only code counted as success.
	/// </summary>
	public bool noError() { return errorCode == 0; }
	public void debugPrint() {}
};

public class CNGSLockFunctor : CNGSServerRequestFunctor
{
    public delegate void Handler(CObjectMap objectMap, CNGSLockFunctor lockFunctor);

	private CNGSLockManager m_pLockManager;
    private Handler m_pResponseHandler;

	public CNGSLock m_pLock;
	public bool m_shouldReleaseLock;

	public CNGSLockFunctor(CNGSLockManager pLockManager, Handler pResponseHandler)
	{
		m_pLockManager = pLockManager;
		m_pResponseHandler = pResponseHandler;
		m_pLock = null;
		m_shouldReleaseLock = true;

		m_pLock = new CNGSLock();
	}

	public override void Dispose()
	{
	}

    public override void requestCompleteCallback(CObjectMap pResponse)
    {
        // With no handler set, the response is dropped.
        if (m_pResponseHandler != null)
        {
            m_pResponseHandler(pResponse, this);
        }
    }
};
