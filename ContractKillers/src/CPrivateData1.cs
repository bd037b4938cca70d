/*
 * Keeps one player's private save record: soft and hard currency, experience, a content conflict
 * status and four setting bytes. It converts this record to and from the attribute form used by
 * the save/restore base class. getData appends one attribute per field, named with a token derived
 * from a fixed key. setData reverses this through hash lookups after first resetting every field,
 * so a field with no entry keeps its default. compareData and copyData work field by field against
 * another CPrivateData1, and plain getters and setters expose each field between saves.
 */
using System;

using com.zenmetor.shared;

public class CPrivateData1 : CSaveRestoreInterface
{
	/// <summary>
	/// Fixed keys turned into attribute names by getwTokenNameFor in getData and getTokenNameFor in
	/// setData; a key must stay the same on both sides or saved values are no longer found.
	/// </summary>
	static string SOFT_CURRENCY =				"CURRENCY";
	static string HARD_CURRENCY =				"HARD_CURRENCY";
	static string EXPERIENCE =					"EXPERIENCE";
	static string CONTENT_CONFLICT_STATUS =		"CONTENT_CONFLICT_STATUS";
	static string SOUND =						"SOUND";
	static string MUSIC =						"MUSIC";
	static string FIREBTN =						"FIREBTN";
	static string NOTIFICATION = 				"NOTIFICATION";
	
	/// <summary>
	/// Collection type and record version passed to the base constructor, together with the
	/// attribute backing store.
	/// </summary>
	static ProfileDataCollectionType COLLECTION_TYPE = ProfileDataCollectionType.PDCT_PRIVATEDATA1;
	static int PRIVATEDATA1_CURRENT_VERSION = 4;
	
	// once populated, the data is as of the latest
	public bool m_isPopulated;
	
	// what actual private data do we hold on to
	private ulong m_softcurrency;
	private ulong m_hardcurrency;
	private ulong m_experience;
	/// <summary>
	/// Saved as an int attribute and cast back to the enum on load.
	/// </summary>
	private ContentManagerConflict m_contentFileConflictStatus;
	/// <summary>
	/// Settings are single bytes; resetData sets each to 1, and setData reads them back with
	/// getVal_uint8.
	/// </summary>
	private byte m_sound;
	private byte m_music;
	private byte m_fireBtn;
	private byte m_notification;
	public CPrivateData1() : base((int)COLLECTION_TYPE, PRIVATEDATA1_CURRENT_VERSION, BackingStoreType.BST_ATTRIBUTE)
	{
		// Gives every field its default before any load, so a record that is never restored reads
		// zero currency and experience, no conflict, and settings of 1.
		resetData();		// must reset data valid/invalid
		
	} // CPrivateData1()
	
	public override void resetData()
	{
		m_softcurrency = 0;
		m_hardcurrency = 0;
		m_experience = 0;
		m_contentFileConflictStatus = ContentManagerConflict.CMC_NO_CONFLICT;
		m_music = 1;
		m_sound = 1;
		m_fireBtn = 1;
		m_notification = 1;
		
	} // resetData()
	
	//
	//
	//
	public override void getData( CVector<CNGSAttribute> attributes )
	{
		// Wide token names for writing; setData looks up the same keys through the narrow
		// getTokenNameFor plus ToString, so both forms must resolve to the same attribute name.
		CStrWChar softcurrencyStr = getwTokenNameFor( SOFT_CURRENCY );
		CStrWChar hardcurrencyStr = getwTokenNameFor( HARD_CURRENCY );
		CStrWChar experienceStr = getwTokenNameFor( EXPERIENCE );
		CStrWChar contentFileConflictStr = getwTokenNameFor( CONTENT_CONFLICT_STATUS );
		CStrWChar soundStr = getwTokenNameFor( SOUND );
		CStrWChar musicStr = getwTokenNameFor( MUSIC );
		CStrWChar fireBtnStr = getwTokenNameFor( FIREBTN );
		CStrWChar notificationStr = getwTokenNameFor( NOTIFICATION );
		
		// Each attribute carries this record's collection type; the conflict status is cast to
		// int, and setData reads each field back with the getter that matches its field type.
		CNGSAttribute softCurrencyAttribute = new CNGSAttribute( softcurrencyStr, m_softcurrency, m_collectionType );
		CNGSAttribute hardCurrencyAttribute = new CNGSAttribute( hardcurrencyStr, m_hardcurrency, m_collectionType );
		CNGSAttribute experienceAttribute = new CNGSAttribute( experienceStr, m_experience, m_collectionType );
		CNGSAttribute contentFileConflictAttribute = new CNGSAttribute( contentFileConflictStr, (int) m_contentFileConflictStatus, m_collectionType );		
		CNGSAttribute soundAttribute = new CNGSAttribute( soundStr, m_sound, m_collectionType );
		CNGSAttribute musicAttribute = new CNGSAttribute( musicStr, m_music, m_collectionType );
		CNGSAttribute fireBtnAttribute = new CNGSAttribute( fireBtnStr, m_fireBtn, m_collectionType );
		CNGSAttribute notificationAttribute = new CNGSAttribute( notificationStr, m_notification, m_collectionType );
		
		// Appends rather than replaces, so each call adds eight entries to the caller's vector in
		// this fixed order.
		attributes.Add(softCurrencyAttribute);
		attributes.Add(hardCurrencyAttribute);
		attributes.Add(experienceAttribute);
		attributes.Add(contentFileConflictAttribute);
		attributes.Add(soundAttribute);
		attributes.Add(musicAttribute);
		attributes.Add(fireBtnAttribute);
		attributes.Add(notificationAttribute);
		
	} // getData()
	
