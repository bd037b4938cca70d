/*
 * Holds the server addresses that the network code builds its requests from. Base URLs sit in a
 * table indexed by server kind and environment, and the offer and leaderboard services each have
 * their own table of service paths. The constructor fills the tables and selects the development
 * environment. getGOfferURL and getLeaderboardURL look up the base for the current environment and
 * append a service path. setServerEnvironment and nextServerEnvironment change which environment
 * column later lookups read, setBaseURL overwrites single cells, and GetInstance creates one
 * shared instance on its first call.
 */
using System.IO.IsolatedStorage;
using System.Windows;


using com.zenmetor.shared;

public class CNGSURLMgr : CSingleton
{
	/// <summary>
	/// Key made by hashing the class name string; the constructor registers it with the CSingleton
	/// base through SetClassId.
	/// </summary>
	uint ClassId_CNGSURLMgr = CStringToKey.HashBytes("CNGSURLMGR");
	
	private string NGS_LOCAL;
	private string NGS_DEV;
	private string NGS_STAGE;
	private string NGS_PREPROD;
	private string NGS_PROD;
	
	/// <summary>
	/// Per-environment offer bases; the constructor gives all five the same value and copies them
	/// into ALL_BASE_URLS, and lookups read only that table.
	/// </summary>
	private string BASE_GOFFER_LOCAL;
	private string BASE_GOFFER_DEV;
	private string BASE_GOFFER_STAGE;
	private string BASE_GOFFER_PREPROD;
	private string BASE_GOFFER_PROD;
	
	// gOffer service urls
	// same for all environments so not necessary to maintain all 5 instances
	// doing that also in order to maintain constistency with url base management
	private string SERVICE_GOFFER_OFFERS;
	private string SERVICE_GOFFER_SELECTED;
	private string SERVICE_GOFFER_PURCHASED;
	private string SERVICE_GOFFER_REWARDED;
	private string SERVICE_GOFFER_INCENTIVE;
	private string SERVICE_GOFFER_INVITEDFRIENDS;
	
	/// <summary>
	/// Environment column that getBaseURL reads; it starts as development and changes only through
	/// setServerEnvironment and nextServerEnvironment.
	/// </summary>
	eServerEnvType currentServerEnv;
		
	// track all urls by server type
	private string[,]   ALL_BASE_URLS = new string[3, 5];

	// track service urls by service type
	private string[] GOFFER_SERVICE_URLS = new string[8];
	
	// track the leaderboard's url service types
	private string[] LEADERBOARD_SERVICE_URLS= new string[8];
	
	/// <summary>
	/// Typed as CSingleton, so GetInstance casts it back; the new modifier hides the base
	/// GetInstance, so callers of this class get a CNGSURLMgr.
	/// </summary>
	private static CSingleton mInstance = null;
	public new static CNGSURLMgr GetInstance()
	{
		if( mInstance == null )
		{
			mInstance = new CNGSURLMgr();
		}
		
		return (CNGSURLMgr)mInstance;
		
	} // GetInstance()
	
