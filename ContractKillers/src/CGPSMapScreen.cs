using System;
using System.Reflection;
using com.zenmetor.shared;

public class CGPSMapScreen : Window {
  public const int GPS_STATE_INFORMANT = 0;//Id state
  public const int GPS_STATE_MESSAGE = 1;//Id state
  public int CDH_GPS_SCREEN_HUNT_REAL_TIME_MS;// Change it to change hunt time

    public static int CDH_GPS_SCREEN_TIME_LINE_TOP = 10;
  public static int CDH_GPS_SCREEN_ANIMAL_GROUP_TIME_TO_ESCAPE_MS = 5000;//Appear time for groups of animal
  public static int CDH_GPS_SCREEN_ANIMAL_SOUND_MIN_TIME_MS = 8000;//Minimum duration for sound
  public static int CDH_GPS_SCREEN_ANIMAL_SOUND_MAX_TIME_MS = 10000;//Maximum duration for sound
  public static int CDH_GPS_SCREEN_START_HUNT_HOUR = 5;
  public static int CDH_GPS_SCREEN_END_HUNT_HOUR = 17;
  public static int CDH_GPS_SCREEN_HEADS_BAR_TOP_BORDERS_HEIGHT = 15;//Top and bottom hud margin heights for target panel
  public static int CDH_GPS_SCREEN_HEADS_BAR_BOTTOM_BORDER_HEIGHT = 30; 
  public static int CDH_GPS_SCREEN_EMPTY_DESK_WIDTH = 36;//width pf target panel
  public static int CDH_GPS_SCREEN_FONT_HEIGHT_ADJUST = 8;
  public static int HEADS_BAR_OFFSET_TOP = -8;
  public static bool pointerEventHandled = false;
  public static int distX = 0;
  public static int distY = 0;
  public static int CDH_GPS_MAP_AREA_INSET_LEFT = 15;//Left border for area where you can hunt
  public static int CDH_GPS_MAP_AREA_INSET_TOP = 30;
  public static int CDH_GPS_MAP_AREA_INSET_RIGHT = 50;
  public static int CDH_GPS_MAP_AREA_INSET_BOTTOM = CDH_GPS_MAP_AREA_INSET_LEFT;
  public static int CDH_GPS_MAP_HEADS_BAR_TOP = 20;
  public static int CDH_TIME_LINE_INSET_X = 10;

  private static int CDH_GPS_SCREEN_HUNT_DAY_DURATION_MS = (CDH_GPS_SCREEN_END_HUNT_HOUR - CDH_GPS_SCREEN_START_HUNT_HOUR) * 60 * 1000;

  public enum Interrupts {
        NODE_INTERRUPT_NONE = 0,
        NODE_INTERRUPT_ADVANCE,
        NODE_INTERRUPT_BACK
  };

  private const int STATE_SUCCESS_PLUS_CASH = 3;
  private const int STATE_SUCCESS_PLUS_AMMO = 4;
  private const int STATE_SUCCESS_PLUS_BOUNTIES = 5;
  private const int STATE_LOADING_GPS_MAP = 6;
  private const int WINDOW_FLAG_RENDER_OFF = 1;
  private const uint CMD_BACK_KEY_EXIT = 2535475076u;

  private CGPSMapScreen.CachedData m_cachedData;
  private int m_time;
  private float tapjoyTimeout;
  
  private com.zenmetor.shared.ICRenderSurface m_pLeft;// Leftside
  private com.zenmetor.shared.ICRenderSurface m_pRight;//Rightside
  private CBitmapLoader m_pLocationMask; //Map
   
  private com.zenmetor.shared.ICRenderSurface m_pEmptyDeskImg;//Empty image for targets panel
  private com.zenmetor.shared.ICRenderSurface m_pHeadsBarImg;//Targets panel
  private com.zenmetor.shared.ICRenderSurface m_pTimeLineImg;//Time  line
  private com.zenmetor.shared.ICRenderSurface m_pSunImg; //Sun in time-line
  private com.zenmetor.shared.ICRenderSurface m_pVictimMarkImg;//Kill target

