/*
 * Receives a server request's completion and forwards the response, together with itself, to the
 * CFriendsManager handler chosen at construction. That lets the handler read state stored on the
 * functor; with no handler, the response is dropped.
 */
using com.zenmetor.shared;

public class FriendsManagerFunctor : CNGSServerRequestFunctor
{
    /// <summary>
    /// Filled by the sender before the request and read back by the response handler.
    /// </summary>
    public CVector<eSocialNetworkType> m_socialNetworks = new CVector<eSocialNetworkType>();
    public CNGSUserCredentials m_userCredentials = new CNGSUserCredentials();

    public delegate void ResponseHandler(CObjectMap objectMap, FriendsManagerFunctor friendsManagerFunctor);

    private CFriendsManager m_pFriendsManager;
    private ResponseHandler m_pResponseHandler;

    public FriendsManagerFunctor(CFriendsManager pFriendsManager, ResponseHandler pResponseHandler)
    {
        m_pFriendsManager = pFriendsManager;
        m_pResponseHandler = pResponseHandler;
    }

    public override void Dispose()
    {
    }

    public override void requestCompleteCallback(CObjectMap pResponse)
    {
        if (m_pResponseHandler != null)
            m_pResponseHandler(pResponse, this);
    }
}
