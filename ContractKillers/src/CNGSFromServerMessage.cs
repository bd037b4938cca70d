/*
 * Turns server-sent messages, parsed from JSON into object-map values, into typed message objects
 * and carries them out. CreateFromString decodes the text, and CreateFromObject looks for Gift,
 * Award, Prompt and LaunchURL entries. It builds one handler per entry found and wraps them in
 * CNGSMessageMultiple when more than one appears, then reads the top-level time range and
 * MessageText into the returned message. Init later fills in id, envelope type, sender, recipient
 * and nickname, and container types pass these on to their children. Apply sends awards to the
 * local user's notification handler, URLs to the platform launcher, and prompts to a dialog whose
 * buttons map to nested yes/no messages.
 */
using DorreVan;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using com.zenmetor.shared;

public class CNGSFromServerMessage
{
    // The ranges of possible envelope (top level) are these:
    // 0 or 1: Invalid
    // 2-9: CNGS use
    // 10-99: Reserved for future uses
    // 100-999: Generic Messages Like JSON friend request / launch url
    // 1000-UINT32_MAX: Custom envelope to be defined by game

    // Sub types of global messages (good candidates for being base classes but not necessarily so)
    public const long CNGSMESSAGETYPE_INVALID			= 0;
    public const long CNGSMESSAGETYPE_FRIENDREQUEST		= 2;
    public const long CNGSMESSAGETYPE_NULL				= 10;	// Nop
    public const long CNGSMESSAGETYPE_TESTMESSAGE		= 11;	// Test message
    public const long CNGSMESSAGETYPE_GENERIC_NOTIFY   	= 11;	// Generic messages like JSON friend request / launch url
    public const long CNGSMESSAGETYPE_TEXT				= 20;	// Text.
    public const long CNGSMESSAGETYPE_LAUNCHURL			= 30;	// LaunchURL Directive.
    public const long CNGSMESSAGETYPE_LAUNCHURL_PROMPT	= 31;	// A prompt to launch a URL. This can contain data such as {facebookId} which would be substituted with GetAppUserIdForSocialNetwork("facebook")
    public const long CNGSMESSAGETYPE_GIFT				= 40;	// Gift with optional text
    public const long CNGSMESSAGETYPE_GLUGIFT			= 41;	// ZenmetorAward Object
    public const long CNGSMESSAGETYPE_BONUS				= 50;
    public const long CNGSMESSAGETYPE_BONUS_SKU			= 51;
    
    //APIv2 Messages
    public const long CNGSMESSAGETYPE_JSON				= 100;	// New "JSON" meassage type - based on every message being sent over the wire in JSON format.
    public const long CNGSMESSAGETYPE_PROMPT			= 300;	// Prompt - It is very hard to discern a prompt from a launch url prompt just by looking at the envelope type. Hence this new type for implicit prompt.

    public const long CNGSMESSAGETYPE_CUSTOM_START		= 1000;	// Where the custom game based messages will start
	

    /// <summary>
    /// Each class's constructor stores its value into m_messageType, so GetMessageSubType tells
    /// callers which concrete kind they hold without casting.
    /// </summary>
    public enum CNGS_MSG_SUBTYPE
	{
		IGNORED = 0,
		INVALID,
		BASE,
		TEXT,
		AWARD,
		GIFT,
		LAUNCH_URL,
		PROMPT,
        MSG_MULTIPLE
	};

	
	/// <summary>
	/// Starts at 0, the invalid constant, until Init supplies the id.
	/// </summary>
	protected long m_messageId;
	protected long m_zenmetorIdOfSender;
	protected long m_zenmetorIdOfReceiver;
    /// <summary>
    /// Both strings start empty rather than null, so the getters return a usable value even before
    /// Init runs.
    /// </summary>
    protected CStrWChar m_senderNickName;
	protected CStrWChar m_msgAsString;
	protected long m_envelopeType;
	protected CNGS_MSG_SUBTYPE m_messageType;


	/// <summary>
	/// Leaves the message in the INVALID subtype with zeroed ids; derived constructors then
	/// overwrite m_messageType with their own subtype.
	/// </summary>
	public CNGSFromServerMessage()
	{
		m_messageId = CNGSMESSAGETYPE_INVALID;
        m_envelopeType = CNGSMESSAGETYPE_INVALID;
		m_zenmetorIdOfSender = 0;
		m_zenmetorIdOfReceiver = 0;
		m_msgAsString = new CStrWChar("");
        m_senderNickName = new CStrWChar("");
        m_messageType = CNGS_MSG_SUBTYPE.INVALID;
	}