  private int m_animal_sound_counter_ms;
  private int m_backgroundX;
  private int m_backgroundY;
  private bool m_scanStarted;
  private int m_pScanProbs;
  private int m_state;//Id state

  private DRADARIA_GPSMap m_pGPSMap;
  
  private DRADARIA_MenuButton m_optionsButton;//Button to access options and configurations
  private DRADARIA_MenuButton m_helpButton;//Button to access the help screen
  private DRADARIA_MenuButton m_exitButton;//Button to exit the game
  DRADARIA_MenuButton m_backButton;
  DRADARIA_NetworkWindow m_network;
  bool m_bWaitForAnimalsToFlee;

  private bool m_isResourcesLoaded;//Control if the hud resources are already loaded
  private bool m_bHuntDayEnded; // Control for the statement that the hunt day has finished

  private XString m_paused_text = new XString (); //Title for screen when is pause
  PointerEventController m_pointer = new PointerEventController();//Controller for events driven by Pointer

	/// <summary>
	/// The cachedData argument is not stored here; m_cachedData stays null until ResetMap assigns
	/// it.
	/// </summary>
	public CGPSMapScreen(CGPSMapScreen.CachedData cachedData) : base(false) {
    m_backgroundX = 0;
    m_backgroundY = 0;
    m_isResourcesLoaded = false;
    m_exitButton = null;
    m_scanStarted = false;
    
    // The hunt length in real time comes from the game config token ACTUAL_GPS_TIME_MS.
    CDH_GPS_SCREEN_HUNT_REAL_TIME_MS = App.DGH().GetGameConfig().GetIntegerValueByToken("ACTUAL_GPS_TIME_MS", true);
    CreateResources();
    tapjoyTimeout = 5;
	}

  /// <summary>
  /// The player is saved before sounds are released and resources freed.
  /// </summary>
  public override void Dispose() {
    base.Dispose();
    App.SoundManager().StopAllMusic();
    DRADARIA_Player.GetInstance().Save();
    App.SoundManager().StopAllSoundsAndRelease();
    ReleaseResources();
  }

  public void GetScreenShot(com.zenmetor.shared.ICRenderSurface pSurf) {
    com.zenmetor.shared.ICGraphics2d g = com.zenmetor.shared.ICGraphics2d.GetInstance();
    g.Draw(pSurf);
  }

  /// <summary>
  /// The loaded flag makes create and release idempotent, so ResetMap can call both in turn.
  /// </summary>
  protected virtual void CreateResources() {
    if (m_isResourcesLoaded) {
      return;
    }
    m_isResourcesLoaded = true;
  
    
  }

  protected virtual void ReleaseResources() {
    if (!m_isResourcesLoaded) {
      return;
    }
    m_isResourcesLoaded = false;
  }

  protected virtual void Build() {

  }

  public int GetState() {
    return m_state;
  }

  /// <summary>
  /// Signals the parent to advance rather than open a dialog itself.
  /// </summary>
  private void ShowModalDialog() {
    SetInterrupt((int)CGPSMapScreen.Interrupts.NODE_INTERRUPT_ADVANCE);
  }

  /// <summary>
  /// Time-line is in ms from the hunt start; 90,000 ms gives 90 / 60 / 1000 = 0 plus start hour 5,
  /// so hour 5.
  /// </summary>
  private int GetCurTimeHour() {
    int hour = (int)(m_cachedData.m_time_line / 60 / 1000 ) % 60;;
    return hour + CDH_GPS_SCREEN_START_HUNT_HOUR;
  }

  /// <summary>
  /// The same 90,000 ms gives 90 % 60 = 30 minutes.
  /// </summary>
  private int GetCurTimeMinutes() {
    int min = (int)(m_cachedData.m_time_line / 1000) % 60;
    return min;
  }

