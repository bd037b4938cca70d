/*
 * Carries a server request's completion back to a CNGSTime handler, passing the response and the
 * functor itself so the handler can read the cookie. CNGSTime uses a non-null cookie to mark a
 * version check.
 */
using System;
using com.zenmetor.shared;

public class CNGSTimeFunctor : CNGSServerRequestFunctor
{
	public delegate void Handler( CObjectMap map, CNGSTimeFunctor functor );
	private CNGSTime						m_pTime;
	private Handler							m_pResponseHandler;
	private object 							m_pCookie;
	
	public CNGSTimeFunctor( CNGSTime pTime, Handler pResponseHandler = null, Object pCookie = null )
	{
		m_pTime = pTime;
		m_pResponseHandler = pResponseHandler;
		m_pCookie = pCookie;
	}

	public override void Dispose()
	{
	}
	
	public override void requestCompleteCallback( CObjectMap pResponse )
	{
		// Without a handler, the completed response is dropped.
		if( m_pResponseHandler != null )
		{
			m_pResponseHandler(pResponse, this);
		}
	}
	public Object GetCookie()
	{
		return m_pCookie;
	}
}