	public virtual void Dispose()
	{
        
	}
	
	
	/// <summary>
	/// Fills the envelope fields that come from outside the JSON body; parsing through
	/// CreateFromObject does not set them, so they stay zero until this is called. Container
	/// subclasses override it to pass the same values on to nested messages. Each call builds new
	/// string wrappers from the given text.
	/// </summary>
	public virtual void Init( long id, long type, long sender, long recipient, string nickname = "", string msgAsString = "")
	{
		m_messageId			= id;
		m_envelopeType= type;
		m_zenmetorIdOfSender		= sender;
		m_zenmetorIdOfReceiver	= recipient;
        m_senderNickName = new CStrWChar(nickname);		
		m_msgAsString	= new CStrWChar(msgAsString);
	}

	
	/// <summary>
	/// A plain message has no time window, so it returns 0, meaning currently valid;
	/// CNGSMessageJSONBase overrides this with a real window check.
	/// </summary>
	public virtual int CheckTime()
	{
		return 0;
	}

    public long GetId()
	{
		return m_messageId;
	}

	public long GetSender()
	{
		return m_zenmetorIdOfSender;
	}
    public CStrWChar GetSenderNickname()
    {
        return m_senderNickName;
    }
	public long GetRecipient()
	{
		return m_zenmetorIdOfReceiver;
	}

	public long GetEnvelopeType()
	{
		return m_envelopeType;
	}
	
	public CNGS_MSG_SUBTYPE GetMessageSubType()
	{
		return m_messageType;
	}
	
	public CStrWChar GetMsgAsString()
	{
		return m_msgAsString;
	}

    /// <summary>
    /// Returns the raw message string here; CNGSMessageJSONBase overrides it to return the parsed
    /// MessageText, so for JSON messages this and GetMsgAsString can differ.
    /// </summary>
    public virtual CStrWChar GetMessageText()
	{
		return (m_msgAsString);
	}
    public virtual bool Apply()
	{		
		// Bases simply forward the control forward until hitting the final derived guy to have its Apply called (and hopefully, doing something worthwhile like executing the message)
		return (true);
	}
	
};

/// <summary>
/// Base for JSON-bodied messages: holds an optional validity window and display text, and hosts the
/// static factory that builds the right subclass. It is also used directly as a text-only message
/// when no payload entry is found.
/// </summary>
public class CNGSMessageJSONBase : CNGSFromServerMessage
{
	/// <summary>
	/// Seconds in network time; 0 means no bound was given, and CheckTime applies the window only
	/// when both ends are nonzero.
	/// </summary>
	protected long m_startTimeInSecs;
	protected long m_endTimeInSecs;
	protected CStrWChar m_messageText;
	
	public CNGSMessageJSONBase ()
	{
        m_startTimeInSecs = 0;
        m_endTimeInSecs = 0;
        m_messageType = CNGS_MSG_SUBTYPE.TEXT;
	}
	
	public override void Dispose()
	{		
	}
	
	/// <summary>
	/// Returns -1 when the window has not started, 1 when it has ended, and 0 otherwise or when
	/// either bound is 0. Example: start 100, end 200, now 150 gives 0; now 250 gives 1. The end
	/// test runs second, so it wins if both conditions hold.
	/// </summary>
	public override int CheckTime()
	{
		int checkTimeResult = 0;
		long currentTimeInSecs = 0;
		
		if ( m_startTimeInSecs != 0 && 
			m_endTimeInSecs != 0 )
		{
			// If the session is missing or network time is not valid, the current time stays 0, so
			// any positive start time reads as not yet started.
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
			CNGSSession session = localUser.GetSession();
			
			if ( session != null && session.isValidNetworkTime() )
			{
                currentTimeInSecs = (long)session.getNetworkCurrentTimeSeconds();
			}
			
			if ( m_startTimeInSecs > currentTimeInSecs )
			{
				checkTimeResult = -1;
			}
			if ( m_endTimeInSecs < currentTimeInSecs )
			{
				checkTimeResult = 1;
			}						
		}
		
		return ( checkTimeResult );
	}
	
