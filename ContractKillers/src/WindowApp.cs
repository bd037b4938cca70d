/*
 * Runs the frame loop of a window-based app around a root display window. HandleCreate builds the
 * display and runs a first update; the host then calls HandleUpdate and HandlePaint each frame,
 * and HandleDestroy at the end. Input arrives through PutEvent and the Put* helpers into a pooled,
 * singly linked queue, which HandleEvents drains once per update. While draining, it tracks up to
 * ten pointer slots and hands each event first to the virtual On* hooks, then to the display.
 * HandleUpdate keeps an eight-sample frame-time history to derive delta time and FPS, and
 * HandlePaint reseeds the opacity and translation stacks that windows push and pop while painting.
 */
using System;
using com.zenmetor.shared;

public class WindowApp
{
    /// <summary>
    /// The frame-time history holds 1 &lt;&lt; 3 = 8 samples; the bit count lets HandleUpdate
    /// divide the sum by 8 with a right shift.
    /// </summary>
    public const int COLLECT_NUMBER_BIT = 3;
    public const int COLLECT_NUMBER = (1 << COLLECT_NUMBER_BIT);
    /// <summary>
    /// Upper bound on the pooled free events kept after HandleEvents trims the pool; extra ones are
    /// unlinked and dropped.
    /// </summary>
    public const int CACHE_EVENTS_NUMBER = 4;
    /// <summary>
    /// Number of pointer slots; every pointer array below is sized by it, and each pointer accessor
    /// rejects slot numbers outside 0..9.
    /// </summary>
    public const int MAX_POINTERS_NUMBER = 10;
    // Commands of the dialog buttons (CDialogWindow), the GPS map dialog ids of GlobalEventIds; a
    // dialog is closed by the back command.
    public const uint WINDOW_COMMAND_ACCEPT = GlobalEventIds.EventId_OkButton, WINDOW_COMMAND_REJECT = GlobalEventIds.EventId_CancelButton; // CSwerveGame takes both (with back) as "dialog closed"
    public const uint WINDOW_COMMAND_EXTRA = GlobalEventIds.EventId_GPSMapDialogExtra, WINDOW_COMMAND_CLOSEDIALOG = (uint)Event.ECommand.COMMAND_INPUT_BACK;

    /// <summary>
    /// Returned by Instance() and read by every static helper, so those helpers need it set;
    /// Dispose clears it.
    /// </summary>
    protected static WindowApp m_instance;

    /// <summary>
    /// Device uptime read at the start of the last HandleUpdate or FixTimeAfterLongLoad;
    /// FixTimeAfterLongLoad measures its gap from this value.
    /// </summary>
    protected int m_systemTimeMS;
    /// <summary>
    /// Accumulated app time: the sum of the elapsed ms passed to HandleUpdate plus any gaps added
    /// by FixTimeAfterLongLoad.
    /// </summary>
    protected int m_realTimeMS;
    /// <summary>
    /// Average of the eight frame samples in m_frameTimeMS, used to compute m_fps.
    /// </summary>
    protected int m_realAvgDeltaTimeMS;
    /// <summary>
    /// Game time and frame delta as set by UpdateTime; m_timeSec and m_dtSec hold the same values
    /// in seconds and are recomputed right after each UpdateTime call.
    /// </summary>
    protected int m_timeMS;
    protected int m_dtMS;
    protected int m_testRestartTimer;
    /// <summary>
    /// Durations in ms of the last HandleEvents, HandleUpdate (events included) and HandlePaint,
    /// measured with device uptime.
    /// </summary>
    protected int m_dtEventHandleMS;
    protected int m_dtUpdateMS;
    protected int m_dtPaintMS;
    protected float m_timeSec;
    protected float m_dtSec;
    protected float m_fps;

    /// <summary>
    /// Events being dispatched by the current HandleEvents call; this list is refilled from
    /// m_newEvents only once it is empty.
    /// </summary>
    protected Event m_frameEvents;
    /// <summary>
    /// Queue that PutEvent appends to; m_newEventLast is its tail, so appends need no walk, and
    /// both are null when the queue is empty.
    /// </summary>
    protected Event m_newEvents;
    protected Event m_newEventLast;
    /// <summary>
    /// Recycled Event objects linked through m_next, with m_freeEventsNumber as their count, so
    /// PutEvent can reuse them instead of allocating.
    /// </summary>
    protected Event m_freeEvents;
    protected int m_freeEventsNumber;

    protected Window m_display;
    protected Window m_softkeysContainer;

    protected int m_cachedWidth;
    protected int m_cachedHeight;

    protected bool m_save_on_exit;
    public bool m_restart;

    /// <summary>
    /// Last eight frame durations, oldest first; HandleUpdate shifts them left and writes the
    /// newest at index COLLECT_NUMBER - 1, which UpdateTime reads as the delta.
    /// </summary>
    protected int[] m_frameTimeMS = new int[COLLECT_NUMBER];

    /// <summary>
    /// Per-slot state: the window capturing the pointer, the pointer id bound to the slot (-1 when
    /// unused), the game time of the last press, and the current and previous positions.
    /// </summary>
    protected Window[] m_pointerCaptures = new Window[MAX_POINTERS_NUMBER];
    protected int[] m_pointerId = new int[MAX_POINTERS_NUMBER];
    protected int[] m_pointerTimeMS = new int[MAX_POINTERS_NUMBER];
    protected Window.Point[] m_pointer = new Window.Point[MAX_POINTERS_NUMBER];
    protected Window.Point[] m_prevPointer = new Window.Point[MAX_POINTERS_NUMBER];

