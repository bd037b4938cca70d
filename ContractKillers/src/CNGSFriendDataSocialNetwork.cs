/*
 * Maps a social network enum value to its display name through a constant string table, and holds
 * that network's friend operations so they can be printed one after another for debugging.
 */
using com.zenmetor.shared;

public class CNGSFriendDataSocialNetwork
{
	public eSocialNetworkType socialNetwork;
	public CVector<CNGSFriendDataOperation> friendOperations;
	
	// **********************
	// ***** public *****
	// **********************
	
	//
	//
	//
	public CStrWChar getSocialNetworkName()
	{
		return getSocialNetworkNameFor(socialNetwork);
		
	} // getSocialNetworkName()
	
	//
	//
	//
	public static CStrWChar getSocialNetworkNameFor(eSocialNetworkType socialNet)
	{
		// Values outside NONE..COUNT, exclusive, yield an empty name rather than an index error.
		CStrWChar result = new CStrWChar("");

		if(socialNet > eSocialNetworkType.SOCIAL_NETWORK_UNDEFINED && socialNet < eSocialNetworkType.SOCIAL_NETWORK_COUNT)
		{ 
			// The enum's integer value indexes the string table directly, so the table must follow
			// the enum's order.
			result = new CStrWChar(CNGSConst.SocialNetworkTypeStrings[(int)socialNet]);
		}
		return result;
		
	} // getSocialNetworkNameFor()
	
	//
	//
	//
	public void debugPrint()
	{
		// friendOperations must be assigned before this runs.
		for( int i=0; i<friendOperations.Size(); ++i )
		{
			friendOperations[i].debugPrint();
		}
		
	} // debugPrint()
	
} // CNGSFriendDataSocialNetwork
