/*
 * Runs one game session as a window. Init calls StartGameLevel, which clears the window and puts a
 * LoadingState on a fresh transparent layer. The LoadingState builds a list of weighted load steps
 * and runs one step per Update, spacing them out so the percentage visibly climbs. When every step
 * is done it calls OnGameLoaded, which opens ExampleState and, once per window, a demo notice. All
 * states share the window's `time` timer and register themselves in `state`. Shutdown saves the
 * play time unless the session was aborted, then returns the game layer to a MenuWindow.
 */
using System;
using System.Linq;
using com.zenmetor.m3g;
using com.zenmetor.shared;
using W = Window;
using Microsoft.Xna.Framework.GamerServices;
using dg = System.Diagnostics;

public class GameWindow : Window
{
    protected Window	stateLayer = null;
    protected AbstractState state = null;
    protected bool continueSavedGame = false;
    protected bool demoChecked = false;
    protected bool abortGame = false;
    public int m_playerUID =0;
    public int m_playerX =0;
    public int m_playerY =0;

    //==================================================================================

    public GameWindow(bool p_continueSavedGame)
        : base(false)
    {
        continueSavedGame = p_continueSavedGame;
        abortGame = false;
    }

    public override void Init()
    {
        base.Init();
        StartGameLevel();
    }

    /// <summary>
    /// Close path for every exit. abortGame is set only by EventId_BreakDemoPlayCommand, so a
    /// rejected demo leaves the saved time and settings untouched. The game layer's children are
    /// closed before MenuWindow is added, so the menu becomes the only child.
    /// </summary>
    public override void Shutdown()
    {
        if (!abortGame)
        {
            App.Settings().SetGameTimeSec(time.TimeSec());
            App.Settings().Save();
        }
        App.GameLayer().CloseChilds();
        App.GameLayer().AddModal(new MenuWindow());
        base.Shutdown();
    }

    public override void OnGetFocus()
    {
        base.OnGetFocus();
        CUtility.RegisterGameKeys();
        CUtility.RegisterUISoftkeys();
    }

    public override void OnLostFocus()
    {
        CUtility.UnregisterUISoftkeys();
        CUtility.UnregisterGameKeys();
        base.OnLostFocus();
    }

