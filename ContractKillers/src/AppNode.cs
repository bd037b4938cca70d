/*
 * Wraps an App object in the platform node lifecycle. Start runs the base start, builds the App
 * with this node and calls its HandleCreate. Stop calls HandleDestroy, drops the reference and
 * then stops the base. While m_appLayer is set, HandleEvent either calls App lifecycle handlers
 * directly or turns raw (id, param1, param2) events into WindowApp.PutEvent calls. HandleUpdate
 * passes the elapsed milliseconds to the App, and HandleRender has it draw between RenderBegin and
 * RenderEnd; both dereference m_appLayer unconditionally, so they rely on Start having run first.
 */
using com.zenmetor.shared;

// Implements the CK application node that encapsulates the application layer

public class AppNode : CNode
{
    // Constructor / Destructor
	//

	//*
	// * Constructor
	// *		
	public AppNode() : base()
	{
        // Variables
        m_appLayer = null;
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Dispose                                                       *
    // *****************************************************************
    public override void Dispose()
    {
        // Code
        base.Dispose();
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Start                                                         *
    // *      Allocates and initializes the application layer          *
    // *****************************************************************
    public override uint Start()
    {
        // Code
        uint result = base.Start();

        // Create the application layer
        m_appLayer = new App(this);
        
        // HandleCreate runs only after the base node has started and the App has been built with a
        // reference to this node; the base start result is then returned as is.
        m_appLayer.HandleCreate();

        return result;
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Stop                                                          *
    // *      Destroys the application layer                           *
    // *****************************************************************
    public override void Stop()
    {
        // Code
        m_appLayer.HandleDestroy();
        // Clearing the reference makes HandleEvent ignore any event that arrives after the App has
        // been destroyed, and the App is torn down before the base node stops.
        m_appLayer = null;

        base.Stop();
    }


    
    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Activate                                                      *
    // *      Unnecessary to implement                                 *
    // *****************************************************************
    public override void Activate()
    {
        // Code
        base.Activate();
    }


    
    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Deactivate                                                    *
    // *      Unnecessary to implement                                 *
    // *****************************************************************
    public override void Deactivate()
    {
        // Code
        base.Deactivate();
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * HandleEvent                                                   *
    // *      Converts the WinMo'ish events into our Event structures *
    // *****************************************************************
    public override bool HandleEvent(uint id, uint param1, uint param2)
    {
        // Variables
        bool ret = false;
        
        

        // Logic
        // Only care about handling events if the application layer has been initialized
        if (!ret && (m_appLayer != null))
        {
            // Lifecycle events go straight to App handlers, while input and most other events are
            // queued as Event records through WindowApp.PutEvent. Deactivate, suspend and
            // app-deactivate all map to HandlePause, and activate and resume both map to
            // HandleResume.
            switch (id)
            {
                case CGameApp.EVENT_ENTER_BACKGROUND:
					m_appLayer.HandleEnterBackground();
					break;
				case CGameApp.EVENT_APP_ACTIVATE:
					m_appLayer.HandleEnterForeground();
					break;
				case CEvent.EVENT_DEACTIVATE:
					m_appLayer.HandlePause();
					break;
				case CEvent.EVENT_ACTIVATE:
					m_appLayer.HandleResume();
					break;
				case CEvent.EVENT_SUSPEND:
					m_appLayer.HandlePause();
					break;
				case CEvent.EVENT_RESUME:
					m_appLayer.HandleResume();
					break;
				case CGameApp.EVENT_APP_DEACTIVATE:
					m_appLayer.HandlePause();
					break;
	
				// More events are listed in CEvent
				case CEvent.EVENT_KEY_PRESS:
				{
					WindowApp.PutEvent(Event.EType.KEY_PRESSED, param1);
					break;
				}
				case CEvent.EVENT_KEY_RELEASE:
				{
					WindowApp.PutEvent(Event.EType.KEY_RELEASED, param1);
					break;
				}
				// These ids are swallowed: nothing is posted and no App handler is called.
				case CEvent.EVENT_TOUCH_RESIZED:
				case CEvent.EVENT_APP_CREATE:
				case CEvent.EVENT_TOUCH_ADD:
				case CEvent.EVENT_MOUSE_ADD:
				case CEvent.EVENT_MOUSE_RPRESS:
				case CEvent.EVENT_MOUSE_RRELEASE:
					break;
				case CEvent.EVENT_TOUCH_MOVE:
				{
					// Touch events carry the touch id in param1 and packed coordinates in param2,
					// which TouchUtil splits into x and y.
					WindowApp.PutEvent(Event.EType.POINTER_DRAGGED, param1, TouchUtil.TOUCH_EVENT_GET_X(param2), TouchUtil.TOUCH_EVENT_GET_Y(param2), -1);
					break;
				}
				case CEvent.EVENT_MOUSE_MOVE:
					// Mouse movement is reported as a drag only while pointer 0 is captured, so
					// plain hovering posts nothing.
					if (WindowApp.PointerCapture(0) == null) break;
					WindowApp.PutEvent(Event.EType.POINTER_DRAGGED, 0, MouseUtil.MOUSE_EVENT_GET_X(param2), MouseUtil.MOUSE_EVENT_GET_Y(param2), -1);
					break;
	
				case CEvent.EVENT_TOUCH_BEGAN:
				{
					WindowApp.PutEvent(Event.EType.POINTER_PRESSED, param1, TouchUtil.TOUCH_EVENT_GET_X(param2), TouchUtil.TOUCH_EVENT_GET_Y(param2), -1);
					break;
				}
				case CEvent.EVENT_MOUSE_LPRESS:
				{
					// The mouse always posts as pointer 0, unlike touch, which uses param1 as the
					// pointer id.
					WindowApp.PutEvent(Event.EType.POINTER_PRESSED, 0, MouseUtil.MOUSE_EVENT_GET_X(param2), MouseUtil.MOUSE_EVENT_GET_Y(param2), -1);
					break;
				}
				
				case CEvent.EVENT_TOUCH_ENDED:
				// A removed touch is reported the same way as an ended one, so a window sees a
				// release either way.
				case CEvent.EVENT_TOUCH_REMOVE:
				{
					WindowApp.PutEvent(Event.EType.POINTER_RELEASED, param1, TouchUtil.TOUCH_EVENT_GET_X(param2), TouchUtil.TOUCH_EVENT_GET_Y(param2), -1);
					break;
				}
				case CEvent.EVENT_MOUSE_LRELEASE:
				{
					WindowApp.PutEvent(Event.EType.POINTER_RELEASED, 0, MouseUtil.MOUSE_EVENT_GET_X(param2), MouseUtil.MOUSE_EVENT_GET_Y(param2), -1);
					break;
				}
				
				case CEvent.EVENT_VIEW_CHANGED:
				case CEvent.EVENT_ORIENTATION_CHANGED:
				{
					// The App is told first, then the original id is posted as a command, so
					// listeners can still tell a view change from an orientation change.
					m_appLayer.HandleDeviceOrientationChanged();
					WindowApp.PutEvent(Event.EType.COMMAND, id);
					break;
				}
				case CGameApp.EVENT_ACCEL:
				{
					// The reading is a 64-bit word built from param2 (high) and param1 (low) that
					// holds three signed 21-bit fields: x in bits 0-20, y in bits 21-41 and z in
					// bits 42-62. Each shift pair moves a field to the top of an int, then shifts
					// it back arithmetically to sign-extend it.
					ulong reading = ((ulong)param2 << 32) | param1;
					int xt = (int)(reading << 11) >> 11;
					int yt = (int)(reading >> 10) >> 11;
					int zt = (int)(reading >> 31) >> 11;
					// The fields are 16.16 fixed point: a raw x of 0x010000 gives 1.0, and
					// 0x1F0000 sign-extends to -65536 and gives -1.0, so each axis spans about -16
					// to +16.
					float xa = (xt / 65536f);
					float ya = (yt / 65536f);
					float za = (zt / 65536f);
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_ACCEL, xa, ya, za);
					break;
				}
				// Here and below, matching ids from CEvent and CGameApp are merged: either one is
				// posted as the CGameApp id, so receivers need to check only one value.
				case CEvent.EVENT_LOCALE_CHANGED:
				case CGameApp.EVENT_LOCALE_CHANGED:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_LOCALE_CHANGED);
					break;
				}
				case CEvent.EVENT_MEDIA_STOPPED:
				case CGameApp.EVENT_MEDIA_STOPPED:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_MEDIA_STOPPED);
					break;
				}
				case CEvent.EVENT_MEDIA_STARTED:
				case CGameApp.EVENT_MEDIA_STARTED:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_MEDIA_STARTED);
					break;
				}
				case CEvent.EVENT_LISTENER_READY:
				case CGameApp.EVENT_LISTENER_READY:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_LISTENER_READY);
					break;
				}
				case CEvent.EVENT_GESTURE_DOUBLE_TAP:
				case CGameApp.EVENT_GESTURE_DOUBLE_TAP:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_GESTURE_DOUBLE_TAP);
					break;
				}
				case CEvent.EVENT_CAN_PURCHASE_CHANGED:
				case CGameApp.EVENT_CAN_PURCHASE_CHANGED:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CGameApp.EVENT_CAN_PURCHASE_CHANGED);
					break;
				}
				// Rotation and acceleration are posted as bare commands; unlike EVENT_ACCEL, their
				// param1 and param2 are not forwarded.
				case CEvent.EVENT_ROTATION:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CEvent.EVENT_ROTATION);
					break;
				}
				case CEvent.EVENT_ACCELERATION:
				{
					WindowApp.PutEvent(Event.EType.COMMAND, CEvent.EVENT_ACCELERATION);
					break;
				}
				// Any unlisted id is still posted as a command carrying the raw id and no
				// parameters.
				default:
				{
					// Send the event off even if we don't have a Swerve/CK event equivalent for it yet
					WindowApp.PutEvent(Event.EType.COMMAND, id);
					break;
				}
			}
		}
        
        

        // The result is true in every case, including when m_appLayer is null and nothing was
        // handled.
        return true;
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * HandleUpdate                                                  *
    // *      Feeds the application layer a time elapsed, then passes  *
    // *      the update up the node ladder                            *
    // *****************************************************************
    public override bool HandleUpdate(int timeElapsedMS)
    {
        // Logic
        m_appLayer.HandleUpdate(timeElapsedMS);

        

        // Returns true whatever the App does with the update.
        return true;
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * HandleRender                                                  *
    // *      Renders the application layer                            *
    // *****************************************************************
    public override bool HandleRender()
    {
        // App drawing is bracketed by RenderBegin and RenderEnd in this order; moving the App call
        // outside the pair would put its drawing outside the frame that RenderEnd flushes.
        RenderBegin();

        m_appLayer.HandleRender();

        // Flush everything now.
        RenderEnd();

        return true;
    }
	
	
	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * SetInterrupt                                                  *
    // *      Sets the interrupt state for the node                    *
    // * value: New interrupt state                                    *
    // *****************************************************************
    public override void SetInterrupt(int interrupt)
    {
        // Code
        base.SetInterrupt(interrupt);
    }
	
	
	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * GetInterrupt                                                  *
    // *      Gets the interrupt state for the node                    *
    // *****************************************************************
    public override int GetInterrupt()
    {
        // Code
        return base.GetInterrupt();
    }
	
	
	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * ClearInterrupt                                                *
    // *      Clears the interrupt state for the node                  *
    // *****************************************************************
    public override void ClearInterrupt()
    {
        // Code
        base.ClearInterrupt();
    }

    // Member data
    //

    // Application layer
    protected App           m_appLayer;
}