	/// <summary>
	/// Reads the top-level fields shared by every JSON message. It succeeds only when MessageText
	/// is a string. TimeRange is optional, and a bound that is missing or not an integer keeps its
	/// earlier value.
	/// </summary>
	public Boolean InitFromBasicObject( CObjectMapValue pObjectAsValue )
	{	
		Boolean didSucceed = false;	
		if ( pObjectAsValue != null && pObjectAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
		{
			CObjectMapObject pObject = (CObjectMapObject)pObjectAsValue;
			CObjectMapValue timeRange = pObject.getEntry(new CStrWChar("TimeRange"));
			if ( timeRange != null && timeRange.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
				CObjectMapValue startTime = ((CObjectMapObject)timeRange).getEntry(new CStrWChar("startTimeInSecs"));
                
                if (startTime == null) {
                    //lowercase did not find the time range, try uppercase variant
                    startTime = ((CObjectMapObject)timeRange).getEntry(new CStrWChar("StartTimeInSecs"));
                }
                
				if (startTime != null && startTime.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
					m_startTimeInSecs = (long)((CObjectMapInt)startTime).get();
                
                // Uses the same lowercase-then-capitalized key lookup as the start time.
                CObjectMapValue endTime = ((CObjectMapObject)timeRange).getEntry(new CStrWChar("endTimeInSecs"));
				
                if (endTime == null) {
                    endTime = ((CObjectMapObject)timeRange).getEntry(new CStrWChar("EndTimeInSecs"));
                }				
				if (endTime != null && endTime.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
					m_endTimeInSecs = (long)((CObjectMapInt)endTime).get();
			}

			CObjectMapValue messageText = pObject.getEntry(new CStrWChar("MessageText"));
			if ( messageText != null && messageText.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
			{
				CObjectMapString pString = (CObjectMapString)messageText;
				m_messageText = pString.get();
				
				didSucceed = true;
			}
		}
		
		return ( didSucceed );
	}
	
	/// <summary>
	/// Subclasses override this to parse their own payload object; this version falls back to the
	/// shared fields.
	/// </summary>
	public virtual Boolean InitFromObject( CObjectMapValue pObjectAsValue )
	{
        return InitFromBasicObject(pObjectAsValue);
	}
	
    /// <summary>
    /// Decodes the JSON text and hands the result to CreateFromObject, which returns null when the
    /// decoded value is null or not an object.
    /// </summary>
    public static CNGSFromServerMessage CreateFromString(CStrWChar msgString)
	{
		CObjectMapValue objectAsObjectMapValue = CNGSJSONParser.decodeValue(msgString);
        CNGSFromServerMessage message = CreateFromObject(objectAsObjectMapValue);
		return message;
	}

	/// <summary>
	/// Each payload key is checked independently, so one object can carry several payloads.
	/// Example: Gift and LaunchURL both present put two entries in msgVector, and a
	/// CNGSMessageMultiple holding them is returned; Gift alone returns the CNGSMessageGift itself.
	/// LaunchURL must be a string, and the other three must be objects.
	/// </summary>
	public static CNGSMessageJSONBase CreateFromObject( CObjectMapValue pObjectAsValue )
	{
		CNGSMessageJSONBase process = null;
        // Collects every payload handler built below; it is only handed on when two or more are
        // found.
        CVector<CNGSMessageJSONBase> msgVector = new CVector<CNGSMessageJSONBase>();
		if ( pObjectAsValue != null && pObjectAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT )
		{
			CObjectMapObject pObject = (CObjectMapObject)pObjectAsValue;

			CObjectMapValue gift = pObject.getEntry(new CStrWChar("Gift"));
			CObjectMapValue award = pObject.getEntry(new CStrWChar("Award"));
			CObjectMapValue prompt = pObject.getEntry(new CStrWChar("Prompt"));
			CObjectMapValue url = pObject.getEntry(new CStrWChar("LaunchURL"));


			// The payload's own InitFromObject result is not checked, so a payload that parses
			// nothing still ends up in the vector.
			if ( gift != null && gift.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
				process = new CNGSMessageGift();
                process.InitFromObject(gift);
                msgVector.Add(process);
			}
			
			if ( award != null && award.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
				process = new CNGSMessageAward();
                process.InitFromObject(award);
                msgVector.Add(process);
			}
			
			if ( prompt != null && prompt.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
				process = new CNGSMessagePrompt();
                process.InitFromObject(prompt);
                msgVector.Add(process);
			}
			
			if ( url != null && url.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING  )
			{
				process = new CNGSMessageLaunchURL();
                process.InitFromObject(url);
                msgVector.Add(process);
			}
			
			
			if(process == null) // We didn't find either an award or gift, thus the message contains only the basic data and has no payload
			{
				process = new CNGSMessageJSONBase();	
                msgVector.Add(process);
			}
            else if (msgVector.Size() > 1)
            {
                process = new CNGSMessageMultiple();
                ((CNGSMessageMultiple)process).InitWithVector(msgVector);
            }			
            // Only the returned object receives the top-level time range and text; payloads
            // wrapped in a Multiple are not passed through this call.
            if (process != null)
            {
                // Time and text are read from the top-level object, beside the payload entries.
                process.InitFromBasicObject(pObjectAsValue); //parse time, and other data
            }
		}
		
		return process;
	}
	
    /// <summary>
    /// Returns the parsed MessageText, which stays null when InitFromBasicObject found none.
    /// </summary>
    public override CStrWChar GetMessageText()
	{
		return (m_messageText);
	}
	

}

/// <summary>
/// Groups several payload messages from one server object so they act as one: Init and Apply fan
/// out to every child.
/// </summary>
class CNGSMessageMultiple : CNGSMessageJSONBase
{
    protected CVector<CNGSMessageJSONBase> m_msgVector;
    public CNGSMessageMultiple()
    {
        m_messageType = CNGS_MSG_SUBTYPE.MSG_MULTIPLE;
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Forwards the envelope values to each child so they all report the same id and sender.
    /// InitWithVector must have been called first, because m_msgVector is only assigned there.
    /// </summary>
    public override void Init(long id, long type, long sender, long recipient, string nickname = "", string msgAsString = "")
    {
        base.Init(id, type, sender, recipient, nickname, msgAsString);
        for (int i = 0; i < m_msgVector.Size(); i++)
        {
            m_msgVector[i].Init(id, type, sender, recipient, nickname, msgAsString);
        }
    }
    /// <summary>
    /// Stores the list of children that Init and Apply work through.
    /// </summary>
    public virtual void InitWithVector(CVector<CNGSMessageJSONBase> msgVector)
    {
        m_msgVector = msgVector;
    }

    /// <summary>
    /// Removes and returns the last child, or null when none remain, so children come out in
    /// reverse order of addition.
    /// </summary>
    public CNGSMessageJSONBase PopMessage()
    {
        CNGSMessageJSONBase msg = null;
        int size = m_msgVector.Size();
        if (size > 0)
        {
            msg = m_msgVector.LastElement();
            m_msgVector.RemoveAt(size - 1);
        }
        return msg;
    }

    /// <summary>
    /// Drains the children, so a second Apply finds nothing and returns false. Children run in the
    /// reverse of CreateFromObject's order: launch URL, prompt, award, then gift, for whichever
    /// exist. Returns true if any child returned true.
    /// </summary>
    public override bool Apply()
    {
        bool applied = false;
        for (CNGSFromServerMessage msg = PopMessage(); msg != null; msg = PopMessage())
        {
            applied |= msg.Apply();
        }
        return (applied);
    }
}

/// <summary>
/// Carries amounts of experience, two currencies and an item stack, and hands each nonzero amount
/// to the local user's notification handler.
/// </summary>
public class CNGSMessageAward : CNGSMessageJSONBase
{
	protected long m_experience;
	protected long m_hardCurrency;
	protected long m_softCurrency;
	/// <summary>
	/// Item type and quantity are set only together, from an Item object that holds both as
	/// integers.
	/// </summary>
	protected long m_itemType;
	protected long m_itemQuantity;
	
	public CNGSMessageAward()
	{
		m_experience = 0;
		m_hardCurrency = 0;
		m_softCurrency = 0;
		m_itemType = 0;
		m_itemQuantity = 0;
        m_messageType = CNGS_MSG_SUBTYPE.AWARD;
	}
	
	public override void Dispose()
	{		
	}


	public long GetSoftCurrencyQuantity()
	{
		return( m_softCurrency );
	}

	public long GetHardCurrencyQuantity()
	{
		return( m_hardCurrency );
	}

	public long GetItemType()
	{
		return( m_itemType );
	}

	public long GetItemQuantity()
	{
		return( m_itemQuantity );
	}

	public long GetExperienceQuantity()
	{
		return( m_experience );
	}

	/// <summary>
	/// Succeeds when at least one recognised field parses; missing or non-integer fields keep 0,
	/// which Apply treats as nothing to grant. Example: Experience 50 with an Item that has
	/// ItemType 3 but no Quantity sets experience to 50, leaves the item untouched, and returns
	/// true.
	/// </summary>
	public override Boolean InitFromObject( CObjectMapValue pObjectAsValue )
	{
		Boolean didSucceed = false;
		
		if ( pObjectAsValue != null && pObjectAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
		{
			CObjectMapObject pObject = (CObjectMapObject)pObjectAsValue;
			
			CObjectMapValue pVal = null;
			
			pVal = pObject.getEntry(new CStrWChar("Experience"));
			if ( pVal != null && pVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT  )
			{
				m_experience = (long)((CObjectMapInt)pVal).get();
				didSucceed = true;
			}
            
			pVal = pObject.getEntry(new CStrWChar("Item"));
			if ( pVal != null && pVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
				CObjectMapValue itemType = ((CObjectMapObject)pVal).getEntry(new CStrWChar("ItemType"));
				CObjectMapValue itemQuantity = ((CObjectMapObject) pVal).getEntry(new CStrWChar("Quantity"));
				
				if (itemType != null && itemQuantity != null && 
						itemType.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT 
						&& itemQuantity.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT )
				{
					m_itemQuantity = (long)((CObjectMapInt)itemQuantity).get();
					m_itemType = (long)((CObjectMapInt)itemType).get();
					didSucceed = true;
				}
			}
			
			pVal = pObject.getEntry(new CStrWChar("CurrencyRare"));
			if ( pVal != null && pVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT  )
			{
				m_hardCurrency = (long)((CObjectMapInt)pVal).get();
				didSucceed = true;
			}

			pVal = pObject.getEntry(new CStrWChar("CurrencyCommon"));
			if ( pVal != null && pVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT  )
			{
				m_softCurrency = (long)((CObjectMapInt)pVal).get();
				didSucceed = true;
			}
		}
		
		return (didSucceed);
	}
	/// <summary>
	/// Each nonzero amount leads to one handler call, with the sender id cast to int and the
	/// message text passed along; a negative amount is also nonzero and is passed through the same
	/// way.
	/// </summary>
	public override Boolean Apply()
	{
        Boolean applied = false;
        CNotificationHandler handle = CNGS.GetInstance().GetLocalUser().getNotificationHandler();

        if (GetHardCurrencyQuantity() != 0)
        {
            //hard, rare currency
            handle.HandleAddRareCurrencyGiftMessage(GetHardCurrencyQuantity(),
                        (int)GetSender(), GetMessageText().ToString());

        }
        if (GetSoftCurrencyQuantity() != 0)
        {
            //soft, common currency
            handle.HandleAddCommonCurrencyGiftMessage(GetSoftCurrencyQuantity(),
                        (int)GetSender(), GetMessageText().ToString());
        }
        if (GetItemQuantity() != 0)
        {
            //item
            handle.HandleAddItemsGiftMessage(GetItemType(), GetItemQuantity(),
                        (int)GetSender(), GetMessageText().ToString());
        }
        //XP Gift
        if (GetExperienceQuantity() != 0)
        {
            handle.HandleAddExperienceGiftMessage(GetExperienceQuantity(),
                        (int)GetSender(), GetMessageText().ToString());
        }

		return ( applied );
	}
	
}

/// <summary>
/// An award whose amounts come from a nested Award object, plus an optional OnReceipt award that is
/// built as a separate message.
/// </summary>
public class CNGSMessageGift : CNGSMessageAward
{
	/// <summary>
	/// Built only when OnReceipt is present; otherwise it stays null.
	/// </summary>
	protected CNGSMessageAward m_pReceipt;
	
	public CNGSMessageGift()
	{
        m_pReceipt = null;
        m_messageType = CNGS_MSG_SUBTYPE.GIFT;
	}
	
	public override void Dispose()
	{
		
	}
	
	/// <summary>
	/// The receipt is given sender and recipient swapped and an empty nickname, so its sender is
	/// this gift's recipient.
	/// </summary>
	public override void Init( long id, long type, long sender, long recipient, string nickname = "", string msgAsString = "")
	{
        base.Init(id, type, sender, recipient, nickname, msgAsString);
		if ( m_pReceipt != null )
		{
			m_pReceipt.Init( id, type, recipient, sender, "", msgAsString);
		}
	}

	/// <summary>
	/// Succeeds if either Award or OnReceipt is an object, even when the award inside parses no
	/// fields, because the nested InitFromObject results are not checked.
	/// </summary>
	public override Boolean InitFromObject( CObjectMapValue pObjectAsValue )
	{
		Boolean didSucceed = false;
		
		if ( pObjectAsValue != null && pObjectAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
		{
			CObjectMapObject pObject = (CObjectMapObject)pObjectAsValue;
			
			CObjectMapValue pGift = pObject.getEntry( new CStrWChar("Award") );
			if ( pGift != null && pGift.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
                //Behaves as an award inside much of the interior methods
                base.InitFromObject(pGift);
				
				didSucceed = true;
			}
			
			CObjectMapValue pOnReceipt = pObject.getEntry( new CStrWChar("OnReceipt") );
			if ( pOnReceipt != null && pOnReceipt.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
                m_pReceipt = new CNGSMessageAward();
				m_pReceipt.InitFromObject(pOnReceipt);
				
				didSucceed = true;
			}
		}		
		
		return ( didSucceed );
	}			
};

/// <summary>
/// Holds a URL with placeholders filled in from the device and the local user's account ids, and
/// opens it when applied.
/// </summary>
public class CNGSMessageLaunchURL : CNGSMessageJSONBase
{
	protected CStrWChar m_URL;
	
	public CNGSMessageLaunchURL ()
	{
		m_messageType = CNGS_MSG_SUBTYPE.LAUNCH_URL;
	}
	
	public override void Dispose()
	{		
	}
	
	/// <summary>
	/// Expects a string value, unlike the other payloads, which are objects. {udid} is always
	/// replaced. Each social-network placeholder is replaced only when that network's id is
	/// nonempty, so without a linked account the literal placeholder stays in the URL. Example:
	/// x?f={facebookid} with id 42 becomes x?f=42. StringBuilder.Replace is case-sensitive and
	/// replaces every occurrence.
	/// </summary>
	public override Boolean InitFromObject(CObjectMapValue pURLAsValue)
	{
		Boolean didSucceed = false;
		if ( pURLAsValue != null && pURLAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING  )
		{
			CObjectMapString pUrlAsTyped = (CObjectMapString)pURLAsValue;
			
			// Retrieve all permutations of "foreign ids" we can retrieve
			CNGSLocalUser userObject = CNGS.GetInstance().GetLocalUser();
			
			StringBuilder modifiedMessage = new StringBuilder(pUrlAsTyped.get().ToString());
			modifiedMessage.Replace("{udid}", ICCore.GetDeviceIdentifier());
			
			if ( userObject != null )
			{
				CNGSUserCredentials credentials = userObject.GetCredentials();
				
				CStrWChar pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{facebookid}", pForeignId.ToString());
				}
				
				pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{gamecenterid}", pForeignId.ToString());
				}	
				
				pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_TWITTER);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{twitterid}", pForeignId.ToString());
				}	
				pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_OPENFEINT);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{openfeintid}", pForeignId.ToString());
				}		
				pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_MYSPACE);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{mypaceid}", pForeignId.ToString());
				}			
				pForeignId = credentials.getIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE);		
				if ( pForeignId.GetLength() > 0 )
				{
					modifiedMessage.Replace("{xboxliveid}", pForeignId.ToString());
				}
				// {gserveid} is replaced with the text form of the client id whenever a user
				// object exists, whatever its value.
				StringBuilder clientIDAsCStrTemp = new StringBuilder("");
				clientIDAsCStrTemp.Append(credentials.m_clientID);
				modifiedMessage.Replace("{gserveid}", clientIDAsCStrTemp.ToString());
			}