    /// <summary>
    /// Chooses whether RemoveEventsByType drops command events (COMMAND and TUNNEL_COMMAND) or all
    /// other events.
    /// </summary>
    protected enum ERemoveEventType
    {
        EVENT_REMOVE_CMDS = 0,
        EVENT_REMOVE_NOT_CMDS = 1
    };

    /// <summary>
    /// Growable array used as a stack; it starts with room for 8 and doubles when full, so the 9th
    /// add grows it from 8 to 16 and the 17th from 16 to 32.
    /// </summary>
    public class FastSimpleVector<T>
    {
        // elements
        protected T[] buf;
        protected int bufSize;
        protected int itemsNumber;

        public FastSimpleVector()
        {
            bufSize = 8;
            buf = new T[bufSize];
            itemsNumber = 0;
        }

        public void Dispose()
        {
            buf = null;
        }

        public int size()
        {
            return itemsNumber;
        }

        /// <summary>
        /// Only changes the count, with no bounds check or clearing; callers use it to pop (size -
        /// 1) or to empty (0), and slots past the count keep stale values until overwritten.
        /// </summary>
        public void setsize(int value)
        {
            itemsNumber = value;
        }

        public T elementAt(int i)
        {
            return buf[i];
        }

        /// <summary>
        /// Reads the top element; the vector must hold at least one, since an empty one indexes -1
        /// and throws.
        /// </summary>
        public T lastElement()
        {
            return buf[itemsNumber - 1];
        }

        /// <summary>
        /// The item is stored by value into the buffer; growth copies the old buffer to the front
        /// of the new one, so existing indices stay valid.
        /// </summary>
        public void addElement(ref T item)
        {
            if (itemsNumber == bufSize)
            {
                // realloc
                int newSize = (bufSize << 1);
                T[] newBuf = new T[newSize];
                buf.CopyTo(newBuf, 0);
                buf = newBuf;
                bufSize = newSize;
            }
            buf[itemsNumber++] = item;
        }
    };

    /// <summary>
    /// Stacks that windows push and pop during painting; each HandlePaint resets them to one base
    /// entry (opacity 1, translation (0,0)) and empties the windows cache.
    /// </summary>
    protected FastSimpleVector<float> m_opacityStack = new FastSimpleVector<float>();
    protected FastSimpleVector<Window.Point> m_translationStack = new FastSimpleVector<Window.Point>();
    protected FastSimpleVector<Window> m_windowsCache = new FastSimpleVector<Window>();

    protected System.Random m_rand = new System.Random();

    /// <summary>
    /// Resets all state through reinit; the instance reference is not set here.
    /// </summary>
    protected WindowApp()
    {
        reinit();
    }

    /// <summary>
    /// Returns both queues to the free list, then unlinks every pooled event so none stays
    /// reachable from another, and clears the static instance.
    /// </summary>
    public virtual void Dispose()
    {
        ClearAllEvents();

        Event e = m_freeEvents;
        while ((e != null))
        {
            Event next = e.m_next;
            e.m_next = null;
            e = null;
            e = next;
        };
        m_freeEvents = null;
        m_freeEventsNumber = 0;

        m_instance = null;
    }

    public static WindowApp Instance()
    {
        return m_instance;
    }

    public static Window Display()
    {
        return Instance().m_display;
    }

    public static int Width()
    {
        return Instance().m_cachedWidth;
    }

    public static int Height()
    {
        return Instance().m_cachedHeight;
    }

    public static int RandInt()
    {
        return Instance().m_rand.Next();
    }

    public static int RandInt(int max)
    {
        return Instance().m_rand.Next(max);
    }

    public static float RandFloat()
    {
        return (float)Instance().m_rand.NextDouble();
    }

    public static float RandCFloat()
    {
        return (float)(Instance().m_rand.NextDouble() );
    }

    /// <summary>
    /// Takes an event from the free list when one exists, otherwise allocates one, and appends it
    /// to the tail of the new-events queue; it is dispatched by a later HandleEvents call, after
    /// the current frame list is drained.
    /// </summary>
    public static void PutEvent(Event.EType type, uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        WindowApp app = Instance();

        Event e = app.m_freeEvents;
        if (e != null)
        {
            app.m_freeEvents = e.m_next;
            app.m_freeEventsNumber--;
            e.Init(type, cmd, p0, p1, p2);
        }
        else
        {
            e = new Event(type, cmd, p0, p1, p2);
        }

        // When a tail exists, the event is linked after it; otherwise the queue was empty and the
        // event becomes both head and tail.
        if (app.m_newEventLast != null)
        {
            app.m_newEventLast.m_next = e;
            app.m_newEventLast = e;
        }
        else
        {
            app.m_newEvents = app.m_newEventLast = e;
        }
    }