  //
  // Achievements 
  // 
  private void ShowAchievement(CAchievements.achievements_type_t type) {
      // The game data is notified only when OnReach reports the achievement as newly reached.
      bool ret = App.DGH().GetGamePlayManager().GetAchievements().OnReach(type);
      if (ret) {
          CDH_GameDayData gameData = (CDH_GameDayData) App.DGH().GetGamePlayManager().GetGameData();
          gameData.OnAchievementReach(type);
      }
  }

  private static void GetLocationBGAndMaskResIds(ref int locationBG, ref int locationMask) {
  }

  /// <summary>
  /// Places icon shieldIdx in the targets panel: the panel height minus the borders is divided
  /// evenly among the targets to kill.
  /// </summary>
  private void GetShieldBottomPosition(ref int x, ref int y, int shieldIdx) {
    uint headbarImgW, headbarImgH;
    m_pHeadsBarImg.GetWidthAndHeight(out headbarImgW, out headbarImgH);

    int anchorY = HEADS_BAR_OFFSET_TOP;
    int topBottomBordersHeight = CDH_GPS_SCREEN_HEADS_BAR_TOP_BORDERS_HEIGHT + CDH_GPS_SCREEN_HEADS_BAR_BOTTOM_BORDER_HEIGHT;
    // Divides by zero if the animals-to-kill count is 0.
    int animalsIconHeight = (int)(headbarImgH - topBottomBordersHeight) / m_cachedData.m_animals_to_kill_count;

    int bgStartHeight = CDH_GPS_SCREEN_HEADS_BAR_TOP_BORDERS_HEIGHT + animalsIconHeight + anchorY;
    // x is the middle of the empty desk column at the right screen edge.
    x = App.DGH().GetScreenWidth() - CDH_GPS_SCREEN_EMPTY_DESK_WIDTH / 2 - 1;
    y = bgStartHeight + shieldIdx * animalsIconHeight;
  }

  private void OnScanComplete(int x, int y, int radius) {
  }

  private void OnItemSelected(int id) {
  }

  private void StartHunt() {
    ShowModalDialog();
  }

  private void OnInformantAccepted() {
  }

    private int GetInformantState() {
        return STATE_SUCCESS_PLUS_BOUNTIES;
    }

  private void GenerateBounties() {
  }

  /// <summary>
  /// Unless a mission auto-starts, the map is shown only after the loading state ends in
  /// OnStateInterrupt.
  /// </summary>
  public override void Init() {
    m_pGPSMap = new DRADARIA_GPSMap();//New object kind of map

    m_state = -1;

    if (!App.TutorialManager().IsAutoStartMission()) {
      AddNewState(STATE_LOADING_GPS_MAP);
      return;
    }

    m_pGPSMap.SetFlag(WINDOW_FLAG_RENDER_OFF, false);
    AddToFront(m_pGPSMap);
  }

  /// <summary>
  /// Raw touches go to the pointer controller, which turns them into gestures read in Update. The
  /// release is not cleared, so it keeps propagating.
  /// </summary>
  public override void OnPointerEvent(ref Event e) {
    switch (e.m_type) {//Switch on event

      case Event.EType.POINTER_DRAGGED: {//If it's dragged
 
        int x = (int) e.ParamsUint(0), y = (int) e.ParamsUint(1);//take the positions where it dragged
        m_pointer.TouchMove(x, y);//Launch movement on pointer
        e.Clear();//cleaning
        return;//end
      }

      case Event.EType.POINTER_PRESSED: {//Pressed
       
        int x = (int) e.ParamsUint(0), y = (int) e.ParamsUint(1);//Take the point where it pressed
        m_pointer.TouchDown(x, y);
        e.Clear();// cleaning
        return;
      }

      case Event.EType.POINTER_RELEASED: {// If it's released

        m_pointer.TouchUp();
        return;
      }
     
    }
  }