			m_URL = new CStrWChar(modifiedMessage.ToString());
			didSucceed = true;
		}		
		
		return ( didSucceed );
	}
	
	public CStrWChar GetURL()
	{
		return m_URL;
	}
	
	/// <summary>
	/// Returns true once LaunchURL has been called.
	/// </summary>
	public override Boolean Apply ()
	{		
		ICCore.GetInstance().LaunchURL(GetURL().ToString());
		return true;
	}	
};

/// <summary>
/// Shows a dialog whose button labels come from nested OnYes and OnNo messages. Those messages are
/// built by the same factory, so they can themselves be gifts, URLs or further prompts.
/// </summary>
public class CNGSMessagePrompt : CNGSMessageJSONBase
{
    protected CNGSMessageJSONBase m_pOnYes;
    protected CNGSMessageJSONBase m_pOnNo;
    
    /// <summary>
    /// Set when the dialog is shown, so that later Apply calls on this instance do not open a
    /// second dialog.
    /// </summary>
    protected Boolean m_isDisplaying;
	
	public CNGSMessagePrompt ()
	{
        m_pOnYes = null;
        m_pOnNo = null;
        m_isDisplaying = false;
        m_messageType = CNGS_MSG_SUBTYPE.PROMPT;
	}
	
	public void Dipose()
	{
	}
	
