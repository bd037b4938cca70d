/*
 * Holds the values of one offer incentive as public fields that callers set directly. The default
 * constructor sets quantity, gameRewardedId and offerCategoryId to 0, incentiveCount to 1 and
 * offerCategoryName to an empty string. The copy constructor fills every field from another
 * instance through copy.
 */
using com.zenmetor.shared;

/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////
// this data object actually does the incentivizing
public class CDataIncentive
{
	// every incentive has the following: 

	// number of offer points quantities to be rewarded (must be > 0)
	public int quantity;		//		PhysUi.OFFERPAGE_POINTS_QUANTITY	""

	// unit of measurement; standard is offerpoints though not required (must not be empty)
	public CStrWChar unitOfMeasurement;	// Save this for future key handling.	PhysUi.OFFERPAGE_POINTS_MEASUREMENT	"offerpoints" or "offerPoints"

	// the ID of the game that the player wants to get incentive Points for progression to another game
	public int gameRewardedId;		//		PhysUi.OFFERPAGE_POINTS_GAMEID	""	

	// the name of the game holding the offer
	public CStrWChar offeredGameName;		//		PhysUi.OFFERPAGE_POINTS_GAMENAME	""

	// is there more than one incentive associated with this offer? (default is true)
	public int incentiveCount;	//		PhysUi.OFFERPAGE_POINTS_COUNT	"1"

	// which SN friend is getting gifted?
	public CStrWChar invitedFriendIdentifier;	//		PhysUi.OFFERPAGE_POINTS_SNUSERID	""

	// type of SN the friend belongs to
	public int snType; //		PhysUi.OFFERPAGE_POINTS_SNACCOUNTTYPE	""

	// OPTIONAL; if offerCategoryId is 0, touching the incentive button by the player does nothing
	public int offerCategoryId;	//	ILink type: IDMapperData - strategyId

	// OPTIONAL; name used when displaying the button name to the game player
	public CStrWChar offerCategoryName;		//		PhysUi.OFFERPAGE_CATEGORY_NAME	""

	/// <summary>
	/// unitOfMeasurement, offeredGameName and invitedFriendIdentifier stay null, and snType keeps
	/// the int default 0, so offerCategoryName is the only non-null string on a default instance.
	/// </summary>
	public CDataIncentive()
	{
		quantity = gameRewardedId = 0;
		incentiveCount = 1;
		offerCategoryId = 0;
		offerCategoryName = (CStrWChar)"";
	}

	public CDataIncentive(CDataIncentive incentive)
	{
		// A null source throws NullReferenceException on the first field read in copy.
		copy(incentive);
	}

	/// <summary>
	/// Assigns all nine fields one by one; a field added to the class must also be added here, or
	/// copies keep its default value.
	/// </summary>
	private void copy(CDataIncentive incentive)
	{
		quantity = incentive.quantity;
		gameRewardedId = incentive.gameRewardedId;
		unitOfMeasurement = incentive.unitOfMeasurement;
		offeredGameName = incentive.offeredGameName;
		incentiveCount = incentive.incentiveCount;
		invitedFriendIdentifier = incentive.invitedFriendIdentifier;
		snType = incentive.snType;
		offerCategoryId = incentive.offerCategoryId;
		offerCategoryName = incentive.offerCategoryName;
	}

	public void debugPrint()
	{
	}
}
