/*
 * Callback objects for notifications. The base keeps an optional cookie that the receiver can read
 * back. The server-object variant passes itself to a delegate on notify and does nothing when no
 * delegate was given.
 */
using System;

public abstract class CNGSNotifyFunctor
{
    private Object m_pCookie;

    public CNGSNotifyFunctor(Object pCookie = null)
    {
        m_pCookie = pCookie;
    }

    public virtual void Dispose()
    { }

    public Object GetCookie()
    {
        return m_pCookie;
    }

    public abstract void notify();
};

public class CNGSServerObjectNotifyFunctor : CNGSNotifyFunctor
{
    public delegate void ResponseHandler(CNGSNotifyFunctor notifyFunctor);
    private CNGSServerObject m_pServerObject;
    private ResponseHandler m_pResponseHandler;

    /// <summary>
    /// The handler and the cookie are both optional.
    /// </summary>
    public CNGSServerObjectNotifyFunctor(CNGSServerObject pSrvObj,
                                     ResponseHandler pResponseHandler = null,
                                     Object pCookie = null)
        : base(pCookie)
    {
        m_pServerObject = pSrvObj;
        m_pResponseHandler = pResponseHandler;
    }

    public override void Dispose()
    { }

    public override void notify()
    {
        if (m_pResponseHandler != null)
            m_pResponseHandler(this);
    }
};