	//
	//
	//
	public CNGSURLMgr()
	{	
		SetClassId( ClassId_CNGSURLMgr );
		
		BASE_GOFFER_LOCAL	= "http://offers-stage.example:8080/gOffer/";
		BASE_GOFFER_DEV		= "http://offers-stage.example:8080/gOffer/";
		BASE_GOFFER_STAGE	= "http://offers-stage.example:8080/gOffer/";
		BASE_GOFFER_PREPROD	= "http://offers-stage.example:8080/gOffer/";
		BASE_GOFFER_PROD	= "http://offers-stage.example:8080/gOffer/";
		
		// cache base urls
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_GOFFER,(int)eServerEnvType.SERVER_ENV_LOCAL]		= BASE_GOFFER_LOCAL;
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_GOFFER,(int)eServerEnvType.SERVER_ENV_DEV]		= BASE_GOFFER_DEV;
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_GOFFER,(int)eServerEnvType.SERVER_ENV_STAGE]		= BASE_GOFFER_STAGE;
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_GOFFER,(int)eServerEnvType.SERVER_ENV_PREPROD]		= BASE_GOFFER_PREPROD;
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_GOFFER,(int)eServerEnvType.SERVER_ENV_PROD]	= BASE_GOFFER_PROD;
		
		// Leaderboard bases go straight into the table with the same value for every environment,
		// so switching environment leaves leaderboard URLs unchanged until setBaseURL replaces a
		// cell.
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_LEADERBOARD,(int)eServerEnvType.SERVER_ENV_LOCAL]		= "http://leaderboard.example/ngleaderboard/rest/";
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_LEADERBOARD,(int)eServerEnvType.SERVER_ENV_DEV]		= "http://leaderboard.example/ngleaderboard/rest/";
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_LEADERBOARD,(int)eServerEnvType.SERVER_ENV_STAGE]		= "http://leaderboard.example/ngleaderboard/rest/";
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_LEADERBOARD,(int)eServerEnvType.SERVER_ENV_PREPROD]	= "http://leaderboard.example/ngleaderboard/rest/";
		ALL_BASE_URLS[(int)eServerBaseURLType.SERVER_BASEURL_LEADERBOARD,(int)eServerEnvType.SERVER_ENV_PROD]	= "http://leaderboard.example/ngleaderboard/rest/";
	
		// default to development server
		currentServerEnv = eServerEnvType.SERVER_ENV_DEV;
		
		// setup gOffer urls
		SERVICE_GOFFER_OFFERS		= "resources/offer/v1/sourcegameoffers";
		SERVICE_GOFFER_SELECTED		= "resources/offer/v1/offerselected";
		SERVICE_GOFFER_PURCHASED	= "resources/offer/v1/offerpurchased";
		SERVICE_GOFFER_REWARDED		= "resources/offer/v1/offerrewarded";
		SERVICE_GOFFER_INCENTIVE	= "resources/offer/v1/incentive";
		SERVICE_GOFFER_INVITEDFRIENDS = "resources/offer/v1/invitedfriendsforgame";
		
		// Service paths have no leading slash and the offer bases end in one, so the plain
		// concatenation in getGOfferURL joins them correctly; the array has eight slots and eight
		// are assigned here.
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_OFFERS]		= SERVICE_GOFFER_OFFERS;
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_SELECTED]	= SERVICE_GOFFER_SELECTED;
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_PURCHASED]	= SERVICE_GOFFER_PURCHASED;
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_REWARDED]	= SERVICE_GOFFER_REWARDED;
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_INCENTIVE]		= SERVICE_GOFFER_INCENTIVE;
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_ALLNETWORKS]			= "resources/offer/v1/offernetworks";
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_NETWORKSFORGAME]	= "resources/offer/v1/sourcegameoffernetworks";
		GOFFER_SERVICE_URLS[(int)eGOfferServiceType.GOFFER_SERVICE_INVITEDFRIENDS] = SERVICE_GOFFER_INVITEDFRIENDS;
		
		// getLeaderboardURL appends one of these paths to the leaderboard base, e.g.
		// LEADERBOARD_SERVICE_GETRANK gives the base followed by the getrank path.
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_GETRANK]			= "leaderboard/v1/getrank";
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_GETFRIENDSRANKS]	= "leaderboard/v1/getfriendsranks";
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_UPDATESCORE]		= "leaderboard/v1/updatescore";
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_REPLACESCORE]		= "leaderboard/v1/replacescore";
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_LISTRANKS]		= "leaderboard/v1/listranks";
		LEADERBOARD_SERVICE_URLS[(int)eLeaderboardServiceType.LEADERBOARD_SERVICE_LASTSCOREUPDATE]	= "leaderboard/v1/lastscoreupdate";
		
		debugPrint();
		
	} // CNGSURLMgr()
	
	//
	//
	//
	public virtual void Dispose()
	{
		// nothing to clean up or delete - since added so far, but leave the function for safety
		
	} // Dispose()
	
	//
	//
	//
	public void setServerEnvironment(eServerEnvType serverEnv)
	{
		// Later lookups read the column for this environment; its int value must be below the
		// table's second dimension of 5, or getBaseURL throws IndexOutOfRangeException.
		currentServerEnv = serverEnv;
		
	} // setServerEnvironment()
	
	//
	//
	//
	public void nextServerEnvironment()
	{	
		// Steps to the next enum value and wraps with modulo SERVER_ENV_COUNT, so the value just
		// below the count moves back to index 0.
		currentServerEnv = (eServerEnvType)(((int)currentServerEnv+1)%(int)eServerEnvType.SERVER_ENV_COUNT);
		
	} // nextServerEnvironment()
	
	//
	//
	//
	public CStrChar getBaseURL(eServerBaseURLType serverType)
	{
		// return loaded gofferURLS[]
		CStrChar ret = (CStrChar)(ALL_BASE_URLS[(int)serverType,(int)currentServerEnv]);
		return ret;
	
	} // getBaseURL()
	
	//
	//
	//
	public CStrChar getGOfferURL(eGOfferServiceType serviceType)
	{
		// Starts from the offer base for the current environment; no separator is inserted before
		// the service path, so a base given to setBaseURL needs its own trailing slash.
		CStrChar ret = getBaseURL(eServerBaseURLType.SERVER_BASEURL_GOFFER);	
		ret += (CStrChar)GOFFER_SERVICE_URLS[(int)serviceType];
		
		return ret;
		
	} // getGOfferURL()
	
	//
	//
	//
	public void setBaseURL(eServerBaseURLType serverType, string url)
	{
		// do for current environment only
		setBaseURL(serverType,currentServerEnv,url);
		
	} // setBaseURL()
	
	//
	//
	//
	public void setBaseURL(eServerBaseURLType serverType, eServerEnvType serverEnv, string url)
	{
		// track the base urls
		ALL_BASE_URLS[(int)serverType,(int)serverEnv] = url;
		
	} // setBaseURL()
	
	//
	//
	//
	public void debugPrint()
	{
		
	} // debugPrint()
	
	//
	//
	//
	public CStrChar getLeaderboardURL(eLeaderboardServiceType serviceType)
	{
		// Same pattern as getGOfferURL with the leaderboard base: the current environment's base
		// plus the service path, with no separator added.
		CStrChar ret = getBaseURL(eServerBaseURLType.SERVER_BASEURL_LEADERBOARD);
		ret += (CStrChar)LEADERBOARD_SERVICE_URLS[(int)serviceType];
		
		return ret;
		
	} // getLeaderboardURL()
	
} // CNGSURLMgr
