/*
 * Request bodies for offer, reward and incentive calls are built here as object maps. Each
 * concrete class overrides generateJSON, which starts a fresh map and lets generateBaseJSON add
 * the local user's client id as senderIdentifier before adding its own fields. Classes that extend
 * another offer class call base.generateJSON first and append to its result. Callers set the
 * public fields before calling generateJSON.
 */
using com.zenmetor.shared;

public abstract class COfferDataBase
{
	public abstract CObjectMapObject generateJSON();

	public COfferDataBase() {}

	public virtual void Dispose() { }
	
	protected void generateBaseJSON(CObjectMapObject offerRequestObject)
	{
        CNGSLocalUser navClient = CNGS.GetInstance().GetLocalUser();

        // The client id is sent as its decimal string form, not as an integer entry.
        offerRequestObject.addEntry(new CStrWChar("senderIdentifier"), new CObjectMapString(new CStrWChar(navClient.GetClientID().ToString())));
	}
}

public class COfferDataDefault : COfferDataBase
{
	public COfferDataDefault() { }
	
	public override void Dispose() { }

	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject offerRequestObject = new CObjectMapObject();
		generateBaseJSON(offerRequestObject);
		return offerRequestObject;
	}
}

public class COfferDataGetOffers : COfferDataBase
{
	public COfferDataGetOffers() { }
	
	public override void Dispose() { }

	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject offerRequestObject = new CObjectMapObject();
		generateBaseJSON(offerRequestObject);

		// The screen size is read when the body is built, so it reflects the current values from
		// App.DGH().
		int screenWidth = App.DGH().GetScreenWidth();
		int screenHeight = App.DGH().GetScreenHeight();

		offerRequestObject.addEntry(new CStrWChar("screenWidth"), new CObjectMapInt(screenWidth));
		offerRequestObject.addEntry(new CStrWChar("screenHeight"), new CObjectMapInt(screenHeight));

		return offerRequestObject;
	}
}

public class COfferDataSetPurchased : COfferDataBase
{
	public int offerItemId;
	public int offerCategoryId;
		
	public COfferDataSetPurchased()
	{
		// offerCategoryId starts at -1, while offerItemId keeps the int default of 0 until a
		// caller sets it.
		offerCategoryId = -1;
	}
	
	public override void Dispose() { }

	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject offerRequestObject = new CObjectMapObject();
		generateBaseJSON(offerRequestObject);

		offerRequestObject.addEntry(new CStrWChar("offerCategoryId"), new CObjectMapInt(offerCategoryId));
		offerRequestObject.addEntry(new CStrWChar("offerItemId"), new CObjectMapInt(offerItemId));

		return offerRequestObject;
	}
}

public class COfferDataSetPurchasedInstall : COfferDataSetPurchased
{
	public int snType;
	public CStrWChar snID;
	public COfferDataSetPurchasedInstall()
	{
		snType = -1;
		snID = "";
	}
	
	public override void Dispose() { }
	
	public override CObjectMapObject generateJSON()
	{
		// The category and item fields come first, then the social network type and user id;
		// snType stays -1 and snID stays empty unless they are set.
		CObjectMapObject offerRequestObject = base.generateJSON();
		
		offerRequestObject.addEntry(new CStrWChar("socialNetworkTypeId"), new CObjectMapInt(snType));
		offerRequestObject.addEntry(new CStrWChar("socialNetworkUserId"), new CObjectMapString(snID));
		return offerRequestObject;
	}
}

public class COfferDataSetInvitedFriends : COfferDataBase
{
	public int offerItemId;
	public int friendStartIndex;
	public int friendEndIndex;
	public CVector<int> snTypes;
	
	public COfferDataSetInvitedFriends()
	{
		offerItemId = -1;
		friendStartIndex = 0;
		// By default the request covers friend indices 0 through 1000.
		friendEndIndex = 1000;
	}
	
	public override void Dispose() { }

	public override CObjectMapObject generateJSON()
	{
        CObjectMapObject offerRequestObject = new CObjectMapObject();
        generateBaseJSON(offerRequestObject);
		
		CObjectMapArray pSNTypeArray = new CObjectMapArray();
		// snTypes is read without a null check, so it has to be assigned first; each type is sent
		// as a string, for example 3 becomes "3".
		for(int i = 0; i < snTypes.Size(); ++i)
		{
			pSNTypeArray.addElement(new CObjectMapString(new CStrWChar(snTypes.ElementAt(i).ToString())));
		}
		offerRequestObject.addEntry(new CStrWChar("socialNetworkTypeIds"), pSNTypeArray);
		offerRequestObject.addEntry(new CStrWChar("friendStartIndex"), new CObjectMapInt(friendStartIndex));
		offerRequestObject.addEntry(new CStrWChar("friendEndIndex"), new CObjectMapInt(friendEndIndex));
		offerRequestObject.addEntry(new CStrWChar("offerItemId"), new CObjectMapInt(offerItemId));

		return offerRequestObject;
	}
}