	//
	//
	//
	public override void setData( CHash attributes )
	{
		// Clears every field first, so a load from a hash that lacks a key leaves that field at
		// its default instead of its previous value.
		resetData();
		
		object pObjSoftCurrency = null;
		object pObjHardCurrency = null;
		object pObjExperience = null;
		object pObjConflictStatus = null;
		object pObjSound = null;
		object pObjMusic = null;
		object pObjFireBtn = null;
		object pObjNotification = null;
		
		CStrChar softcurrencyStr = getTokenNameFor( SOFT_CURRENCY );
		CStrChar hardcurrencyStr = getTokenNameFor( HARD_CURRENCY );
		CStrChar experienceStr = getTokenNameFor( EXPERIENCE );
		CStrChar conflictStr = getTokenNameFor ( CONTENT_CONFLICT_STATUS );
		CStrChar soundStr = getTokenNameFor ( SOUND );
		CStrChar musicStr = getTokenNameFor ( MUSIC );
		CStrChar fireBtnStr = getTokenNameFor ( FIREBTN );
		CStrChar notificationStr = getTokenNameFor ( NOTIFICATION );
				
		// A found entry is cast to CNGSAttribute; a missing key calls dataNotFound and moves on to
		// the next field, so a hash holding only the soft currency entry sets that field and calls
		// dataNotFound seven times.
		if ( attributes.Find<object>(softcurrencyStr.ToString(), ref pObjSoftCurrency) )
		{
			m_softcurrency = ((CNGSAttribute)pObjSoftCurrency).getVal_uint64();
		}
		else
		{
			dataNotFound();
		}
		
		if ( attributes.Find<object>(hardcurrencyStr.ToString(), ref pObjHardCurrency) )
		{
			m_hardcurrency = ((CNGSAttribute)pObjHardCurrency).getVal_uint64();
		}
		else
		{
			dataNotFound();
		}
		
		if ( attributes.Find<object>(experienceStr.ToString(), ref pObjExperience) )
		{
			m_experience = ((CNGSAttribute)pObjExperience).getVal_uint64();
		}
		else
		{
			dataNotFound();
		}
		
		if( attributes.Find<object>(conflictStr.ToString(), ref pObjConflictStatus))
		{
			// The stored int is cast back to ContentManagerConflict, the reverse of the int cast
			// in getData.
			m_contentFileConflictStatus = (ContentManagerConflict)((CNGSAttribute)pObjConflictStatus).getVal_int32();
		}
		else
		{
			dataNotFound();	
		}
		
		if ( attributes.Find<object>(soundStr.ToString(), ref pObjSound) )
		{
			m_sound = ((CNGSAttribute)pObjSound).getVal_uint8();
		}
		else
		{
			dataNotFound();
		}
		
		if ( attributes.Find<object>(musicStr.ToString(), ref pObjMusic) )
		{
			m_music = ((CNGSAttribute)pObjMusic).getVal_uint8();
		}
		else
		{
			dataNotFound();
		}
		
		if ( attributes.Find<object>(fireBtnStr.ToString(), ref pObjFireBtn) )
		{
			m_fireBtn = ((CNGSAttribute)pObjFireBtn).getVal_uint8();
		}
		else
		{
			dataNotFound();
		}
		
		if ( attributes.Find<object>(notificationStr.ToString(), ref pObjNotification) )
		{
			m_notification = ((CNGSAttribute)pObjNotification).getVal_uint8();
		}
		else
		{
			dataNotFound();
		}
		
	} // setData
	
