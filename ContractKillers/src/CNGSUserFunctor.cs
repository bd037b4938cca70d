/*
 * Carries a server request made for a user and passes the response, with this functor, to an
 * optional handler. The caller's cookie object travels along and can be read back with GetCookie.
 */
using System;

public class CNGSUserFunctor : CNGSServerRequestFunctor
{
    public delegate void ResponseHandler(CObjectMap objectMap, CNGSUserFunctor userFunctor);

	private CNGSUser m_pUser;
	private int m_msgType;
    private ResponseHandler m_pResponseHandler;
    private object m_pCookie;
    
    public CNGSUserFunctor(CNGSUser pUser, ResponseHandler pResponseHandler = null, object pCookie = null)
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
        // The response is ignored unless both a handler and a user are present.
        if (m_pResponseHandler != null && m_pUser != null)
        {
            m_pResponseHandler(pResponse, this);
        }
    }

    public Object GetCookie()
    {
        return m_pCookie;
    }
};