public class COfferDataSetSelected : COfferDataBase
{
	public int offerItemId;
	public int sourceGameId;
	public int offerType;
	
	public COfferDataSetSelected()
	{
		offerItemId = -1;
		sourceGameId = -1;		
	}
	
	public override void Dispose() { }
	
	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject offerRequestObject = new CObjectMapObject();
		generateBaseJSON(offerRequestObject);
		
		offerRequestObject.addEntry(new CStrWChar("featureType"), new CObjectMapInt(offerType));
		offerRequestObject.addEntry(new CStrWChar("offerItemId"), new CObjectMapInt(offerItemId));
        offerRequestObject.addEntry(new CStrWChar("sourceGameId"), new CObjectMapInt(sourceGameId));

		return offerRequestObject;
	}	
}

public class CInviteOfferDataSetSelected : COfferDataSetSelected
{
	/// <summary>
	/// Seven invitee lists indexed by social network type; addInvitee and generateJSON use the type
	/// directly as the index, so it has to be 0 to 6.
	/// </summary>
	public CFriendInviteeList [] invitees = new CFriendInviteeList[7];
	
	public CInviteOfferDataSetSelected()
	{
		
	}
	
	public override void Dispose() { }

	public void resetInvitees()
	{
		for(int i = 0; i < 7; ++i)
		{
			invitees[i].Clear();
		}
	}

	public void addInvitee(int snType, CStrWChar inviteeName)
	{
		CStrWChar newName = new CStrWChar(inviteeName);
		invitees[snType].Add(newName);
	}
	
	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject offerRequestObject = base.generateJSON();

		for(int type = 0; type < 7; ++type)
		{
			int numInviteesOfType = 0;
			CObjectMapArray friendIdArray = new CObjectMapArray();

			for(CLinkListNode node = invitees[type].list.GetHead(); node != null; node = node.GetNext())
			{
				CStrWChar invitee = (CStrWChar)(object) node.GetData();
				// Null names are skipped and not counted, so a type that holds only null names
				// adds nothing to the body.
				if((CStrChar)invitee != null)
				{
					friendIdArray.addElement(new CObjectMapString(invitee));
					++numInviteesOfType;
				}
			}

			// Only include these values if valid friend Ids were included
			if(numInviteesOfType > 0)
			{
				// Each type with at least one name yields an object holding the type number and
				// its id array.
				CObjectMapObject invitedPerType = new CObjectMapObject();
				invitedPerType.addEntry(new CStrWChar("socialNetworkTypeId"), new CObjectMapInt(type));
				invitedPerType.addEntry(new CStrWChar("friendIds"), friendIdArray);

				offerRequestObject.addEntry(new CStrWChar("friendsPerSocialNetworkType"), invitedPerType);
			}
		}
		return offerRequestObject;
	}
}

// Incentives
public class COfferDataGetIncentives : COfferDataBase
{
	public int snType;

	public COfferDataGetIncentives()
	{
		snType = -1;
		
	}

	public override void Dispose() 
	{
		// Resets snType to its constructor default of -1.
		snType = -1;
	}
	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject incentivesRequestObject = new CObjectMapObject();
		generateBaseJSON(incentivesRequestObject);
		incentivesRequestObject.addEntry(new CStrWChar("socialNetworkTypeId"), new CObjectMapInt(snType));
		return incentivesRequestObject;
	}
}

public class COfferDataSetRewarded : COfferDataBase
{
	public CVector<uint> userGameRewardIds;

	public COfferDataSetRewarded() {	}

	public override void Dispose() { }

	public override CObjectMapObject generateJSON()
	{
		CObjectMapObject rewardRequestObject = new CObjectMapObject();
		generateBaseJSON(rewardRequestObject);

		CObjectMapArray gameRewardArray = new CObjectMapArray();
		// userGameRewardIds has to be assigned before this call; each reward id is sent as a
		// decimal string, for example 42 becomes "42".
		for(uint i = 0; i < userGameRewardIds.Size(); ++i)
		{
			gameRewardArray.addElement(new CObjectMapString(new CStrWChar(userGameRewardIds[i].ToString())));
		}

		rewardRequestObject.addEntry(new CStrWChar("userGameRewardIds"), gameRewardArray);
		return rewardRequestObject;
	}
}