    /// <summary>
    /// Puts timing, queues, pointer slots and the display back to a start state and reseeds the
    /// random generator from current seconds XOR uptime ms.
    /// </summary>
    public void reinit()
    {
        m_systemTimeMS = m_realTimeMS = m_timeMS = -10;
        m_realAvgDeltaTimeMS = m_dtMS = 100;
        m_realTimeMS = 0;
        m_timeMS = 0;
        m_dtMS = 0;
        m_testRestartTimer = 0;

        m_timeSec = m_timeMS * 0.001f;
        m_dtSec = m_dtMS * 0.001f;
        // Every frame sample starts at 100 ms, so the first HandleUpdate averages seven 100 ms
        // samples with the new delta; with HandleCreate's 1 ms first update this gives 701 >> 3 =
        // 87 ms, about 11.5 FPS.
        for (int i = 0; i < COLLECT_NUMBER; ++i)
            m_frameTimeMS[i] = 100;
        m_dtEventHandleMS = 0;
        m_dtUpdateMS = 0;
        m_dtPaintMS = 0;
        m_fps = 0.0f;

        // The lists are set to null without recycling, so any pending events are dropped.
        m_frameEvents = null;
        m_newEvents = m_newEventLast = null;
        m_freeEvents = null;
        m_freeEventsNumber = 0;

        m_display = null;
        m_softkeysContainer = null;

        for (int i = 0; i < MAX_POINTERS_NUMBER; i++)
        {
            m_pointerTimeMS[i] = 0;
            m_pointerCaptures[i] = null;
            m_pointerId[i] = -1;
            m_pointer[i].x = m_pointer[i].y = 0;
            m_prevPointer[i].x = m_prevPointer[i].y = 0;
        }

        m_cachedWidth = 0;
        m_cachedHeight = 0;

        // Base opacity of 1, so Opacity() and PushOpacity have a top to read before the first
        // HandlePaint.
        float op = 1.0f;
        m_opacityStack.addElement(ref op);

        m_rand = new System.Random((int)(ICStdUtil.GetTimeSeconds() ^ ICStdUtil.GetUpTimeMS()));

        m_restart = false;
    }

    /// <summary>
    /// Drops queued command events from both the frame list (0) and the new-events list (1),
    /// keeping input events.
    /// </summary>
    public static void ClearCommands()
    {
        WindowApp app = Instance();
        app.RemoveEventsByType(0, ERemoveEventType.EVENT_REMOVE_CMDS);
        app.RemoveEventsByType(1, ERemoveEventType.EVENT_REMOVE_CMDS);
    }

    public static void ClearNotCommands()
    {
        WindowApp app = Instance();
        app.RemoveEventsByType(0, ERemoveEventType.EVENT_REMOVE_NOT_CMDS);
        app.RemoveEventsByType(1, ERemoveEventType.EVENT_REMOVE_NOT_CMDS);
    }

    /// <summary>
    /// Walks one list (0 = frame, 1 = new) and moves each event whose command-ness matches the
    /// request onto the free list, keeping the rest in their order.
    /// </summary>
    protected void RemoveEventsByType(int list, ERemoveEventType type)
    {
        bool remCmds = (type == ERemoveEventType.EVENT_REMOVE_CMDS);
        Event next;
        Event prev = null;
        Event e;
        Event frameEvents = ((list == 0) ? m_frameEvents : m_newEvents);

        for (e = frameEvents; e != null; e = next)
        {
            next = e.m_next;

            bool IsCmd = (e.m_type == Event.EType.COMMAND || e.m_type == Event.EType.TUNNEL_COMMAND);

            if (remCmds == IsCmd)
            {
                if (prev != null)
                {
                    prev.m_next = next;
                }
                else
                {
                    // Removing the head moves the head forward; the local head is written back to
                    // the chosen field after the loop.
                    frameEvents = next;
                }

                // Keeps the new-events tail valid: if the tail is removed, the last kept event (or
                // null when none remain) becomes the tail, so later PutEvent calls append to the
                // right node.
                if (e == m_newEventLast)
                {
                    m_newEventLast = prev;
                }

                e.m_next = m_freeEvents;
                m_freeEvents = e;
                m_freeEventsNumber++;
            }
            else
            {
                prev = e;
            }
        }

        if (list == 0)
            m_frameEvents = frameEvents;
        else
            m_newEvents = frameEvents;
    }

    /// <summary>
    /// Moves every event of both queues onto the free list; the free count grows by their number,
    /// and HandleEvents trims it back to CACHE_EVENTS_NUMBER later.
    /// </summary>
    public static void ClearAllEvents()
    {
        WindowApp app = Instance();

        Event e;
        Event next;

        e = app.m_frameEvents;
        for (; e != null; e = next)
        {
            next = e.m_next;
            e.m_next = app.m_freeEvents;
            app.m_freeEvents = e;
            app.m_freeEventsNumber++;
        }
        app.m_frameEvents = null;


        e = app.m_newEvents;
        for (; e != null; e = next)
        {
            next = e.m_next;
            e.m_next = app.m_freeEvents;
            app.m_freeEvents = e;
            app.m_freeEventsNumber++;
        }
        app.m_newEvents = app.m_newEventLast = null;
    }

    /// <summary>
    /// Static forwarders to the display window; they need a display, which exists between
    /// HandleCreate and HandleDestroy.
    /// </summary>
    public static void HandleEvent(ref Event e)
    {
        Display().HandleEvent(ref e);
    }

