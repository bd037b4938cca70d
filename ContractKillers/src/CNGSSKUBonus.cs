using System;
using com.zenmetor.shared;
using System.IO;
using System.Security.Cryptography;
using System.Linq;

/// <summary>
/// Server-request functor for the bonus check; passes the response and itself to the handler.
/// </summary>
public class CNGSSKUBonusFunctor : CNGSServerRequestFunctor
{
public delegate void ResponseHandler(CObjectMap objectMap, CNGSSKUBonusFunctor skuBonusFunctor);

private CNGSSKUBonus m_pSKUBonus;
private ResponseHandler m_pResponseHandler;
private Object	m_pCookie;


	public CNGSSKUBonusFunctor( CNGSSKUBonus pSKUBonus, ResponseHandler pResponseHandler = null, Object pCookie = null )
	{
		m_pSKUBonus = pSKUBonus;
		m_pResponseHandler = pResponseHandler;
		m_pCookie = pCookie;
	}
	
	public override void requestCompleteCallback(CObjectMap pResponse)
	{
		if (m_pResponseHandler != null)
		{
			m_pResponseHandler(pResponse, this);
        }
	}
	
	public Object GetCookie()
	{
		return m_pCookie;
	}

    public override void Dispose()
    {

    }
}


/// <summary>
/// Decides once per user and device whether the cross-edition bonus is due. The result is kept in a
/// one-byte local file and as a server attribute, and the file is checked first to avoid a round
/// trip.
/// </summary>
public class CNGSSKUBonus : CNGSServerObject
{
    /// <summary>
    /// Fixed size of the local record; the status byte sits at offset 0 and the rest is zero.
    /// </summary>
    public const int SERIALIZED_DATA_MAX   = 64;   // Max size of bonus reporting data block.
    public const String SKU_BONUS_FILENAME = "skubonus.dat";   
    
    private eSKUBonusCheckStatus m_executionStatus;
    private bool m_bonusWasAwardedDuringCheck;

    // Member that stores the credentials. The caller of SKUBonusCheck() will pass one of
    // three totally different object instances referring to the same user. Avoid dangling refs.
    //
    private CNGSUserCredentials m_userCredentials = new CNGSUserCredentials();

