/*
 * Declares an offer record whose item ID starts at -1, and an HTTP transport that maps transport
 * status to SwpError codes.
 */
using com.zenmetor.shared;

class COffer
{
	public int offerType;
	public int offerItemId;
	public int offerCategoryId;	
		
	public COffer()
	{
		offerType = 0;
		offerItemId = -1;
		offerCategoryId = 0;
	}
}

public class CHttpTransport_gServe : CHttpTransport
{
	public CHttpTransport_gServe()
	{
	}

	// The gServe client reads a finished request as SWPHTTPTRANSPORT_RESPONSE.
	public new SwpError GetStatus(out int responseCode)
	{
		// IO_STATUS_DONE becomes SWPHTTPTRANSPORT_RESPONSE and every other status becomes SWP_OK;
		// because the method is declared with new, a call through a CHttpTransport reference still
		// reaches the base version.
		return base.GetStatus(out responseCode) == EIoStatus.IO_STATUS_DONE ? SwpError.SWPHTTPTRANSPORT_RESPONSE : SwpError.SWP_OK;
	}
}