    public static Window HandleEvent(Event.EType type, uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        return Display().HandleEvent(type, cmd, p0, p1, p2);
    }

    public static Window HandleCommand(uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        return Display().HandleCommand(cmd, p0, p1, p2);
    }

    /// <summary>
    /// Unlike the other forwarders, this one returns null instead of calling when there is no
    /// display.
    /// </summary>
    public static Window HandleTunnelCommand(uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        Window disp = Display();
        if (disp != null)
            return disp.HandleTunnelCommand(cmd, p0, p1, p2);
        else
            return null;
    }

    public static void AddToFront(Window w)
    {
        Display().AddToFront(w);
    }

    public static void AddModal(Window w)
    {
        Display().AddModal(w);
    }

    public static void ResetWindows()
    {
        Display().CloseChilds();
    }

    /// <summary>
    /// Slot numbers outside 0..MAX_POINTERS_NUMBER-1 read as no capture or as position (0,0), and
    /// setting a capture for one is ignored.
    /// </summary>
    public static Window PointerCapture(int pointerNum = 0)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
            return Instance().m_pointerCaptures[pointerNum];
        else
            return null;
    }

    public static void SetPointerCapture(int pointerNum, Window w)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
            Instance().m_pointerCaptures[pointerNum] = w;
    }

    public static void GetPointerPos(int pointerNum, ref int x, ref int y)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
        {
            WindowApp app = Instance();
            x = app.m_pointer[pointerNum].x;
            y = app.m_pointer[pointerNum].y;
        }
        else
        {
            x = y = 0;
        }
    }

    public static Window.Point PointerPos(int pointerNum = 0)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
            return Instance().m_pointer[pointerNum];
        else
            return new Window.Point(0, 0);
    }

    public static void GetPrevPointerPos(int pointerNum, ref int x, ref int y)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
        {
            WindowApp app = Instance();
            x = app.m_prevPointer[pointerNum].x;
            y = app.m_prevPointer[pointerNum].y;
        }
        else
        {
            x = y = 0;
        }
    }

    public static Window.Point PrevPointerPos(int pointerNum = 0)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
            return Instance().m_prevPointer[pointerNum];
        else
            return new Window.Point(0, 0);
    }

    /// <summary>
    /// Gives the movement since the previous event for the slot: previous (100,40) and current
    /// (112,35) give (12,-5).
    /// </summary>
    public static void GetPointerOffset(int pointerNum, out int x, out int y)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
        {
            WindowApp app = Instance();
            x = app.m_pointer[pointerNum].x - app.m_prevPointer[pointerNum].x;
            y = app.m_pointer[pointerNum].y - app.m_prevPointer[pointerNum].y;
        }
        else
        {
            x = y = 0;
        }
    }

    public static Window.Point PointerOffset(int pointerNum = 0)
    {
        if (pointerNum >= 0 && pointerNum < MAX_POINTERS_NUMBER)
        {
            WindowApp app = Instance();
            return new Window.Point(app.m_pointer[pointerNum].x - app.m_prevPointer[pointerNum].x, app.m_pointer[pointerNum].y - app.m_prevPointer[pointerNum].y);
        }
        else
        {
            return new Window.Point(0, 0);
        }
    }

    public static Window SoftkeysCapture()
    {
        return Instance().m_softkeysContainer;
    }

    /// <summary>
    /// Clears the softkeys container and asks the display tree, via a command, for the window that
    /// should hold the softkeys. If the answer differs from the old container, it tunnels a command
    /// carrying the new one (possibly null) so windows can react. HandleUpdate runs this every
    /// frame.
    /// </summary>
    public static Window UpdateSoftkeysCapture()
    {
        WindowApp app = Instance();

        Window oldSoftkeys = app.m_softkeysContainer;
        app.m_softkeysContainer = null;
        app.m_softkeysContainer = HandleCommand(0x649999BC, null, null, null);
        if (oldSoftkeys != app.m_softkeysContainer)
        {
            HandleTunnelCommand(0x7E3D3CC1, app.m_softkeysContainer, null, null);
        }

        return app.m_softkeysContainer;
    }

    public static void SetSoftkeysCapture(Window w)
    {
        Instance().m_softkeysContainer = w;
    }

    public static int TimeMS()
    {
        return Instance().m_timeMS;
    }

    public static float TimeSec()
    {
        return Instance().m_timeSec;
    }

    public static int DeltaTimeMS()
    {
        return Instance().m_dtMS;
    }

    public static float DeltaTimeSec()
    {
        return Instance().m_dtSec;
    }

    public static int SystemTimeMS()
    {
        return Instance().m_systemTimeMS;
    }

    public static float FPS()
    {
        return Instance().m_fps;
    }

    public static int DeltaEventHandleMS()
    {
        return Instance().m_dtEventHandleMS;
    }

    public static int DeltaUpdateMS()
    {
        return Instance().m_dtUpdateMS;
    }

    public static int DeltaPaintMS()
    {
        return Instance().m_dtPaintMS;
    }

    public static int RealTimeMS() { return Instance().m_realTimeMS; }

    /// <summary>
    /// Opacity composes by multiplication: with 0.5 on top, PushOpacity(0.4) pushes and returns
    /// 0.2, while PushOpacityExact(0.4) pushes 0.4 unchanged.
    /// </summary>
    public float Opacity()
    {
        return m_opacityStack.lastElement();
    }

    public float PushOpacity(float opacity)
    {
        float val = m_opacityStack.lastElement() * opacity;
        
        m_opacityStack.addElement(ref val);
        return val;
    }

    public float PushOpacityExact(float opacity)
    {
        m_opacityStack.addElement(ref opacity);
        return opacity;
    }

    /// <summary>
    /// Each pop must match a push; popping the base entry leaves the stack empty, and the next
    /// Opacity() read throws.
    /// </summary>
    public void PopOpacity()
    {
        m_opacityStack.setsize(m_opacityStack.size() - 1);
    }

    /// <summary>
    /// The translation stack has an entry only once HandlePaint seeds it, so these calls belong
    /// inside painting.
    /// </summary>
    public Window.Point Translation()
    {
        return m_translationStack.lastElement();
    }

    /// <summary>
    /// Offsets add to the current top: with (10,5) on top, PushTranslation(3,-2) pushes and returns
    /// (13,3).
    /// </summary>
    public Window.Point PushTranslation(int dx, int dy)
    {
        Window.Point val = m_translationStack.lastElement();
        Window.Point delta = new Window.Point(val.x + dx, val.y + dy);
        m_translationStack.addElement(ref delta);
        return m_translationStack.lastElement();
    }

    public void PopTranslation()
    {
        m_translationStack.setsize(m_translationStack.size() - 1);
    }

    /// <summary>
    /// Emptied at the start of each HandlePaint; filling it is left to painting code.
    /// </summary>
    public FastSimpleVector<Window> GetWindowsCache()
    {
        return m_windowsCache;
    }

    /// <summary>
    /// Subclass hooks; HandleCreate, HandleUpdate, HandlePaint, HandleDestroy and the other Handle*
    /// lifecycle methods call them at fixed points.
    /// </summary>
    public virtual void Init() { }
    public virtual void Shutdown() { }
    /// <summary>
    /// The default root window is a WindowColor with colour value 0.
    /// </summary>
    public virtual Window NewDisplayWindow()
    {
        return new WindowColor(new Color_A8R8G8B8(0));
    }
    public virtual void Start() { }
    public virtual void Stop() { }
    public virtual void OnPause() { }
    public virtual void OnResume() { }
    public virtual void OnEnterBackground() { }
    public virtual void OnEnterForeground() { }
    public virtual void OnBeginWindowPaint(ref ICGraphics2d g, Window wnd) { }
    public virtual void OnEndWindowPaint(ref ICGraphics2d g, Window wnd) { }
    public virtual void OnBeginWindowPaint3D(ref ICGraphics2d g, Window wnd) { }
    public virtual void OnEndWindowPaint3D(ref ICGraphics2d g, Window wnd) { }
    /// <summary>
    /// Drops references to the destroyed window from every pointer-capture slot and from the
    /// softkeys container, so none of them points at it later.
    /// </summary>
    public virtual void OnWindowDestroyed(Window wnd)
    {
        for (int cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
        {
            if (m_pointerCaptures[cntr] == wnd)
            {
                m_pointerCaptures[cntr] = null;
            }
        }
        if (m_softkeysContainer == wnd)
        {
            m_softkeysContainer = null;
        }
    }
    public virtual void OnKeyPressed(ref Event evt) { }
    public virtual void OnKeyReleased(ref Event evt) { }
    public virtual void OnCommand(ref Event evt) { }
    public virtual void OnPointerPressed(ref Event evt) { }
    public virtual void OnPointerDragged(ref Event evt) { }
    public virtual void OnPointerReleased(ref Event evt) { }
    public virtual uint RemapKey(uint key) { return key; }

    public virtual void Update() { }
    public virtual void Paint(ref ICGraphics2d g) { }

    /// <summary>
    /// Tears down and rebuilds in order: destroys the display and app, clears game data, resets
    /// state, creates everything again and sets time speed back to 1. The reinit step also drops
    /// queued events and pointer state.
    /// </summary>
    public void RestartApplication()
    {
        HandleDestroy();
        App.ClearGameData();
        reinit();
        HandleCreate();
        App.SetTimeSpeed(1.0f);
    }

    /// <summary>
    /// Only sets flags; the restart itself runs at the end of the next HandleUpdate, once that
    /// frame's events and update are done.
    /// </summary>
    public void InitializeRestartApplication()
    {
        m_restart = true;
        m_save_on_exit = false;
    }

    /// <summary>
    /// Virtual hook that maps real time to game time; the base copies real time and the newest
    /// frame sample, and a subclass can override it to change both.
    /// </summary>
    public virtual void UpdateTime()
    {
        m_timeMS = m_realTimeMS;
        m_dtMS = m_frameTimeMS[COLLECT_NUMBER - 1];
    }

    /// <summary>
    /// Charges time that passed outside HandleUpdate, such as a long load, if at least 5 ms elapsed
    /// since m_systemTimeMS. Real time grows by the gap, and for this UpdateTime call only the
    /// newest sample is set to the gap, so DeltaTimeMS reports it.
    /// </summary>
    public static void FixTimeAfterLongLoad()
    {
        WindowApp app = Instance();
        int sysTime = (int)ICStdUtil.GetUpTimeMS();
        int realDelta = sysTime - app.m_systemTimeMS;
        if (realDelta >= 5)
        {
            app.m_systemTimeMS = sysTime;
            int oldDeltaMS = app.m_frameTimeMS[COLLECT_NUMBER - 1];
            app.m_realTimeMS += realDelta;
            app.m_frameTimeMS[COLLECT_NUMBER - 1] = realDelta;
            app.UpdateTime();
            app.m_timeSec = app.m_timeMS * 0.001f;
            app.m_dtSec = app.m_dtMS * 0.001f;
            // The gap is then folded into the newest sample for the averages: an old sample of 16
            // with a 500 ms gap becomes 516, so the next HandleUpdate's FPS average includes the
            // load.
            app.m_frameTimeMS[COLLECT_NUMBER - 1] = oldDeltaMS + realDelta;
        }
    }

    /// <summary>
    /// Builds the app in order: caches the surface size, calls Init, creates the display window,
    /// initialises and focuses it once, applies the current size and calls Start. It then runs one
    /// 1 ms update, so time and event state are set before the first paint.
    /// </summary>
    public void HandleCreate()
    {
        uint w, h;
        ICRenderSurface surf = ICGraphics.GetInstance().GetTargetSurface();
        surf.GetWidthAndHeight(out w, out h);
        m_cachedWidth = (int)w;
        m_cachedHeight = (int)h;

        Init();

        m_display = NewDisplayWindow();
        // This bit guards the display's Init so it runs once; HandleDestroy clears the same bit
        // before calling Shutdown, which pairs the two calls.
        if ((m_display.Flags() & 0x10000000) == 0)
        {
            m_display.SetFlags(0x10000000);
            m_display.Init();
        }
        if ((m_display.Flags() & 0x20000000) == 0)
        {
            m_display.SetFlags(0x20000000);
            m_display.OnGetFocus();
        }
        m_display.SetFlags(0x00400000);

        HandleDeviceOrientationChanged();

        Start();

        HandleUpdate(1);
    }

    /// <summary>
    /// Tears down in the reverse order of HandleCreate: Stop, display focus loss, child deletion,
    /// display Shutdown if initialised, Close, then the app's Shutdown. It needs a display, and the
    /// display is null afterwards.
    /// </summary>
    public void HandleDestroy()
    {
        Stop();
        m_display.HandleLostFocus();
        m_display.DeleteChilds();
        if ((m_display.Flags() & 0x10000000) != 0)
        {
            m_display.ClearFlags(0x10000000);
            m_display.Shutdown();
        }
        m_display.Close();
        m_display = null;

        Shutdown();
    }

    /// <summary>
    /// Each lifecycle call runs the app hook first, then passes the call down the display tree.
    /// </summary>
    public void HandlePause()
    {
        OnPause();
        m_display.HandlePause();
    }

    public void HandleResume()
    {
        OnResume();
        m_display.HandleResume();
    }

    public void HandleEnterBackground()
    {
        OnEnterBackground();
        m_display.HandleEnterBackground();
    }

    public void HandleEnterForeground()
    {
        OnEnterForeground();
        m_display.HandleEnterForeground();
    }

    /// <summary>
    /// Per-frame entry point: advances time, drains the event queue, updates the display tree,
    /// refreshes the softkeys capture, runs the subclass Update and records how long all of this
    /// took.
    /// </summary>
    public void HandleUpdate(int timeElapsedMS)
    {
        m_systemTimeMS = (int)ICStdUtil.GetUpTimeMS();
        int lastTime = m_realTimeMS;
        m_realTimeMS += timeElapsedMS;
        int summTime = 0;
        int cntr;
        // Shifts the history one step older while summing the seven kept samples, then appends the
        // new delta (timeElapsedMS). For example, seven 100 ms samples plus 20 sum to 720, and 720
        // >> 3 gives a 90 ms average, about 11.1 FPS.
        for (cntr = 1; cntr < COLLECT_NUMBER; cntr++)
        {
            m_frameTimeMS[cntr - 1] = m_frameTimeMS[cntr];
            summTime += m_frameTimeMS[cntr];
        }
        m_frameTimeMS[COLLECT_NUMBER - 1] = m_realTimeMS - lastTime;
        summTime += m_frameTimeMS[COLLECT_NUMBER - 1];
        m_realAvgDeltaTimeMS = (summTime >> COLLECT_NUMBER_BIT);
        // If the average rounds down to 0 (less than 8 ms in total across the eight samples), the
        // float division yields infinity rather than throwing.
        m_fps = 1000.0f / m_realAvgDeltaTimeMS;
        UpdateTime();
        m_timeSec = m_timeMS * 0.001f;
        m_dtSec = m_dtMS * 0.001f;

        // Events are handled after time is updated, so handlers see this frame's TimeMS and
        // DeltaTimeMS.
        HandleEvents();

        m_display.HandleUpdate(true);
        UpdateSoftkeysCapture();
        Update();

        int upTime = (int)ICStdUtil.GetUpTimeMS();
        m_dtUpdateMS = upTime - m_systemTimeMS;

        // The restart runs last so the frame's update finishes first; the reinit inside
        // RestartApplication also resets the flag.
        if (m_restart)
        {
            m_restart = false;
            RestartApplication();
        }
    }

    /// <summary>
    /// Resizes the display to the surface only when the surface size differs from the cached one.
    /// </summary>
    public void HandleDeviceOrientationChanged()
    {
        uint w, h;
        ICRenderSurface surf = ICGraphics.GetInstance().GetTargetSurface();
        surf.GetWidthAndHeight(out w, out h);
        if (m_cachedWidth != (int)w || m_cachedHeight != (int)h)
        {
            m_cachedWidth = (int)w;
            m_cachedHeight = (int)h;
            m_display.SetRect(0, 0, m_cachedWidth, m_cachedHeight, true);
        }
    }

    /// <summary>
    /// Paints one frame. It first resets the 2D transform, colour, clip, the opacity and
    /// translation stacks and the windows cache, and resizes the display if the surface changed.
    /// Then the display tree paints, the subclass paints on top, and the time taken is recorded.
    /// </summary>
    public void HandlePaint()
    {
        int sysTime = (int)ICStdUtil.GetUpTimeMS();
        
        ICGraphics2d g2d = ICGraphics2d.GetInstance();
        ICRenderSurface surf = ICGraphics.GetInstance().GetTargetSurface();
        g2d.LoadIdentity();
        m_opacityStack.setsize(0);
        float op = 1.0f;
        m_opacityStack.addElement(ref op);
        g2d.SetColor(CMathFixed.FloatToFixed(1.0f), 0, 0, 0);
        m_translationStack.setsize(0);
        Window.Point val = new Window.Point(0, 0);
        m_translationStack.addElement(ref val);
        m_windowsCache.setsize(0);

        uint w = 0, h = 0;
        surf.GetWidthAndHeight(out w, out h);
        g2d.SetClip(0, 0, w, h);

        if (m_cachedWidth != (int)w || m_cachedHeight != (int)h)
        {
            m_cachedWidth = (int)w;
            m_cachedHeight = (int)h;
            m_display.SetRect(0, 0, m_cachedWidth, m_cachedHeight, true);
        }
        m_display.HandlePaint(ref g2d);

        Paint(ref g2d);

        int upTime = (int)ICStdUtil.GetUpTimeMS();
        m_dtPaintMS = upTime - sysTime;
    }

    /// <summary>
    /// Queues raw input for the next HandleEvents. Key codes go in cmd; the pointer helpers pass
    /// pointer id 0 in cmd, put x and y in params 0 and 1, and leave param 2 null for slot
    /// assignment.
    /// </summary>
    public void PutKeyPressed(int key)
    {
        PutEvent(Event.EType.KEY_PRESSED, (uint)key, null, null, null);
    }

    public void PutKeyReleased(int key)
    {
        PutEvent(Event.EType.KEY_RELEASED, (uint)key, null, null, null);
    }

    public void PutPointerPressed(int x, int y)
    {
        PutEvent(Event.EType.POINTER_PRESSED, 0, (int)x, (int)y, null);
    }

    public void PutPointerReleased(int x, int y)
    {
        PutEvent(Event.EType.POINTER_RELEASED, 0, (int)x, (int)y, null);
    }

    public void PutPointerDragged(int x, int y)
    {
        PutEvent(Event.EType.POINTER_DRAGGED, 0, (int)x, (int)y, null);
    }

    /// <summary>
    /// Drains the frame list. It trims the free pool to four and, if the frame list is empty, moves
    /// the new queue into it. Then it pops each event, updates pointer slots, calls the matching
    /// On* hook, passes any event that is still not cleared to the display, and recycles the event.
    /// </summary>
    protected void HandleEvents()
    {
        int sysTime = (int)ICStdUtil.GetUpTimeMS();
        
        // Pool trim: events beyond CACHE_EVENTS_NUMBER are unlinked and left for the garbage
        // collector.
        while (m_freeEventsNumber > CACHE_EVENTS_NUMBER)
        {
            Event n = m_freeEvents;
            m_freeEvents = n.m_next;
            m_freeEventsNumber--;
            n.m_next = null;
            n = null;
        }

        // Events queued while this loop runs stay in m_newEvents and wait for the next call.
        if (m_frameEvents == null)
        {
            m_frameEvents = m_newEvents;
            m_newEvents = m_newEventLast = null;
        }

        while ((m_frameEvents != null))
        {
            Event e = m_frameEvents;
            m_frameEvents = e.m_next;
            e.m_next = null;


            switch (e.m_type)
            {
                // A press whose param 2 reports a negative slot gets one in three steps: a slot
                // already bound to this pointer id; otherwise the first slot with no capture
                // window; otherwise the slot with the oldest press time, which is rebound to this
                // id.
                case Event.EType.POINTER_PRESSED:
                    if (e.ParamsUint(2) < 0)
                    {
                        int cntr;
                        for (cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
                        {
                            if (m_pointerId[cntr] == e.m_cmd)
                            {
                                m_pointerTimeMS[cntr] = m_timeMS;
                                e.m_params[2] = cntr;
                                break;
                            }
                        }
                        if (cntr == MAX_POINTERS_NUMBER)
                        {
                            for (cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
                            {
                                if (m_pointerCaptures[cntr] == null)
                                {
                                    m_pointerTimeMS[cntr] = m_timeMS;
                                    m_pointerId[cntr] = (int)e.m_cmd;
                                    e.m_params[2] = cntr;
                                    break;
                                }
                            }
                            if (cntr == MAX_POINTERS_NUMBER)
                            {
                                // Example: press times {40, 10, 25, ...} pick slot 1; ties keep
                                // the lowest index, because only a strictly smaller time replaces
                                // the pick.
                                int minTime = Int32.MaxValue;
                                int idx = 0;
                                for (cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
                                {
                                    if (minTime > m_pointerTimeMS[cntr])
                                    {
                                        minTime = m_pointerTimeMS[cntr];
                                        idx = cntr;
                                    }
                                }
                                cntr = idx;
                                m_pointerTimeMS[cntr] = m_timeMS;
                                m_pointerId[cntr] = (int)e.m_cmd;
                                e.m_params[2] = cntr;
                            }
                        }
                    }
                    // A valid press drops the slot's capture window and shifts the old position to
                    // previous, so PointerOffset after a press is the jump from the last known
                    // position.
                    if (e.ParamsUint(2) >= 0 && e.ParamsUint(2) < MAX_POINTERS_NUMBER)
                    {
                        m_pointerCaptures[e.ParamsUint(2)] = null;
                        m_prevPointer[e.ParamsUint(2)] = m_pointer[e.ParamsUint(2)];
                        m_pointer[e.ParamsUint(2)].x = e.ParamsUint(0);
                        m_pointer[e.ParamsUint(2)].y = e.ParamsUint(1);
                        OnPointerPressed(ref e);
                    }
                    else
                    {
                        // Events with no valid slot are cleared, so they reach neither the display
                        // nor the pool unhandled.
                        e.Clear();
                    }
                    break;
                // Drag and release only look up an existing binding; a pointer id with no bound
                // slot leaves the event cleared.
                case Event.EType.POINTER_DRAGGED:
                    if (e.ParamsUint(2) < 0)
                    {
                        for (int cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
                        {
                            if (m_pointerId[cntr] == e.m_cmd)
                            {
                                e.m_params[2] = cntr;
                                break;
                            }
                        }
                    }
                    if (e.ParamsUint(2) >= 0 && e.ParamsUint(2) < MAX_POINTERS_NUMBER)
                    {
                        m_prevPointer[e.ParamsUint(2)] = m_pointer[e.ParamsUint(2)];
                        m_pointer[e.ParamsUint(2)].x = e.ParamsUint(0);
                        m_pointer[e.ParamsUint(2)].y = e.ParamsUint(1);
                        OnPointerDragged(ref e);
                    }
                    else
                    {
                        e.Clear();
                    }
                    break;
                case Event.EType.POINTER_RELEASED:
                    if (e.ParamsUint(2) < 0)
                    {
                        for (int cntr = 0; cntr < MAX_POINTERS_NUMBER; cntr++)
                        {
                            if (m_pointerId[cntr] == e.m_cmd)
                            {
                                e.m_params[2] = cntr;
                                break;
                            }
                        }
                    }
                    if (e.ParamsUint(2) >= 0 && e.ParamsUint(2) < MAX_POINTERS_NUMBER)
                    {
                        m_prevPointer[e.ParamsUint(2)] = m_pointer[e.ParamsUint(2)];
                        m_pointer[e.ParamsUint(2)].x = e.ParamsUint(0);
                        m_pointer[e.ParamsUint(2)].y = e.ParamsUint(1);
                        int tmpPointerNum = e.ParamsUint(2);
                        // After the hook, an uncleared release goes to the display here and is
                        // then cleared, so the generic dispatch below does not deliver it twice;
                        // the slot's capture stays set while the display handles it and is
                        // released only afterwards.
                        OnPointerReleased(ref e);
                        if (!e.IsClear())
                        {
                            m_display.HandleEvent(ref e);
                            e.Clear();
                        }
                        m_pointerCaptures[tmpPointerNum] = null;
                    }
                    else
                    {
                        e.Clear();
                    }
                    break;
                case Event.EType.COMMAND:
                case Event.EType.TUNNEL_COMMAND:
                    // This command id stops the drain. The event is recycled and the call returns
                    // at once, skipping the back-key check. Later frame events are left for the
                    // next call, which handles them before any newly queued ones.
                    if (e.m_cmd == 0x7FFFFF9C)
                    {
                        e.m_next = m_freeEvents;
                        m_freeEvents = e;
                        m_freeEventsNumber++;

                        int notFailed = (int)ICStdUtil.GetUpTimeMS();
                        m_dtEventHandleMS = notFailed - sysTime;
                        return;
                    } else
                        OnCommand(ref e);
                    break;
                default:
                    break;
            }
            // Hooks can consume an event by clearing it; otherwise the display tree receives it.
            if (!e.IsClear())
            {
                m_display.HandleEvent(ref e);
            }

            e.m_next = m_freeEvents;
            m_freeEvents = e;
            m_freeEventsNumber++;
        }
        // While the applet reports the back key as pressed, each call sends a freshly allocated
        // command straight to the display, outside the queue and pool.
        if (CApplet.GetInstance().backKeyPressed)
        {
            Event e = new Event(Event.EType.COMMAND, 0x97204784, null, null, null);
            m_display.HandleEvent(ref e);
        }
        int upTime = (int)ICStdUtil.GetUpTimeMS();
        m_dtEventHandleMS = upTime - sysTime;
    }
}
