/// <summary>
/// Adapts a request-completion callback to a delegate: requestCompleteCallback passes the response
/// and this functor to the stored Handler, and does nothing when the handler is null.
/// </summary>
public class CNGSServerRequestCompleteFunctor<T> : CNGSServerRequestFunctor
{
	public delegate void Handler(CObjectMap objectMap, CNGSServerRequestFunctor serverRequestFunctor);
			
	public CNGSServerRequestCompleteFunctor(T responseUser, Handler responseHandler)
	{
		m_responseUser = responseUser;
		m_responseHandler = responseHandler;
	}
		
	public override void Dispose()
	{
	}
	
	public override void requestCompleteCallback(CObjectMap response)
	{
		if (m_responseHandler != null)
		{
			m_responseHandler(response, this);
		}
	}
	
	T m_responseUser;
	
	Handler m_responseHandler;
}