	public CNGSSKUBonus()
	{
		m_bonusWasAwardedDuringCheck = false;
		setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_NOT_STARTED);
	}
	
    // ****************************************************************************
    // Description: This function implements the SKU bonuse logic.  
    //                  First, check the local file for the SKU status to see if this user/device has been recorded on the server
    //                  If the info in the file is not decisive, (ie. the state of affairs is not equal to eSKUBonusRecordedStatus.SKURECORDED_LOCAL_AND_SERVER)
    //                      then ask the GameServer for the informantion and finish by recording the information in the file.
    //
    //
	public void SKUBonusCheck( CNGSUserCredentials userCredentials)
	{
        m_userCredentials.CopyCredentials(userCredentials);
        setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_RUNNING);

        eSKUBonusRecordedStatus currentState = skuBonusGetLocalRecordedStatus();

		switch( currentState )
		{
		case eSKUBonusRecordedStatus.SKURECORDED_LOCAL_AND_SERVER: // Local status is definitive.  Do nothing else.
			AwardSKUBonusInGame(false);
			setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED);
			return;
		case eSKUBonusRecordedStatus.SKURECORDED_LOCAL_ONLY:   // Local file was locked or not updated lat exec, need to check server.
			if (m_userCredentials.isValid() && CNGS.GetInstance().GetLocalUser().isValid())
			{
                skuBonusSetRecordedOnServer();
            }
			else
			{
				AwardSKUBonusInGame(false);
				setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED);
			}
			return;
		// A status value outside the known cases leaves the check RUNNING forever.
		case eSKUBonusRecordedStatus.SKURECORDED_NONE:         // No file.  Check against server.
            if (m_userCredentials.isValid() && CNGS.GetInstance().GetLocalUser().isValid())
            {
                skuBonusIsRecordedOnServer();
            }
            else   // Do not award a bonus, but don't record at all either.
            {
                AwardSKUBonusInGame(false);
                setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED);
            }
			break;
		}
	}
	
	// Awards the actual SKU bonus, with a message depending on whether it is for the first use of this SKU or not.
	//
	public virtual void AwardSKUBonusInGame( bool awardBonus )
	{
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
		
		m_bonusWasAwardedDuringCheck = awardBonus;
        CStrWChar CROSS_MODE_BONUS_MSG = new CStrWChar("default bonus message");
        CVector<CNGSAttribute> vecItemAttributesPtrs = new CVector<CNGSAttribute>();
		
		if( m_bonusWasAwardedDuringCheck )
		{
            CStrWChar strWeaponSetType = "";
            localUser.GetSKUBonusItems(strWeaponSetType, vecItemAttributesPtrs);
            if (0 == vecItemAttributesPtrs.Size() )
			{
				m_bonusWasAwardedDuringCheck = false;   // Config settings for the cross mode bonus could not be found!!
			}
		}

		// The bonus message is the fixed default text and the local client id is the target.
		localUser.HandleBonusMessage(m_bonusWasAwardedDuringCheck, 51,
                                     CROSS_MODE_BONUS_MSG, vecItemAttributesPtrs,
                                     localUser.GetClientID());
	}
	
	// SKU bonus is only valid for a single USERID/DEVICEID combination.  This function composes the proper attribute
	// name by composing the three required elements.
	//
	public CStrWChar getSKUBonusAttrName()
	{
		ICCore coreInstance = ICCore.GetInstance();
        CStrWChar strAttrBase = "skubonus";   // static attribute name root.  Part of a dot-free attribute name.
        CStrWChar strRomDevId = ICCore.GetDeviceIdentifier();  // Device's rom id
        CStrWChar strDevIdTag = "";      // Device rom dependent identification tag from U.S. tester.  Not used in G.
        
        CStrWChar strAttributeName = strAttrBase + "_" + strRomDevId + "_" + strDevIdTag;
        CNGSUtil.WStrToCStr(strAttributeName);
        return strAttributeName;
	}
	
	// If we believe this point is being reached, then no possible instance of the file data determined that the
	// bonus was awarded or SKU recorded for the particular user/device ID combination.  Now find out if there is
	// a record of this awarding specific for the credentials passed to the SKUBonsCheck() operation.  If there is
	// no such record, award the bonus according to this guy getting the SKU first, if yes, do not award according
	// to this guy getting the bonus acros SKU second or later.
	//
	private void skuBonusIsRecordedOnServer()
	{
		CAttributeManager attributeManager = CAttributeManager.GetInstance();
        AddReadRequestOutstanding();
        // Request the attribute from the server.
        CNGSSKUBonusFunctor pFunctor = new CNGSSKUBonusFunctor(this, handleSKUBonusCheckResponse);
        var strAttrName = getSKUBonusAttrName();
        attributeManager.attributeExists(ref strAttrName, pFunctor, true);
	}
	
	public void handleSKUBonusCheckResponse(CObjectMap pResponseMessage, CNGSSKUBonusFunctor pFunctor)
	{
		CAttributeManager attributeManager = CAttributeManager.GetInstance();
		CompleteReadRequestOutstanding();
        if (WasErrorInResponse(pResponseMessage, pFunctor, "handleSKUBonusCheckResponse") == 0)
		{
            var strAttrName = getSKUBonusAttrName();
            CNGSAttribute pAttribute = null; // Return attribute through this pointer, if possible.

            CHash hashMap = new CHash(); // Capacities of 10,10.  No need for more checking here.
			hashMap.Init(10,10,true);
			attributeManager.extractAttributeValuesAsHashMap(pResponseMessage, pFunctor, hashMap);

            var cStrName = CNGSUtil.WStrToCStr(strAttrName);
            // The attribute's presence alone decides; its value is never read.
            if (!hashMap.Find(cStrName.ToString(), ref pAttribute)) // No bonus recorded for this user/device combination!!!
            {
				// The local-only record is written before the bonus and the server write. If the
				// server write fails, the next run retries the server write instead of awarding
				// again.
				skuBonusSetRecordedInFile(eSKUBonusRecordedStatus.SKURECORDED_LOCAL_ONLY);

				AwardSKUBonusInGame(true);
                skuBonusSetRecordedOnServer();
				return;
			}
            else   // The bonus was already recorded for this user/device combination, so it is not awarded again.
            {
                skuBonusSetRecordedInFile(eSKUBonusRecordedStatus.SKURECORDED_LOCAL_AND_SERVER);
				AwardSKUBonusInGame(false);
				setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED);
			}
		}
        else  // If there is a network or server error, we wil record it locally, expecting that this will
              // be used as the definite local record and awarding the bonus.  All future requests will never
              // be granted the bonus.
        {
            // On a server error, a device with no file still gets the bonus once and records it
            // locally. Later runs then go through the local-only path and never re-award.
            if (skuBonusGetLocalRecordedStatus() == eSKUBonusRecordedStatus.SKURECORDED_NONE) // If there was actually no file, this SKU not recorded.
            {                                                                                 // Need to record the local SKU information
                skuBonusSetRecordedInFile(eSKUBonusRecordedStatus.SKURECORDED_LOCAL_ONLY);
                AwardSKUBonusInGame(true);
            }
            else // If, for some reason the local info was correct, but we didn't get a new file yet, the user doesn't need to get the SKU bonus now.
            {
                AwardSKUBonusInGame(false);
            }

            setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED); // Network communication failure is not fatal to proceeding with the game.
		}
	}
	
	/// <summary>
	/// Records the attribute with value EXISTS under the stored credentials. Its response decides
	/// whether the file becomes local-and-server or stays local-only.
	/// </summary>
	private void skuBonusSetRecordedOnServer()
	{
		CAttributeManager attributeManager = CAttributeManager.GetInstance();
        var strAttrName    = getSKUBonusAttrName();
		CVector<CNGSAttribute> vecAttributePointers = new CVector<CNGSAttribute>();
        const int EXISTS = 0, USERID = 900;


        var pAttribute = new CNGSAttribute(strAttrName, EXISTS, USERID);
        vecAttributePointers.Add(pAttribute);
        AddWriteRequestOutstanding();
		CNGSSKUBonusFunctor pFunctor = new CNGSSKUBonusFunctor(this, handleSKUBonusRecordedResponse);
 		attributeManager.saveDataToServer(vecAttributePointers, pFunctor, m_userCredentials, false);
	}
	
	public void handleSKUBonusRecordedResponse(CObjectMap pResponseMessage, CNGSSKUBonusFunctor pFunctor)
	{
		CompleteWriteRequestOutstanding();
        if (WasErrorInResponse(pResponseMessage, pFunctor, "handleSKUBonusAwardedResponse") == 0)
		{
			skuBonusSetRecordedInFile(eSKUBonusRecordedStatus.SKURECORDED_LOCAL_AND_SERVER);
		}
		else
		{
				// A failed server write keeps local-only, so the next check tries the server write
				// again.
				skuBonusSetRecordedInFile(eSKUBonusRecordedStatus.SKURECORDED_LOCAL_ONLY);
		}
		setExecutionStatus(eSKUBonusCheckStatus.SKUCHECK_FINISHED);
	}
	
	// skuBonusSetRecordedInFile() returns true if successful, false otherwise.  There is no "error code" other
	// than success/failure of operation.
	// Code in skuBonusGetLocalRecordedStatus() needs to match
	//
	private bool skuBonusSetRecordedInFile(eSKUBonusRecordedStatus awardedStatus)
	{
		bool returnValue = false;
        var cDataFileContent = new byte[SERIALIZED_DATA_MAX]; // Data struct created dynamically for ease in passing to the  write function.
        var cWideSkuBonus = new CStrWChar(SKU_BONUS_FILENAME);
		CArrayOutputStream outputStream = new CArrayOutputStream();
		if( outputStream.Open(cDataFileContent, SERIALIZED_DATA_MAX) )
		{
            outputStream.WriteUInt8((byte)awardedStatus);
            returnValue = CFileUtil.WriteApplicationDataFile(cWideSkuBonus.ToString(), cDataFileContent, SERIALIZED_DATA_MAX);
			outputStream.Close();
		}
		return returnValue;
	}
	
	// Returns the state of the local file, or "eSKUBonusRecordedStatus.SKURECORDED_NONE" if no file found.
	// File read failure means no recorded status and should inspire server querying, either to set or read
	// the current server serialized status.
	//
	private eSKUBonusRecordedStatus skuBonusGetLocalRecordedStatus()
	{
        var skuBonusStatus = eSKUBonusRecordedStatus.SKURECORDED_NONE;
        var cDataFileContent = new byte[SERIALIZED_DATA_MAX]; 
        var cWideSkuBonus = new CStrWChar(SKU_BONUS_FILENAME);
        
		if( CFileUtil.ReadApplicationDataFile( cWideSkuBonus.ToString(), cDataFileContent, SERIALIZED_DATA_MAX ) )
		{
            CArrayInputStream inputStream = new CArrayInputStream();
			if( inputStream.Open(cDataFileContent, SERIALIZED_DATA_MAX) )
			{
				skuBonusStatus = (eSKUBonusRecordedStatus)inputStream.ReadUInt8();
			}
			inputStream.Close();
		}
		return skuBonusStatus;
	}
	
	public bool isSKUCheckFinished()
    { 
        return (getExecutionStatus() == eSKUBonusCheckStatus.SKUCHECK_FINISHED); 
    }

    public eSKUBonusCheckStatus getExecutionStatus() 
    { 
        return m_executionStatus; 
    }

    private void setExecutionStatus(eSKUBonusCheckStatus status) 
    { 
        m_executionStatus = status;
    }
	
	public bool wasBonusAwardedDuringCheck() 
    { 
        return m_bonusWasAwardedDuringCheck;
    }
}
