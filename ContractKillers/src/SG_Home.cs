/*
 * A singleton facade over one SG_Instance. GetInstance creates SG_Home on first use, and that
 * object owns a single SG_Instance built along with it. Every method forwards its arguments and
 * results to that instance unchanged. Init passes null to SG_Instance.Init, Destroy and Dispose
 * both end in SG_Instance.Destroy, and the queue methods expose that instance's asynchronous
 * sprite loading. The class also carries public static uint identifiers.
 */
using System;

/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////



////////////////////////////////////////////////////////////////// 
// A wrapper class around the Swerve libaray
////////////////////////////////////////////////////////////////// 
public class SG_Home
{
	// old access method needed by Swerve& Container	
	public static SG_Home GetInstance()
	{
		// Created lazily on the first call; the protected constructor leaves this the only way to
		// get an instance from outside the class hierarchy.
		if ( m_instance == null ) 
		{ 
			m_instance = new SG_Home(); 
		} 
		return m_instance; 
	}
	
	// Singleton Instance
	private static SG_Home m_instance;

	// contain a default single instantiation of a shared graphics platform 
	// instance to foster easy conversion to and from a single to multiple 
	// instance model of shared graphics
	private SG_Instance m_defaultSGInstance = new SG_Instance( );


	// Force use of the static GetInstance
	protected SG_Home()
	{
	}


	/// <summary>
	/// Reports the wrapped instance's state; SG_Home keeps no other state of its own.
	/// </summary>
	public bool IsInitialized()
	{
		return m_defaultSGInstance.IsInitialized();	
	}


	public void Init()
	{              
		// The argument is always null; GetDefaultSGInstance gives access to the instance for any
		// other call.
		m_defaultSGInstance.Init( null );
	}

	// ok to call multiples and must call before application exit
	public void Destroy()
	{
		// m_instance is not cleared, so GetInstance after Destroy returns the same object with the
		// same SG_Instance.
		m_defaultSGInstance.Destroy();
	}

	////////////////////////////////////////
	// get / set access functions
	/////////////////////////////////////////////////
	// loaded graphic set handling
	/////////////////////////////////////////////////

	// what's currently loaded?
	public bool IsLoadedArchetypeCharacter( int archetypeID, int characterID )
	{
		return m_defaultSGInstance.IsLoadedArchetypeCharacter( archetypeID, characterID );
	}

	// load up by archetype/character on game load
	public void QueueArchetypeCharacter( int archetypeID, int characterID )
	{
		// Only queues the pair; LoadQueued performs the load.
		m_defaultSGInstance.QueueArchetypeCharacter( archetypeID, characterID );
	}
	
	// dump an existing loaded archetype character (maybe reindexes memory!)
	public void DumpArchetypeCharacter( int archetypeID, int characterID )
	{
		m_defaultSGInstance.DumpArchetypeCharacter( archetypeID, characterID );
	}

	// dump all archetypes (maybe reindexes memory!)
	public void DumpAllArchetypeCharacters()
	{
		m_defaultSGInstance.DumpAllArchetypeCharacters();
	}

	public int GetTag( int spriteID )
	{
		return m_defaultSGInstance.GetTag( spriteID );
	}

	/////////////////////////////////////////////////
	// hit test support
	/////////////////////////////////////////////////
	public void GetSize( int spriteID, out uint width, out uint height )
	{
		// Width and height come straight from the wrapped instance's out values.
		m_defaultSGInstance.GetSize( spriteID, out width, out height );
	}



	/// <summary>
	/// Gives direct access to the wrapped instance; calls made on it act on the same state these
	/// forwards use.
	/// </summary>
	public SG_Instance GetDefaultSGInstance()
	{
		return m_defaultSGInstance;
	}

	/////////////////////////////////////////////////
	// asynchronous archetype sprite loading support
	/////////////////////////////////////////////////
	// State: Load the items that are pending sprite loads
	// After: 
	//	Finished:      press on and change to a new archetype/character set
	// or, Interupted: if there were more items the load may be "interupted" after x 
	//                 amount of time to allow a frame to be build and so call
	//                 back here for the reminder when the app get the CPU again.
	public bool LoadQueued( uint timeLimitThisCall, out bool out_success )
	{
		// timeLimitThisCall and out_success pass through unchanged, so the time unit and the
		// meaning of both results are those of SG_Instance.LoadQueued.
		return m_defaultSGInstance.LoadQueued( timeLimitThisCall, out out_success );
	}

	// State: Query how many items are pending sprite loads
	public int GetQueuedCount()
	{
		return m_defaultSGInstance.GetQueuedCount();
	}

	// State: Query if the queue is in the process of being loaded
	public bool IsQueueBeingProcessed()
	{
		return m_defaultSGInstance.IsQueueBeingProcessed();
	}

	public SG_QueueState GetQueueState()
	{
		return m_defaultSGInstance.GetQueueState();
	}

	public void AbortQueuePopulation( )
	{
		// Forwarded unchanged; what remains queued afterwards is decided by SG_Instance.
		m_defaultSGInstance.AbortQueuePopulation();
	}

	public bool IsImageSprite( int spriteID )
	{
		return m_defaultSGInstance.IsImageSprite( spriteID );
	}

	public bool IsRectSprite( int spriteID )
	{
		return m_defaultSGInstance.IsRectSprite( spriteID );
	}

	public bool IsFillSprite( int spriteID )
	{
		return m_defaultSGInstance.IsFillSprite( spriteID );
	}

	public bool IsCollisionSprite( int spriteID )
	{
		return m_defaultSGInstance.IsCollisionSprite( spriteID );
	}



	// not actually IDisposable due to singleton race with Container dispose order
	public void Dispose()
	{
		// Goes through Destroy, so it may also be called repeatedly.
		Destroy();
	}






	// Class ID for the Engine Class "SG_Home"
	public static UInt32	ClassId_SG_Home				= 0x272BE9B5;

	// Static ids:
	public static uint hReg_CameraSystem = 2271548826u;

	public static uint hFSM_Core = 3079362633u;

	public static uint hExeReg_SceneElementSystem_FrontEnd = 2239076427u;

	public static uint hExeReg_SceneElementSystem_GamePlay = 2254238118u;

	public static uint hReg_Visuals = 2699350913u;

	public static uint hReg_Physicals = 4275791125u;

	public static uint hBehReg_Behaviors = 4256484281u;

	public static uint hCam_GamePlay = 2545434082u;

	public static uint hCam_DebugCamera = 2251227252u;

	public static uint hEnt_DebugCamera = 2160459892u;

	public static uint hCam_FrontEnd = 2492552207u;

	public static uint hExeReg_pcodeUpdateRoutableTimers = 4148397219u;

	public static uint hFSMTransitionInput_ActiveStateHasCompleted = 4058056881u;

	public static uint hFSMTransitionInput_IsPendingQueuedResources = 3411094403u;
}