    /// <summary>
    /// Pausing the app routes through HandleCommand with EventId_InGameMenuCommand, so it gets the
    /// same checks as the menu softkey: no menu while loading, and none if one is already found.
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();
        HandleCommand(GlobalEventIds.EventId_InGameMenuCommand, null);
    }

    public override void OnResume()
    {
        base.OnResume();
    }


    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        switch (e.m_cmd)
        {
            // Sent by the "no" choice of the demo dialog built in OnGameLoaded.
            case GlobalEventIds.EventId_BreakDemoPlayCommand:

            abortGame = true;		// don't save state or time
            Close();
            e.Clear();
            break;
            case GlobalEventIds.EventId_ToMainMenuCommand:

            Close();
            e.Clear();
            break;

            case GlobalEventIds.EventId_RestartLevelCommand:

            StartGameLevel();
            e.Clear();
            break;

            // After more than 10 seconds of play (for example 12.5), restarting would lose
            // progress, so a yes/no dialog asks first and sends EventId_RestartLevelCommand on
            // yes, with ACTION preselected. At 10 seconds or less the level restarts at once.
            case GlobalEventIds.EventId_QueryRestartLevelCommand:

            if (time.TimeSec() > 10.0f)
            {
                YesNoDialog questionRestart1 = new YesNoDialog(ResString("IDS_PROGRESS_LOSS"), GlobalEventIds.EventId_RestartLevelCommand, 0, 0, null);
                questionRestart1.SetSelectedKey((int)Key.ACTION);
                Parent().AddModal(questionRestart1);
            }
            else
            {
                StartGameLevel();
            }
            e.Clear();
            break;
            // Sent by the "yes" choice of the demo dialog. The event is left uncleared.
            case GlobalEventIds.EventId_IncDemoPlaysCommand:

            CDemoMgr.GetInstance().StartPlay();
            break;
            case GlobalEventIds.EventId_IsGameLostCommand:
            e.Clear();
            break;

            case GlobalEventIds.EventId_InGameMenuCommand:
            case GlobalEventIds.EventId_InputGamePause:

            // While LoadingState is current the menu is skipped. Otherwise MenuMain is added to
            // the parent only when the tunnel query for EventId_FindMenuCommand returns null,
            // which prevents a second menu from stacking.
            if (state != null && state.StateType() == EStateType.ST_LOADING) break;	// menu not available
            	if (WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_FindMenuCommand) == null)
            	{
                	Parent().AddModal(new MenuWindow.MenuMain(null));
            	}
            	e.Clear();
            	break;
            default:
                    break;
        }
    }

    public override void OnPointerEvent(ref Event e)
    {
        base.OnPointerEvent(ref e);
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
                break;
            case Event.EType.POINTER_DRAGGED:
                break;
            case Event.EType.POINTER_RELEASED:
                break;
            default:
                break;
        }
    }

    public override void OnKeyReleased(ref Event e)
    {
        base.OnKeyReleased(ref e);
    }

    public override void Paint(ref ICGraphics2d g)
    {
    }

    public override void Update()
    {
    }


    //==================================================================================
    //    all operations with game resorces must be here
    //==================================================================================

    protected bool LoadGameStep()
    {
        // Restores the saved play time only when the window was opened to continue and a save
        // exists. The flag is then cleared, so a later restart, whose Reset sets the timer back to
        // zero, starts fresh.
        if (continueSavedGame)
        {
            if (App.Settings().IsGameSaved())
            {
                time.SetTimeSec(App.Settings().GameTimeSec());
            }
        }
        continueSavedGame = false;
        return true;
    }

    protected bool LoadMusicStep()
    {
        // Weight 20 on the LoadMusic step makes this the largest share of the progress bar.
        music.Create("IDM_MUSIC_MENU");
        App.Media().PlayMusic(music, 0.1f);
        return true;
    }

    protected bool LoadExampleStep()
    {
        return true;
    }

    /// <summary>
    /// Clears the previous level. The timer is reset and paused until a state resumes it;
    /// ExampleState does this when it gets focus. A new transparent stateLayer hosts the states,
    /// and `state` is cleared until a new state's Init registers itself.
    /// </summary>
    protected void Reset()
    {
        CloseChilds();
        time.Reset();
        time.Pause();
        stateLayer = new WindowTransparent();
        AddToFront(stateLayer as Window);
        state = null;
    }

    protected void StartGameLevel()
    {
        Reset();
        stateLayer.AddModal(new LoadingState(this));
    }

    /// <summary>
    /// Runs from LoadingState.Update after its last step. demoChecked survives restarts, so the
    /// demo notice shows at most once per GameWindow.
    /// </summary>
    protected void OnGameLoaded()
    {
        // example
        stateLayer.AddModal(new ExampleState(this));

        // demo
        if (!demoChecked)
        {
            if (CDemoMgr.GetInstance().IsDemo())
            {
                XString demoMsg = CDemoMgr.GetInstance().GetInfoText();
                // Remaining plays are the limit minus the plays already counted. For example,
                // limit 5 with 3 used gives 2, so the multiple-play string is used; 1 or fewer
                // picks the single-play string.
                int playsLeft = CDemoMgr.GetInstance().GetPlayLimit() - (int)App.Settings().DemoPlays();
                demoMsg = demoMsg.Replace(":demoplays:", XString.ToString(playsLeft), true);
                demoMsg = demoMsg.Replace(":play:", (playsLeft > 1) ? Window.ResString("IDS_DEMO_PLAY_MULTIPLE") : Window.ResString("IDS_DEMO_PLAY_SINGLE"), true);

                YesNoDialog questionRestart = new YesNoDialog(demoMsg, GlobalEventIds.EventId_IncDemoPlaysCommand, GlobalEventIds.EventId_BreakDemoPlayCommand, 0, CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE));
                Parent().AddModal(questionRestart);
            }
        }
        demoChecked = true;
    }

    /// <summary>
    /// Shared play timer. Saved on Shutdown, restored by LoadGameStep, and paused and resumed by
    /// ExampleState focus changes.
    /// </summary>
    protected TimeValue time = new TimeValue();

    /// <summary>
    /// Targets filled by LoadResource and LoadMediaRes steps during loading.
    /// </summary>
    protected ImageRes imgExampleData1 = new ImageRes();
    protected ImageRes imgExampleData2 = new ImageRes();
    protected ImageRes imgExampleData3 = new ImageRes();
    protected ImageRes imgExampleData4 = new ImageRes();
    protected ImageRes imgExampleData5 = new ImageRes();

    protected MediaRes sndExampleData1 = new MediaRes();
    protected MediaRes music = new MediaRes();

    //==================================================================================

    public class AbstractState : WindowTransparent
    {
        /// <summary>
        /// Defaults: the state takes over game.state, the 2535475076 command advances it, and tap
        /// and action do not. Subclasses change these flags. The hud layer is centered with no
        /// background; softkey buttons go into softkeysLayer.
        /// </summary>
        public AbstractState(GameWindow p_game, EStateType p_stateType =EStateType.ST_NOTHING)
        {
            game = p_game;
            stateType = p_stateType;
            overrideState = true;
            nextOnBack = true;
            nextOnTap = nextOnAction = false;
            nextOnReleasedStep = false;

            hudLayer = new WindowTransparent();
            hudLayer.ClearFlags(FLAG_PAINT_BACKGROUND);
            hudLayer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            hudLayer.SetAlign(Window.EAlign.ALIGN_HCENTER);
            AddToFront(hudLayer);
            softkeysLayer = new SoftkeysContainer();
            AddToFront(softkeysLayer);
        }

        public EStateType StateType() { return stateType; }
        public GameWindow Game() { return game; }

        public override void Init()
        {
            base.Init();
            // With overrideState false, this state registers only when no other state is current.
            if (overrideState || game.state == null)
            {
                game.state = this;
            }
            AddButton(ResString("IDS_SK_IN_GAME_MENU"), GlobalEventIds.EventId_InGameMenuCommand, App.SoftkeyPauseMenuAlign());
        }

        /// <summary>
        /// Clears game.state only if it still points here, so closing an older state does not
        /// unregister a newer one.
        /// </summary>
        public override void Shutdown()
        {
            if (game.state == this)
            {
                game.state = null;
            }
            base.Shutdown();
        }

        /// <summary>
        /// Two-phase tap. The press only arms nextOnReleasedStep, and the matching release
        /// advances, so both pointer events are consumed and a release without a prior armed press
        /// does nothing.
        /// </summary>
        public override void OnPointerPressed(ref Event e)
        {
            if (nextOnTap)
            {
                nextOnReleasedStep = true;
                e.Clear();
            }
        }

        public override void OnPointerReleased(ref Event e)
        {
            if (nextOnReleasedStep)
            {
                nextOnReleasedStep = false;
                NextState();
                e.Clear();
            }
        }

        public override void OnGetFocus()
        {
            base.OnGetFocus();
        }

        public override void OnLostFocus()
        {
            base.OnLostFocus();
        }

        public override void OnCommand(ref Event e)
        {
            base.OnCommand(ref e);
            // Each flag gates one command. When the flag is set the state advances and the event
            // is cleared; otherwise the command falls through unhandled.
            switch (e.m_cmd)
            {
                case GlobalEventIds.EventId_InputAction:
                    if (nextOnAction)
                    {
                        NextState();
                        e.Clear();
                        return;
                    }
                    break;
                case 2535475076u:
                    if (nextOnBack)
                    {
                        NextState();
                        e.Clear();
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Default transition just closes the state; subclasses can override to open a follow-up
        /// state.
        /// </summary>
        public virtual void NextState()
        {
            Close();
        }

        protected ButtonWindow AddButton(XString text, uint command, int align)
        {
            ButtonWindow p_but = App.NewSoftkeyButton(text, command, align);
            softkeysLayer.AddToFront(p_but);
            return p_but;
        }

        protected GameWindow game;
        protected Window hudLayer;
        protected Window softkeysLayer;
        protected EStateType stateType;
        protected bool overrideState;
        protected bool nextOnBack;
        protected bool nextOnAction;
        protected bool nextOnTap;
        protected bool nextOnReleasedStep;
    } //AbstractState




    //State

    protected class ExampleState : AbstractState
    {
        public ExampleState(GameWindow p_game)
            : base(p_game, EStateType.ST_EXAMPLE)
        {

            // The 3D paint flag makes the window draw the M3G world through Paint3D in addition to
            // Paint.
            SetFlags(FLAG_PAINT_3D);
        }

        public override void Init()
        {
            base.Init();
            m_world = (World)App.LoadObject3D("menu_scene.m3g");
            // The camera is sized to this window's width and height after the world loads, so the
            // scene matches the window's size.
            SwerveHelper.SetCameraSize(m_world.getActiveCamera(), Width(), Height());
        }

        public override void OnGetFocus()
        {
            // The game timer runs only while this state has focus, which keeps menus and dialogs
            // from counting as play time. Demo time follows the same rule when the settings are in
            // demo mode.
            base.OnGetFocus();
            if (App.Settings().IsDemo())
                App.Settings().ResumeDemoTime();

            game.time.Resume();
        }

        public override void OnLostFocus()
        {
            game.time.Pause();
            if (App.Settings().IsDemo())
                App.Settings().PauseDemoTime();
            base.OnLostFocus();
        }

        public override void Paint(ref ICGraphics2d g)
        {
            // Brighter gray while focused and darker gray when a modal covers it, with the elapsed
            // time drawn at (3,3).
            FillRect(ref g, 0, 0, Width(), Height(), IsFocused() ? ARGB(255, 100, 100, 100) : ARGB(255, 50, 50, 50));
            String timetext = "";
            DrawFontText(ref g, CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE), game.time.Format(timetext, true), 3, 3, 0);
        }

        public override void Paint3D(ref Graphics3D g)
        {
            App.RenderWorld(ref g, ref m_world);
        }

        public override void Update()
        {
            m_world.animate((int)WindowApp.TimeMS());
        }

        protected World m_world = new World();
    }

    protected class LoadingState : AbstractState
    {
        //
        public LoadingState(GameWindow p_game)
            : base(p_game, EStateType.ST_LOADING)
        {
            loadingFmt = ResString("IDS_LOADING_PROGRESS");
            startTimeSec = 0.0f;
            weightSum = 0.0f;
            loadedWeight = 0.0f;
            curStepNum = 0;
            nextStepTimeSec = 0.0f;
            loadedPercent = 0;
        }

        /// <summary>
        /// StopAll silences leftover media before loading. CloseChilds removes the in-game menu
        /// softkey that base.Init just added, so loading shows no softkeys.
        /// </summary>
        public override void Init()
        {
            base.Init();
            App.Media().StopAll();
            softkeysLayer.CloseChilds();
            PopulateLoadSteps();
        }

        public override void Shutdown()
        {
            FreeLoadSteps();
            WindowApp.ClearAllEvents();
            base.Shutdown();
        }

        /// <summary>
        /// Advances at most one step per call. The call returns early while the window is still
        /// opening or the next step's time has not come. curStepNum starts at -1, so the first call
        /// runs step 0. Once the index passes the end, loading is finished.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (0 != (Flags() & W.FLAG_OPENING))
                return;

            float curTime = WindowApp.TimeSec();

            if (nextStepTimeSec > curTime)
                return;

            if (++curStepNum >= steps.Size())
            {
                game.OnGameLoaded();
                Close();
                return;
            }
            LoadStep step = steps.ElementAt(curStepNum);
            // Zero-weight steps are skipped but still counted. These are resources already valid
            // or with no handle. A step whose Run returns false closes the whole game window.
            if (step.weight > 0.0f)
            {
                if (!step.Run())
                {
                    game.Close();
                    return;
                }
            }
            loadedWeight += step.weight;

            int prevLoadedPercent = loadedPercent;
            // Percent of total weight done. For example, with weightSum 69 and one 2-weight image
            // loaded: 2*100/69 is about 2.9, which rounds to 3.
            loadedPercent = MathLib.Round(loadedWeight * 100.0f / weightSum);
            // After the last step a 0.1 s pause keeps the final percentage visible before the next
            // Update finishes loading.
            if (curStepNum == steps.Size() - 1)
            {
                nextStepTimeSec = curTime + 0.1f;
                return;
            }

            // Pacing applies only when the percentage changed. In the first 2 s of loading each
            // step waits 0.1 s, until 4 s it waits 0.05 s, and after that steps run back to back.
            if (loadedPercent != prevLoadedPercent)
            {
                float passedTime = curTime - startTimeSec;
                if (passedTime < 2.0f)
                {
                    nextStepTimeSec = curTime + 0.1f;
                    return;
                }
                if (passedTime < 4.0f)
                {
                    nextStepTimeSec = curTime + 0.05f;
                    return;
                }
            }
        }

        public override void Paint(ref ICGraphics2d g)
        {
            string loading1 = "";
            loading1 = (string)XString.Format(loadingFmt.ToChar(), new object[]{ loadedPercent});
            
            DrawFontText(ref g, CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE), loading1, Width() / 2, Height() / 2, W.EAlign.ALIGN_HCENTER | W.EAlign.ALIGN_VCENTER);
        }

        public override void OnCommand(ref Event e)
        {
            // Pause, menu and the 2535475076 command abort loading by closing the whole game
            // window. They are handled before base.OnCommand runs.
            switch (e.m_cmd)
            {
                case GlobalEventIds.EventId_InputGamePause:
                case 2535475076u:
                case GlobalEventIds.EventId_InGameMenuCommand:
                    e.Clear();
                    game.Close();    // abort game loading
                    break;
                default:
                    break;
            }
            base.OnCommand(ref e);
        }

        //

        protected LoadingState.LoadStep CreateLoadStep(ELoadingState state)
        {
            // Only these three load states produce a step; any other value returns null.
            switch (state)
            {
                case ELoadingState.LS_GAME:
                    return new LoadGame(game);
                case ELoadingState.LS_MUSIC:
                    return new LoadMusic(game);
                case ELoadingState.LS_EXAMPLE:
                    return new LoadExample(game);
                default:
                    return null;
            }
        }

        protected void PopulateLoadSteps()
        {
            startTimeSec = WindowApp.TimeSec();
            // -1 so the first Update's pre-increment lands on index 0.
            curStepNum = -1;
            weightSum = 0.0f;
            nextStepTimeSec = 0.0f;
            loadedPercent = 0;
            {
                LoadingState.LoadStep step;
                // Iterates the ELoadingState values from LS_RESOURSES up to, but not including,
                // LS_COUNT, so the enum order fixes the load order: resources, game, music,
                // example.
                for (int s = (int)ELoadingState.LS_RESOURSES; s < (int)ELoadingState.LS_COUNT; ++s)
                {
                    if (((int)ELoadingState.LS_RESOURSES) == s)
                    {
                        LoadingState.ResourceMap[] resourceMmap = {
                    new LoadingState.ResourceMap { handle = "SUR_ITEM_STATUS_LOCKED", destRes = game.imgExampleData1 },
                    new LoadingState.ResourceMap { handle = "SUR_ITEM_STATUS_PURCHASED", destRes = game.imgExampleData2 },
                    new LoadingState.ResourceMap { handle = "SUR_ITEM_STATUS_EQUIPED", destRes = game.imgExampleData3 },
                    new LoadingState.ResourceMap { handle = "SUR_ITEM_STATUS_SEL_LOCKED", destRes = game.imgExampleData4 },
                    new LoadingState.ResourceMap { handle = "SUR_MENU_BACKGROUND", destRes = game.imgExampleData5 },
                    new LoadingState.ResourceMap { handle = null, destRes = null },
                    new LoadingState.ResourceMap { handle = "IDM_GLUTHEME", destRes = game.sndExampleData1 }
                                             };

                        // The entry with both fields null divides the table. Entries before it
                        // become image LoadResource steps and entries after it become LoadMediaRes
                        // steps; the divider itself adds no step.
                        bool mediaId = false;
                        for (int i = 0; i < GlobalFunctions.ARR_SIZE(resourceMmap); i++)
                        {
                            if (!mediaId && resourceMmap[i].handle == null && resourceMmap[i].destRes == null)
                            {
                                mediaId = true;
                                continue;
                            }
                            if (!mediaId)
                            {
                                step = new LoadResource(game, resourceMmap[i].handle, resourceMmap[i].destRes);
                            }
                            else
                            {
                                step = new LoadMediaRes(game, resourceMmap[i].handle, resourceMmap[i].destRes);
                            }
                            steps.AddElement(step);
                            weightSum += step.weight;
                        }
                    }
                    else
                    {
                        step = CreateLoadStep((ELoadingState)s);
                        steps.AddElement(step);
                        weightSum += step.weight;
                        // Each real step is padded with weight/5 (rounded) nop pairs of weight 1.
                        // insertIndex stays fixed, so each insert pushes the real step forward.
                        // For LoadGame (weight 10) that gives 2 nops before it and 2 after, adding
                        // 14 to weightSum. LoadMusic (weight 20) adds 28 and LoadExample adds 14;
                        // with 13 from fresh resources the sum is 69.
                        int nopSteps = MathLib.Round(step.weight / 5);
                        int insertIndex = steps.Size() - 1;
                        for (int n = 0; n < nopSteps; ++n)
                        {
                            step = new LoadNopStep(game, 1.0f);
                            steps.InsertElementAt(step, insertIndex);
                            weightSum += step.weight;
                            step = new LoadNopStep(game, 1.0f);
                            steps.AddElement(step);
                            weightSum += step.weight;
                        }
                    }
                }
            }
        }

        protected void FreeLoadSteps()
        {
            steps.Clear();
        }
        protected float startTimeSec = 0.0f;
        protected CVector<LoadStep> steps = new CVector<LoadStep>();
        protected float weightSum = 0.0f;
        protected float loadedWeight = 0.0f;
        protected int curStepNum = 0;
        protected float nextStepTimeSec = 0.0f;
        protected int loadedPercent = 0;
        protected XString loadingFmt = new XString();

        //

        protected class LoadStep
        {
            /// <summary>
            /// The base Run returns false, so a plain LoadStep with positive weight would abort
            /// loading; subclasses override Run.
            /// </summary>
            public LoadStep(GameWindow p_game, float p_weight = 1.0f)
            {
                game = p_game;
                weight = p_weight;
            }

            public virtual void Dispose() { }
            public virtual bool Run() { return false; }

            public GameWindow game;
            public float weight;
        }

        protected class LoadNopStep : LoadStep
        {
            /// <summary>
            /// The default weight is 0.5, but PopulateLoadSteps passes 1.0 explicitly.
            /// </summary>
            public LoadNopStep(GameWindow p_game, float p_weight = 0.5f)
                : base(p_game, p_weight)
            {

            }

            /// <summary>
            /// Does no loading; it only adds weight so the progress display moves in smaller
            /// increments.
            /// </summary>
            public override bool Run()
            {
                return true;
            }
        }

        protected class ResourceMap
        {
            public SmartRes destRes;
            public string handle;
        };

        protected class LoadResource : LoadStep
        {
            public LoadResource(GameWindow p_game, string p_handle, SmartRes p_destRes, float p_weight = 2.0f)
                : base(p_game, p_weight)
            {
                handle = p_handle;
                destRes = p_destRes;
                // A step with no handle, or one whose target is already valid, gets weight 0, so
                // Update neither runs it nor counts it toward progress.
                if (handle == null
                    || (destRes != null && destRes.IsValid()))
                {
                    weight = 0.0f;
                }
            }

            /// <summary>
            /// Fails, and so aborts loading, when there is no target; otherwise it reports whether
            /// creating the resource from the handle succeeded.
            /// </summary>
            public override bool Run()
            {
               if (destRes == null)
                    return false;
                return destRes.Create(handle);
            }

            public SmartRes destRes;
            public string handle;
        };

        protected class LoadMediaRes : LoadResource
        {
            public LoadMediaRes(GameWindow p_game, string p_handle, SmartRes p_destRes, float p_weight = 3.0f)
                : base(p_game, p_handle, p_destRes, p_weight)
            {
                // Also weight 0 when there is no target and the handle is already in the media
                // cache. The base constructor's checks still apply first.
                if (handle == null
                    || (destRes == null && App.MediaCacheRes(handle, false).IsValid()))
                {
                    weight = 0.0f;
                }
            }

            /// <summary>
            /// With a target it loads like LoadResource; without one it loads into the app media
            /// cache and succeeds if the cached entry is valid.
            /// </summary>
            public override bool Run()
            {
                if (destRes != null)
                    return base.Run();

                return App.MediaCacheRes(handle, true).IsValid();
            }
        };

        protected class LoadMusic : LoadStep
        {
            public LoadMusic(GameWindow p_game)
                : base(p_game, 20.0f)
            {
            }

            public override bool Run()
            {
                return game.LoadMusicStep();
            }
        };

        protected class LoadGame : LoadStep
        {
            public LoadGame(GameWindow p_game)
                : base(p_game, 10.0f)
            {
            }

            public override bool Run()
            {
                return game.LoadGameStep();
            }
        };

        protected class LoadExample : LoadStep
        {
            public LoadExample(GameWindow p_game)
                : base(p_game, 10.0f)
            {
            }

            public override bool Run()
            {
                return game.LoadExampleStep();
            }
        };
    };

    /// <summary>
    /// Kinds of game states. GameWindow checks ST_LOADING to block the in-game menu.
    /// </summary>
    public enum EStateType
    {
        ST_NOTHING = 0, ST_LOADING, ST_EXAMPLE, ST_LOGIN, ST_PLAY, ST_COUNT
    };

    protected enum ELoadingState
    {
        /// <summary>
        /// The order of values from LS_RESOURSES to LS_EXAMPLE is the load order in
        /// PopulateLoadSteps; LS_COUNT ends that loop.
        /// </summary>
        LS_NOTHING = 0, LS_RESOURSES, LS_GAME, LS_MUSIC, LS_EXAMPLE, LS_COUNT
    };
}