  public override void Update() {
    // Nothing updates while the map is loading.
    if (GetCurState() == STATE_LOADING_GPS_MAP) {
      return;
    }

    if (!App.TutorialManager().IsAutoStartMission() &&
         !App.SoundManager().IsPlaying("IDM_MENU_MUSIC")) {
      App.SoundManager().PlayMusic("IDM_MENU_MUSIC", true, false);//Put Music menu if it isn't in autoMission
    }

    int dt = WindowApp.DeltaTimeMS();//Take time of last update
    m_pointer.TouchUpdate(dt);//Update Pointer with this time
    PointerEventController.Event pe = new PointerEventController.Event();//Create pointer event
   
    // Gestures go to the map only while it is the front window, so modal dialogs block map input.
    while(m_pointer.GetEvent(ref pe)){
        if (FrontChild() == m_pGPSMap) { //If the front child is the map
            m_pGPSMap.OnPointerEvent(ref pe);               //Press on map
        }
        switch (pe.m_eventType) {
        case PointerEventController.event_type_t.EVENT_CLICK: {
          break;
        }
        case PointerEventController.event_type_t.EVENT_DOUBLE_CLICK: {
          break;
        }
        case PointerEventController.event_type_t.EVENT_HOLD: {
          break;
        }
        case PointerEventController.event_type_t.EVENT_MOVE: {
          break;
        }
        case PointerEventController.event_type_t.EVENT_UP: {
          break;        
        }
        case PointerEventController.event_type_t.EVENT_DOWN: {
          break;
        }
      }
    }

    DRADARIA_Player.GetInstance().Update();

    // The counter only counts down and resets to 5 seconds; nothing else reads it.
    tapjoyTimeout -=WindowApp.DeltaTimeSec();

    if(tapjoyTimeout <= 0)
    {
        tapjoyTimeout = 5.0f;//Put Timeout in 5 seconds if reach 0
    }
  
    
  }

  public override void OnCommand(ref Event e) {
    switch (e.m_cmd) {//switch on event command

      // Back hands control to the parent through an interrupt.
      case Event.BH_COMMAND_BUTTON_RETURN: {//If it's Return command
        SetInterrupt((int)CGPSMapScreen.Interrupts.NODE_INTERRUPT_BACK); //Go to NODE_INTERRUPT_BACK
        e.Clear();//Cleaning the e event
        return;
      }

      // Exit and open-menu toggle only the network window's render flag.
      case Event.BH_COMMAND_EXIT_GAME: {
        if (this.IsChildExisting(m_network)) {//If the m_network child still exist
          m_network.SetFlag(WINDOW_FLAG_RENDER_OFF, false);
        }
        e.Clear();//cleaning the e event
        return;
      }

      case Event.BH_COMMAND_OPEN_MENU: {//Open menu command
        if (this.IsChildExisting(m_network)) {//If m_network still exist
          m_network.SetFlag(WINDOW_FLAG_RENDER_OFF, true);
        }
        e.Clear();//Cleaning the e event
        return;
      }

      case Event.BH_COMMAND_CLOSE_MENU: {//If it's Close menu commands 
        e.Clear();//Cleaning the e event
        return;
      }
      
      case Event.BH_COMMAND_OPEN_NETWORK_WINDOW: {//If it's Open network window command 
        // Breaks so the command is not consumed, and a second network window is never stacked.
        if (FrontChild() == m_network) { //if the first child is network nothing does
          break;
        }
        m_network = new DRADARIA_NetworkWindow();//Create a network window
        // The window starts at the bottom edge of the screen.
        m_network.SetPos((int)0, Height());//Put it on 0,Height in XY
        AddModal(m_network);//Add modal m_network
        return;
      }

      case Event.BH_COMMAND_OPEN_HELP_SCREEN: {//If It's Open help command
        CHelpScreen m_help = new CHelpScreen();//Create a help screen
        AddModal(m_help);//Show help modal
        // Opening help also sends the exit-game command, which re-enables drawing of the network
        // window.
        WindowApp.HandleTunnelCommand(Event.BH_COMMAND_EXIT_GAME, null, null, null);
        break;
      }

      // Sets the applet's back-key-exit flag.
      case CMD_BACK_KEY_EXIT: {
        com.zenmetor.shared.CApplet.GetInstance().backKeyExit = true;
        break;
      }
    }
  }

