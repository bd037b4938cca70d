/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

public class CNGSJSONDataRequestFunctor : CNGSServerRequestFunctor
{
	/// <summary>
	/// The handler is optional; with none, the char[] callback does nothing.
	/// </summary>
	public CNGSJSONDataRequestFunctor(CNGSJSONData pCNGSJSONData, JSONHandler pResponseHandler = null)
	{
		m_pCNGSJSONData = pCNGSJSONData;
		m_pResponseHandler = pResponseHandler;
	}
	
	public override void Dispose()
	{
	}
	
	/// <summary>
	/// Called by CNGSJSONData.HandleUpdate with the copied reply, which it forwards unchanged to
	/// the handler.
	/// </summary>
	public virtual void requestCompleteCallback(char[] pContentData, int sizeOfData, bool notModified )
	{
		if (m_pResponseHandler != null)
		{
			m_pResponseHandler(pContentData, sizeOfData, notModified);
		}
	}

	/// <summary>
	/// Empty: JSON data replies arrive only through the char[] overload.
	/// </summary>
	public override void requestCompleteCallback(CObjectMap pResponse)
	{
	}

	private CNGSJSONData m_pCNGSJSONData;
	private JSONHandler m_pResponseHandler;
	public delegate void JSONHandler(char[] pContentData, int sizeOfData, bool notModified);
}