	//
	//
	//
	public override Boolean compareData( CSaveRestoreInterface pData )
	{
		// Compares the currencies, experience and the four setting bytes; pData is cast to
		// CPrivateData1, so any other CSaveRestoreInterface type throws InvalidCastException.
		Boolean bEquals = ( m_softcurrency == ((CPrivateData1)pData).m_softcurrency && 
							m_hardcurrency == ((CPrivateData1)pData).m_hardcurrency && 
							m_experience == ((CPrivateData1)pData).m_experience &&
							m_music == ((CPrivateData1)pData).m_music &&
							m_sound == ((CPrivateData1)pData).m_sound &&
							m_fireBtn == ((CPrivateData1)pData).m_fireBtn &&
							m_notification == ((CPrivateData1)pData).m_notification);
		return bEquals;
		
	} // compareData()

	//
	//
	//
	public override Boolean copyData( CSaveRestoreInterface pSource )
	{
		// Overwrites every field, conflict status included, from pSource after the same cast as
		// compareData, and always returns true.
		m_softcurrency = ((CPrivateData1)pSource).m_softcurrency;
		m_hardcurrency = ((CPrivateData1)pSource).m_hardcurrency;
		m_experience = ((CPrivateData1)pSource).m_experience;
		m_contentFileConflictStatus = ((CPrivateData1)pSource).m_contentFileConflictStatus;
		m_music = ((CPrivateData1)pSource).m_music;
		m_sound = ((CPrivateData1)pSource).m_sound;
		m_fireBtn = ((CPrivateData1)pSource).m_fireBtn;
		m_notification = ((CPrivateData1)pSource).m_notification;
		return true;
			
	} // copyData()

	//
	//
	//
	public override CStrWChar asString()
	{
		// Shows only the currencies and experience, e.g. soft=100 hard=5 xp=2300.
		CStrWChar ret = new CStrWChar("soft=" + m_softcurrency + " hard=" + m_hardcurrency + " xp=" + m_experience );
		return ret;
		
	} // asString()

	//
	//
	//
	public override void debugPrint()
	{	
		// Output comes entirely from the base class's debugPrintBase.
		debugPrintBase();
		
	} // debugPrint()
	
	/// <summary>
	/// Copies the same eight fields as copyData but takes a CPrivateData1 directly, with no cast.
	/// </summary>
	private void init(CPrivateData1 data)
	{
	    m_softcurrency = data.m_softcurrency;
		m_hardcurrency = data.m_hardcurrency;
		m_experience = data.m_experience;
		m_contentFileConflictStatus = data.m_contentFileConflictStatus;
		m_music = data.m_music;
		m_sound = data.m_sound;
		m_fireBtn = data.m_fireBtn;
		m_notification = data.m_notification;
		
	} // init()

	// get
	public ulong getSoftCurrency()
	{
		return m_softcurrency;
	}
	
	public ulong getHardCurrency()
	{
		return m_hardcurrency;
	}
	
	public ulong getExperience()
	{
		return m_experience;
	}
	
	// set
	public void setSoftCurrency(ulong c)
	{
		// Any ulong is accepted unchecked, and the next getData saves it.
		m_softcurrency = c;
	}
	
	public void setHardCurrency(ulong c)
	{
		m_hardcurrency = c;
	}
	
	public void setExperience(ulong e)
	{
		m_experience = e;
	}
	
	// conflict status
	
	public ContentManagerConflict getContentFileConflictStatus()
	{
		return m_contentFileConflictStatus;
	}
	
	public void setContentFileConflictStatus(ContentManagerConflict conflictStatus)
	{
		m_contentFileConflictStatus = conflictStatus;	
	}
	
	public byte getSoundSetting()
	{
		return m_sound;
	}
	
	public void setSoundSetting(byte sound)
	{
		// Any byte value is stored, not only 0 and 1.
		m_sound = sound;	
	}
	
	public byte getMusicSetting()
	{
		return m_music;
	}
	
	public void setMusicSetting(byte music)
	{
		m_music = music;
	}
	
	public byte getFireBtnSetting()
	{
		return m_fireBtn;
	}
	
	public void setFireBtnSetting(byte fireBtn)
	{
		m_fireBtn = fireBtn;
	}
	public byte getNotificationSetting()
	{
		return m_notification;
	}
	
	public void setNotificationSetting(byte notification)
	{
		m_notification = notification;
	}
	
	
} // CPrivateData1