  public override void OnStateInterrupt(int id, Window pState) {
    switch (id) {//Switch on ID

      // Grants 2 pistol ammo before closing the popup.
      case STATE_SUCCESS_PLUS_AMMO: {
        CAmmo ammo = App.AmmoManager().GetAmmoByType((XString) "pistol");
        DRADARIA_Player.GetInstance().IncAmmo(ammo, 2);
        PopState();
        break;
      }

      
      case STATE_SUCCESS_PLUS_CASH:{
        PopState();
        break;
      }

      // The loading screen is popped before the map is put in front, so the map is the front
      // child.
      case STATE_LOADING_GPS_MAP: {//If it's Loading GPS
            PopState();
           
            if (!App.TutorialManager().IsAutoStartMission()) {
                if (!App.SoundManager().IsPlaying("IDM_MENU_MUSIC")) {
                    App.SoundManager().PlayMusic("IDM_MENU_MUSIC", true, false);
                }
            } 
            
            AddToFront(m_pGPSMap);
            break;
        }
    }
  }

    /// <summary>
    /// pOut is null for ids with no case.
    /// </summary>
    public override void OnCreateState(out Window pOut, int id)
  {
      Window pWind = null;
      switch (id)
      {
          case CGPSMapScreen.GPS_STATE_MESSAGE:
              {
                  CDH_TextScreen pDisclaimer = new CDH_TextScreen();
                  // Button ids are given as (negative, positive), and popups pass null to show
                  // only the yes button.
                  pDisclaimer.setText("Informant found");
                  pDisclaimer.setButtons("IDS_NO", "IDS_YES");

                  pWind = pDisclaimer;
                  break;
              }
           

          case STATE_SUCCESS_PLUS_CASH://Interrupt for show a success message when get cash
              {
                  CDH_TextScreen bh;
                  bh = new CDH_TextScreen();

                  bh.setText("You got cash!");
                  bh.setButtons(null, "IDS_YES");
                  pWind = bh;
                  break;
              }

            case STATE_SUCCESS_PLUS_AMMO:
              {//Show a id for success plus ammo
                  CDH_TextScreen bh;
                  bh = new CDH_TextScreen();

                  bh.setText("You got ammo!");
                  bh.setButtons(null, "IDS_YES");
                  pWind = bh;
                  break;
              }

          case STATE_SUCCESS_PLUS_BOUNTIES:
              {//Show a success message when get bounty
                  CDH_TextScreen bh;
                  bh = new CDH_TextScreen();

                  bh.setText("Informant has provide you Bounty info");
                  bh.setButtons(null, "IDS_YES");
                  pWind = bh;
                  break;
              }
         
          case STATE_LOADING_GPS_MAP:
              {//Show a loading when you enter to map
                  CLoadingGPSMap m_LoadingGPSScreen = new CLoadingGPSMap(m_pGPSMap);
                  pWind = m_LoadingGPSScreen;
                  break;
              }
      }
      
          pOut = pWind;
    

  }

  protected void ShowInformantDialog() {
  }

  private void onHuntDayEnd() {
    m_bHuntDayEnded = true;
    // Clamps the time-line to the end of the day so isHuntingTimeElapsed returns true afterwards.
    m_cachedData.m_time_line = (uint)CDH_GPS_SCREEN_HUNT_DAY_DURATION_MS;
    SetInterrupt((int)CGPSMapScreen.Interrupts.NODE_INTERRUPT_BACK);
  }

  public void updateBeforeShow() {
  }

  /// <summary>
  /// Resets the per-day state; this is where cached data is set, and it must run before anything
  /// reads m_cachedData.
  /// </summary>
  public void ResetMap(CGPSMapScreen.CachedData cachedData) {
    m_cachedData = cachedData;
    m_pLeft = null;
    m_pRight = null;
    m_pEmptyDeskImg = null;
    m_pHeadsBarImg = null;
    m_pTimeLineImg = null;
    m_pSunImg = null;
    m_pVictimMarkImg = null;
    m_animal_sound_counter_ms = -1;

    ReleaseResources();
    CreateResources();

    m_paused_text = (XString) CUtility.GetString("IDS_PAUSED");
    // The first animal sound comes after a random 8–10 seconds.
    m_animal_sound_counter_ms = com.zenmetor.shared.CRandGen.GetInstance().GetRandRange(CDH_GPS_SCREEN_ANIMAL_SOUND_MIN_TIME_MS //Random for animal
        ,CDH_GPS_SCREEN_ANIMAL_SOUND_MAX_TIME_MS);
    m_bHuntDayEnded = false;
    m_bWaitForAnimalsToFlee = false;
  }

