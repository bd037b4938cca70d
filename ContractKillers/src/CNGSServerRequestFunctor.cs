/// <summary>
/// Receives one server request's outcome. Subclasses implement requestCompleteCallback, which by
/// default is also called with null on timeout or cancel after CNGSServerRequest sets the error
/// code, so a null response means failure.
/// </summary>
public abstract class CNGSServerRequestFunctor
{
	public CNGSServerRequestFunctor()
	{
		m_errorCode = 0;
	}

	public abstract void requestCompleteCallback(CObjectMap pResponse);

	public virtual void Dispose()
	{
	}

	public int getErrorCode()
	{
		return m_errorCode;
	}

	public void setErrorCode(int error)
	{
		m_errorCode = error;
	}

	public virtual void requestTimeoutCallback(CObjectMap pRequest)
	{
		this.requestCompleteCallback(null);
	}

	public virtual void requestCancelledCallback(CObjectMap pRequest)
	{
		this.requestCompleteCallback(null);
	}

	protected int m_errorCode;
}
