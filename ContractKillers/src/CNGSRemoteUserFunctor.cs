/*
 * Server request callback tied to a remote user. When the request completes, the response goes to
 * the optional handler together with this functor, so the handler can retrieve the caller's cookie
 * through GetCookie.
 */
using com.zenmetor.shared;

public class CNGSRemoteUserFunctor : CNGSServerRequestFunctor
{
    public delegate void ResponseHandler(CObjectMap objectMap, CNGSRemoteUserFunctor remoteUserFunctor);

    private CNGSRemoteUser m_pUser;

    private int m_msgType;

    private ResponseHandler m_pResponseHandler;

    private object m_pCookie;

    public CNGSRemoteUserFunctor(CNGSRemoteUser pUser, ResponseHandler pResponseHandler = null, object pCookie = null)
    {
        m_pUser = pUser;
        m_pResponseHandler = pResponseHandler;
        m_pCookie = pCookie;
    }

    public override void Dispose()
    {
    }

    public override void requestCompleteCallback(CObjectMap pResponse)
    {
        // The response is dropped when no handler or no user was supplied.
        if (m_pResponseHandler != null && m_pUser != null)
        {
            m_pResponseHandler(pResponse, this);
        }
    }

    public object GetCookie()
    {
        return m_pCookie;
    }
}