  public class CachedData : Serializable {
    public uint m_time_line;//Time-line 
    public byte m_animals_to_kill_count;//Number of animals
    public byte m_killed_animals_count;//Number of animals killed
    public byte m_group_to_hunt_idx;//Index for animals
    public bool m_hint_2h_left_is_shown;//Show hint while you left 2 hours
    public bool m_hint_1h_left_is_shown;//Idem but one hour
    /// <summary>
    /// Kept private; it is written and read only through serialization.
    /// </summary>
    private com.zenmetor.shared.CVector<Point2D> m_victims_marks = new com.zenmetor.shared.CVector<Point2D>(); // Vector to save mark coords. Used for targets x,y position
    public com.zenmetor.shared.ICRenderSurface m_pAnimalStep;//Animal anim with step
    public com.zenmetor.shared.ICRenderSurface m_pAnimalStepBlood;//Animal anim with step and blood
    
    public CachedData() {
      m_time_line = 0;
      m_animals_to_kill_count = 0;
      // 0xff is the initial group index; it is not serialized.
      m_group_to_hunt_idx = 0xff;
      m_killed_animals_count = 0;
      m_hint_2h_left_is_shown = false;
      m_hint_1h_left_is_shown = false;
      m_pAnimalStep = null;
      m_pAnimalStepBlood = null;
    }

    public virtual void Dispose() {

    }

    public bool isHuntingTimeElapsed() {
      return m_time_line >= CDH_GPS_SCREEN_HUNT_DAY_DURATION_MS;
    }

    private void SerializeGPSElements(ref DataOutputStream dos) {
     
    }

    private void DeSerializeGPSElements(ref JDataInputStream jdis) {
      
    }

    /// <summary>
    /// The field order here must match DeSerialize exactly; the stream has no tags.
    /// </summary>
    public override void Serialize(DataOutputStream dos) {
      dos.writeInt((int)m_time_line);
      dos.writeByte(m_animals_to_kill_count);
      Serializable.SerializeValue(m_killed_animals_count, dos);

      // The count is written as a byte, so more than 255 marks would wrap and corrupt the load.
      dos.writeByte((byte)m_victims_marks.Size());
      for (int i = 0; i < m_victims_marks.Size(); ++i) {
        dos.writeInt(m_victims_marks.ElementAt(i).m_x);
        dos.writeInt(m_victims_marks.ElementAt(i).m_y);
      }

      Serializable.SerializeValue(m_hint_2h_left_is_shown, dos);
      Serializable.SerializeValue(m_hint_1h_left_is_shown, dos);

      SerializeGPSElements(ref dos);
    }

    public override void DeSerialize(JDataInputStream jdis) {
      m_time_line = (uint)jdis.readInt();
      m_animals_to_kill_count = jdis.readByte();
      Serializable.DeSerializeValue(ref m_killed_animals_count, jdis);

      // Marks are cleared first so loading into a reused object does not append to old marks.
      m_victims_marks.RemoveAllElements();
      byte vmArraySize = jdis.readByte();
      for (int i = 0; i < vmArraySize; ++i) {
        int x = jdis.readInt();
        int y = jdis.readInt();
        m_victims_marks.AddElement(new Point2D(x, y));
      }

      Serializable.DeSerializeValue(ref m_hint_2h_left_is_shown, jdis);
      Serializable.DeSerializeValue(ref m_hint_1h_left_is_shown, jdis);

      DeSerializeGPSElements(ref jdis);
    }
  }
}