	/// <summary>
	/// Forwards the envelope values to both branch messages, so whichever branch is applied later
	/// carries the same sender and id.
	/// </summary>
	public override void Init(long id, long type, long sender, long recipient, string nickname = "", string msgAsString = "")
	{
        base.Init(id, type, sender, recipient, nickname, msgAsString);
		if ( m_pOnYes != null )
		{
			m_pOnYes.Init( id, type, sender, recipient, nickname, msgAsString);
		}			
		if ( m_pOnNo != null )
		{
			m_pOnNo.Init( id, type, sender, recipient, nickname, msgAsString);
		}
	}
	

	
	/// <summary>
	/// Succeeds if either branch is an object. The prompt's own text is not read here; it comes
	/// only from InitFromBasicObject.
	/// </summary>
	public override Boolean InitFromObject( CObjectMapValue pObjectAsValue )
	{
		Boolean didSucceed = false;
		
		if ( pObjectAsValue != null && pObjectAsValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
		{
			CObjectMapObject pObject = (CObjectMapObject)pObjectAsValue;
			
			CObjectMapValue pJSONMessage = pObject.getEntry( new CStrWChar("OnYes") );
			if ( pJSONMessage != null && pJSONMessage.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{

                // The branch's button label is its own top-level MessageText, which the nested
                // CreateFromObject reads.
                m_pOnYes = CNGSMessageJSONBase.CreateFromObject(pJSONMessage);
				
				didSucceed = true;
			}
			
			pJSONMessage = pObject.getEntry( new CStrWChar("OnNo") );
			if ( pJSONMessage != null && pJSONMessage.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT  )
			{
                m_pOnNo = CNGSMessageJSONBase.CreateFromObject(pJSONMessage);
				
				didSucceed = true;
			}
		}
		
		return (didSucceed);
	}
	
    public CNGSMessageJSONBase GetYesMessage()
	{
		return m_pOnYes;
	}

    public CNGSMessageJSONBase GetNoMessage()
	{
		return m_pOnNo;
	}
	
	/// <summary>
	/// Returns false on every path. The dialog is handed this object so the button choice can be
	/// routed back to it.
	/// </summary>
	public override Boolean Apply()
	{
        // Don't allow multiple dialogs to be displayed at once
        Boolean applied = false;
        if(!m_isDisplaying){
            CNGSFromServerMessage yesc = GetYesMessage();
            CNGSFromServerMessage noc = GetNoMessage();
            
            CVector<CStrWChar> buttonText = new CVector<CStrWChar>(); //MultiButton

            CStrWChar yes, no;
            CStrWChar message = GetMessageText();

            // The No label is added before Yes, so the list holds two, one or zero labels
            // depending on which branches exist.
            if (noc != null)
            {
                //negative button appears left on Windows Phone
                no = noc.GetMessageText();
                buttonText.Add(no);
            }
            if (yesc != null)
            {
                //positive button appears right on Windows Phone
                yes = yesc.GetMessageText();
                buttonText.Add(yes);
            }

            // Set before the dialog is shown, so any later Apply on this instance skips the dialog
            // while the flag is set.
            m_isDisplaying = true;
            //Show the prompt, passing in our yes/no messages
            //The caller method will call either PositiveClick or Negative
            //   func with the button that was activated.
            CNGS_Platform.GetInstance().showPromptMessageDialog(message, 
                                                                this, 
                                                                buttonText, 
                                                                false);
        }
		return( applied );
	}
};
