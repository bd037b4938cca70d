using System.Diagnostics;
using com.zenmetor.shared;

// base class - that will be socialnetwork specific overloaded
// just set parameters, and do not actually send it with NGS, that logic will be in
// CNGSSocialNetwork for now
public abstract class CNGSSocialMessage {

	protected object m_message;		// real message content
	
	// interface functions
	// set key : value pairs
	public abstract bool SetParam(string key, string value);
	
	// get key : value pairs
	public abstract bool GetParam(string key, ref CStrWChar value); 
	
	// return actual message
	public abstract object GetMessage();
	
	// return userId of "person" this message is targetting
	public abstract CStrWChar GetTargetUserId();
	
	//
	//
	//
	protected CNGSSocialMessage()
	{
		m_message = null;
		
	} // CNGSSocialMessage()
	
	//
	//
	//
	public virtual void Dispose()
	{
		
	} // Dispose()
		
	//
	//
	//
	public static CNGSSocialMessage CreateInstance(eSocialNetworkType socialNetwork)
	{
		CNGSSocialMessage message = null;
		
		switch (socialNetwork)
		{
		
		case eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK:
		{
			break;
		}
		
		case eSocialNetworkType.SOCIAL_NETWORK_TWITTER:
		case eSocialNetworkType.SOCIAL_NETWORK_MYSPACE:
		default:
			// Twitter, MySpace and unknown values trip the assert in debug builds and still return
			// null.
			Debug.Assert(false);

		break;
			
		}
		
		return message;
		
	} // CreateInstance()
	
} // class CNGSSocialMessage
