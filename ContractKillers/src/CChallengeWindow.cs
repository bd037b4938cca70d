/*
 * Builds one challenge's card: a framed panel with the title, a progress bar, a reward row that
 * starts hidden, and a share button. The button's command carries the challenge id, and OnCommand
 * checks it against m_challengeId. A match opens a selection modal listing friends not yet
 * invited, or an OK notice if there are none. When that modal reports its choice, each selected
 * friend gets an invite message, is recorded on the challenge, and the challenge manager is saved.
 * StartHeightAnim starts a height animation that Update advances. When it ends at a height not
 * below its start, the reward row slides in; otherwise the row is hidden. A pointer press tunnels
 * a selection command with this window as parameter.
 */
using System;
/// <summary>
/// Window that displays a single challenge
/// </summary>
public class CChallengeWindow : Window
    {
        // Commands: CChallengesWindow takes CHALLENGE_SELECTED; CHALLENGE_SHARED is used only here.
        private const uint CHALLENGE_SELECTED = GlobalEventIds.EventId_ChallengeWindowPressed, CHALLENGE_SHARED = 2916154686u;
        private const uint SHOW_CHALLENGE_SHARE_WINDOW = GlobalEventIds.EventId_ShowShareChallengeDialog, SHOW_CHALLENGE_NOTIFICATION_WINDOW = GlobalEventIds.EventId_ShareChallengePressed;
        /// <summary>
        /// Reward row from CreateRewardInfo. It is hidden at build time and only OnHeightAnimEnded
        /// shows or hides it again.
        /// </summary>
        private Window m_pRewardInfoWnd;
        private StretchImageButton m_pCompleteChallengeBtn;

        /// <summary>
        /// Height animation state, in percent and milliseconds. m_percentPerMS is the signed slope
        /// from start to end, so a shrinking animation has a negative rate.
        /// </summary>
        private int m_startPercentHeight;
        private int m_endPercentHeight;
        private float m_percentPerMS;
        private int m_heightAnimDurationMS;
        private int m_heightAnimTimeMS;
        /// <summary>
        /// Set by StartHeightAnim and cleared by Update on the frame whose accumulated time first
        /// passes the duration.
        /// </summary>
        private bool m_isHeightAnimStarted;
        private bool m_isPointerPressed;
        /// <summary>
        /// Copied from the challenge at construction. It filters share commands meant for other
        /// cards and is the id used when invites are sent.
        /// </summary>
        private int m_challengeId;
        

        /// <summary>
        /// Called once from the constructor. The back window holds the frame grid from
        /// CreateBgWindow, with the content window added after it. Grid cells are column then row:
        /// the title sits at 0,0 and a second row at 0,1 holds the description, reward info and
        /// button in columns 0, 1 and 2.
        /// </summary>
        private void CreateUI(CChallenge pChallenge)
        {
            // Spacer window to collep inactive contents when Y-anim is used
            Window backWnd = new Window(false);
            AddToFront(backWnd);

            Window bgWnd = CreateBgWindow();
            backWnd.AddToFront(bgWnd);
            
            Window contentWnd = new Window(false);
            contentWnd.SetInsetSpacing(0,0,(int)new SScreenAdaptingConstant(10,20,-1),0);
            contentWnd.SetPercentHeight(100, 0,0);
            backWnd.AddToFront(contentWnd);

            // Title
            TextWindow titleWnd = new TextWindow(pChallenge.GetName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            titleWnd.SetLayoutType(ELayoutType.LT_ALIGN);
            titleWnd.SetAlign((int)EAlignment.ALIGN_TOP_CENTER);
            contentWnd.AddToFront(titleWnd,0,0);
            titleWnd.SetPercentHeight(50, 0,0);

            Window contentWnd2 = new Window(false);
            contentWnd2.SetLayoutType(ELayoutType.LT_ALIGN);
            contentWnd2.SetAlign((int)EAlignment.ALIGN_CENTERED);
            contentWnd2.SetPercentHeight(100, 0,0);
            contentWnd.AddToFront(contentWnd2,0,1);
            
            Window DescrWnd = CreateDescription(pChallenge);
            DescrWnd.SetLayoutType(ELayoutType.LT_ALIGN);
            DescrWnd.SetAlign((int)EAlignment.ALIGN_CENTERED);
            DescrWnd.SetPercentWidth(25, 0,0);
            DescrWnd.setDebugBorders(true);
            contentWnd2.AddToFront(DescrWnd,0,0);
            
            m_pRewardInfoWnd = CreateRewardInfo(pChallenge);
            m_pRewardInfoWnd.setDebugBorders(true);
            contentWnd2.AddToFront(m_pRewardInfoWnd,1,0);
            m_pRewardInfoWnd.SetPercentHeight(100,0,0);
            m_pRewardInfoWnd.SetLayoutType(ELayoutType.LT_ALIGN);
            m_pRewardInfoWnd.SetAlign((int)EAlignment.ALIGN_CENTERED);
            m_pRewardInfoWnd.SetPercentWidth(55,0,0);
            // Stays hidden until an expanding height animation ends and OnHeightAnimEnded shows
            // it.
            m_pRewardInfoWnd.Hide();
            
            // Complete button
            Window btnWnd = new Window(false);

            StretchImageButton completeBtn = new StretchImageButton(Window.ResString("IDS_DIALOG_BUTTON_FB_SHARE"),
                "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                "IDB_HUD_TRANSPARENT_BLACK_TILE",
                "IDB_HUD_TRANSPARENT_BLACK_RIGHT");

            completeBtn.SetAlign((int)EAlignment.ALIGN_CENTER_RIGHT);
            // The command is SHOW_CHALLENGE_SHARE_WINDOW with the challenge id as its first
            // parameter. OnCommand compares that id with m_challengeId, so only the matching card
            // opens the invite list.
            completeBtn.setCommand(SHOW_CHALLENGE_SHARE_WINDOW, pChallenge.GetId(), null, null);
            completeBtn.ForceSetWidth((int) new SScreenAdaptingConstant(90, 180, -1));
            completeBtn.SetOutsetSpacing(0, (int)new SScreenAdaptingConstant(10, 20, -1), 0, 0);
            btnWnd.AddToFront(completeBtn);


            contentWnd2.AddToFront(btnWnd,2,0);
        }
        
        /// <summary>
        /// Three-slice bar: a left cap, a horizontally stretching center and a right cap in columns
        /// 0 to 2. The fill image sits inside the center, and a "current/max" label is added to the
        /// same container with no grid cell, aligned to the center.
        /// </summary>
        private Window CreateProgressWindow(int currProgress, int maxProgress)
        {
            Window rootWnd = new Window(false);
            
            Window progressContainer = new Window(false);
            rootWnd.AddToFront(progressContainer);
                 
            ImageWindow leftProgress = new ImageWindow();                        
            leftProgress.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            leftProgress.SetImageById("IDB_COOP_PROGRESS_BAR_LEFT");
            leftProgress.setDebugBorders(true);
            progressContainer.AddToFront(leftProgress,0,0);
            
            ImageWindow centerProgress = new ImageWindow();
            centerProgress.SetFillType(ImageWindow.EFillType.FT_HORIZ);
            centerProgress.SetImageById("IDB_COOP_PROGRESS_BAR_CENTER");
            progressContainer.AddToFront(centerProgress,1,0);
            
            Window centerContainer = new Window(false);            
            centerContainer.SetPercentWidth(100,0,0);
            centerProgress.AddToFront(centerContainer);
            
            ImageWindow readPorgress = new ImageWindow();            
            readPorgress.SetLayoutType(ELayoutType.LT_ALIGN);
            readPorgress.SetAlign((int)EAlignment.ALIGN_CENTER_LEFT);
            readPorgress.SetFillType(ImageWindow.EFillType.FT_HORIZ);
            readPorgress.SetImageById("IDB_COOP_PROGRESS_BAR_FILL");
            // Integer percentage: 7 of 20 gives 35, and 1 of 3 gives 33 because the remainder is
            // dropped.
            readPorgress.SetPercentWidth( (currProgress * 100)/maxProgress,0,0 );
            centerContainer.AddToFront(readPorgress);
            
            ImageWindow rightProgress = new ImageWindow();
            rightProgress.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            rightProgress.SetImageById("IDB_COOP_PROGRESS_BAR_RIGHT");
            progressContainer.AddToFront(rightProgress,2,0);
            
            TextWindow progress = new TextWindow(string.Format("{0}/{1}",currProgress, maxProgress), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            progress.SetWidthByContent(0,0);
            progress.SetHeightByContent(0,0);
            progress.SetLayoutType(ELayoutType.LT_ALIGN);
            progress.SetAlign((int)EAlignment.ALIGN_CENTERED);
            progressContainer.AddToFront(progress);
            
            return rootWnd;
        }
        
        /// <summary>
        /// Nine-slice frame on a 3x3 grid, column first and then row. Corners are single images,
        /// top and bottom edges stretch horizontally, side edges stretch vertically, and the center
        /// fills to content.
        /// </summary>
        private Window CreateBgWindow()
        {
            Window window = new Window(false);
            ImageWindow btl = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_LEFT_TOP") );
            window.AddToFront(btl, 0, 0);

            ImageWindow btc = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_FRAME_PAUSE_TOP"));
            window.AddToFront(btc, 1, 0);

            ImageWindow btr = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_RIGHT_TOP"));
            window.AddToFront(btr, 2, 0);

            ImageWindow ml = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_FRAME_PAUSE_LEFT"));
            window.AddToFront(ml, 0, 1);

            ImageWindow mc = new ImageWindow(ImageWindow.EFillType.FT_CONTENT, new ImageRes("SUR_FRAME_PAUSE_CENTER"));
            window.AddToFront(mc, 1, 1);

            ImageWindow mr = new ImageWindow(ImageWindow.EFillType.FT_VERT, new ImageRes("SUR_FRAME_PAUSE_RIGHT"));
            window.AddToFront(mr, 2, 1);

            ImageWindow bbl = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_LEFT_DOWN"));
            window.AddToFront(bbl, 0, 2);

            ImageWindow bbc = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes("SUR_FRAME_PAUSE_DOWN"));
            window.AddToFront(bbc, 1, 2);

            ImageWindow bbr = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_PAUSE_RIGHT_DOWN"));
            window.AddToFront(bbr, 2, 2);

            return window;
        }
       
        private Window CreateDescription(CChallenge pChallenge)
        {
            Window mainWnd = new Window(false);
            
            int currentValue = pChallenge.GetCurrProgress();
            int totalValue = pChallenge.GetGoalValue();

            // Once the solo reward is awarded, the bar is drawn full whatever the recorded
            // progress. For example, progress 3 of goal 10 shows 10/10.
            if (pChallenge.GetSoloReward().isAwarded)
            {
                currentValue = totalValue;
            }

            Window progress = CreateProgressWindow(currentValue, totalValue);
            progress.SetPercentHeight(100,0,0);
            progress.SetPercentWidth(70, 0,0);
            progress.SetLayoutType(ELayoutType.LT_ALIGN);
            progress.SetAlign((int)EAlignment.ALIGN_CENTERED);
            mainWnd.AddToFront(progress);
            
            return mainWnd;
        }
        
        /// <summary>
        /// Two layers on rootWnd, both 90 percent wide and centered. The first is a row of two
        /// right-aligned arrow images in columns of 30, 33 and 37 percent, which add up to 100. The
        /// second holds the three reward slots for the solo, X1 and X2 rewards in columns 0, 1 and
        /// 2.
        /// </summary>
        private Window CreateRewardInfo(CChallenge pChallenge)
        {
            Window rootWnd = new Window(false);
            
            Window contentWnd1 = new Window(false);
            contentWnd1.SetPercentHeight(90,0,0);
            contentWnd1.SetPercentWidth(90,0,0);
            contentWnd1.SetLayoutType(ELayoutType.LT_ALIGN);
            contentWnd1.SetAlign((int)EAlignment.ALIGN_CENTERED);

                Window arrow1pw = CreateArrowWindow();
                arrow1pw.SetWidthByContent(0,0);
                arrow1pw.SetHeightByContent(0,0);
                arrow1pw.SetLayoutType(ELayoutType.LT_ALIGN);
                arrow1pw.SetAlign((int)EAlignment.ALIGN_RIGHT);

            Window cc1 = new Window(false);
            cc1.AddToFront(arrow1pw);
            cc1.SetPercentWidth(30,0,0);
            contentWnd1.AddToFront(cc1,0,0);

                Window arrow2pw = CreateArrowWindow();
                arrow2pw.SetWidthByContent(0,0);
                arrow2pw.SetHeightByContent(0,0); 
                arrow2pw.SetLayoutType(ELayoutType.LT_ALIGN);
                arrow2pw.SetAlign((int)EAlignment.ALIGN_RIGHT);

            Window cc2 = new Window(false);
            cc2.AddToFront(arrow2pw);
            cc2.SetPercentWidth(33,0,0);
            contentWnd1.AddToFront(cc2,1,0);

            Window cc3 = new Window(false);
            cc3.SetPercentWidth(37,0,0);
            contentWnd1.AddToFront(cc3,2,0);
            
            rootWnd.AddToFront(contentWnd1);
            
            Window contentWnd2 = new Window(false);
            contentWnd2.SetPercentHeight(100,0,0);
            contentWnd2.SetPercentWidth(90,0,0);
            contentWnd2.SetLayoutType(ELayoutType.LT_ALIGN);
            contentWnd2.SetAlign((int)EAlignment.ALIGN_CENTERED);
            
            contentWnd2.AddToFront(CreateRewardInfoWindow(pChallenge.GetSoloReward(), 0), 0, 0);
            contentWnd2.AddToFront(CreateRewardInfoWindow(pChallenge.GetX1Reward(), 1), 1, 0);
            contentWnd2.AddToFront(CreateRewardInfoWindow(pChallenge.GetX2Reward(), 2), 2, 0);
            
            rootWnd.AddToFront(contentWnd2);

	        return rootWnd;
        }
        
        /// <summary>
        /// The reward image sits in column 0 of an inner window sized to content, with the count
        /// label in column 1 aligned bottom-left. The caption goes below in row 1 of mainWnd.
        /// </summary>
        private Window CreateRewardInfoWindow(SChallengeReward pReward, int slotId)
        {
            Window mainWnd = new Window(false);

            Window imageWnd = new Window(false);
            imageWnd.SetWidthByContent(0,0);
            imageWnd.SetHeightByContent(0,0);
            mainWnd.AddToFront(imageWnd, 0, 0);
            
            ImageWindow rewardImageWnd = new ImageWindow();            
            String imageId = pReward.imageId;            
            rewardImageWnd.SetLayoutType(ELayoutType.LT_ALIGN);
            rewardImageWnd.SetAlign((int)EAlignment.ALIGN_CENTERED);            
            rewardImageWnd.SetImageById(imageId);
            imageWnd.AddToFront(rewardImageWnd,0,0);
            
            String nameVariableStr = "";
            // Any slotId other than 0, 1 or 2 leaves the caption empty.
            switch (slotId)
            {
                case 0:
                    nameVariableStr = "Player";
                    break;

                case 1:
                    nameVariableStr = "1 Friend";
                    break;

               case 2:
                    nameVariableStr = "2 Friend";
                    break;
            }

            TextWindow label = new TextWindow(new XString(nameVariableStr),
                                    CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

            // An awarded reward gets a check mark overlaid at the image's center-left, plus
            // negative outset spacing on both the slot and its caption.
            if (pReward.isAwarded)
            {
                ImageWindow checkMarkWnd = new ImageWindow();
                checkMarkWnd.SetFillType(ImageWindow.EFillType.FT_SINGLE);
                checkMarkWnd.SetImageById("IDB_COOP_CHECK_COOP");
                checkMarkWnd.SetLayoutType(ELayoutType.LT_ALIGN);
                checkMarkWnd.SetAlign((int)EAlignment.ALIGN_CENTER_LEFT);
                imageWnd.AddToFront(checkMarkWnd);
                mainWnd.SetOutsetSpacing(-6,0);
                label.SetOutsetSpacing(-3, 0);
            }
            
            int count = GetRewardCount(pReward);
            TextWindow valueLabel = new TextWindow(new XString("" + count), 
                                    CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            valueLabel.SetLayoutType(ELayoutType.LT_ALIGN);
            valueLabel.SetAlign((int)EAlignment.ALIGN_BOTTOM_LEFT);
            imageWnd.AddToFront(valueLabel, 1, 0);
            
            mainWnd.AddToFront(label, 0, 1);
            return mainWnd;
        }
        
        private Window CreateArrowWindow()
        {
            Window window = new Window(false);
            window.SetWidthByContent(0, 0);

            ImageWindow arrowWnd = new ImageWindow();
            arrowWnd.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            arrowWnd.SetImageById("IDB_COOP_ARROW_RIGHT");
            window.AddToFront(arrowWnd);
            
            return window;
        }
        
        /// <summary>
        /// Checks the fields in a fixed order and returns the first that applies: xpRewardAmount,
        /// then softRewardAmount, hardRewardAmount and itemRewardAmount. XP only needs to be
        /// nonzero, but the others must be positive. For example, xp 0, soft 0, hard 5 and item 2
        /// returns 5. When none applies the result is -666, which the slot then shows as its count
        /// text.
        /// </summary>
        private int GetRewardCount(SChallengeReward pReward)
        {
            if (pReward.xpRewardAmount != 0)
                return (int)pReward.xpRewardAmount;
            
            if (pReward.softRewardAmount > 0)
                return pReward.softRewardAmount;
            
            if (pReward.hardRewardAmount > 0)
                return pReward.hardRewardAmount;

            if (pReward.itemRewardAmount > 0)
                return pReward.itemRewardAmount;            
                
            return -666;
        }

        private void OnHeightAnimStarted()
        {
        }

        /// <summary>
        /// An expanding or unchanged-height animation shows the reward row and moves it from x
        /// equal to minus its width to its laid-out Left at the same Top. The move takes 0.2
        /// seconds on an out-quint curve. A shrinking animation hides the row instead.
        /// </summary>
        private void OnHeightAnimEnded()
        {
            if (m_endPercentHeight >= m_startPercentHeight)
            {
                m_pRewardInfoWnd.Show();

                EasyParams easyParams = new EasyParams(m_pRewardInfoWnd, EasyLib.EMethod.OUT_QUINT);
                easyParams.SetMoving(-(float)m_pRewardInfoWnd.Width(), (float)m_pRewardInfoWnd.Top(), (float)m_pRewardInfoWnd.Left(), (float)m_pRewardInfoWnd.Top());
                easyParams.SetFullTime(0.2f);

                m_pRewardInfoWnd.StartEasy(ref easyParams, FLAG_OPENING);
            }
            else
            {
                m_pRewardInfoWnd.Hide();
            }
        }

        /// <summary>
        /// Handles each selected id in order: look the friend up in the local friend list, then
        /// send a message whose body is built from the challenge id. The message has a 24-hour TTL
        /// and push text built from the local nickname and the challenge name. The friend is then
        /// marked invited on the challenge. The loop stops at the first id not found in the friend
        /// list, so later ids in the selection are not processed.
        /// </summary>
        private void HandleShareChallengePressed(ref CVector<int> checkedIds, int challengeId)
        {
            uint friendsCount = 0;
            CChallenge challenge = App.ChallengeManager().GetChallengeById(challengeId);
            
            // Mark all checked friends as challenge invitees
            CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
            CNGSRemoteUserList friendsList = localUser.getFriendList();
            for (int i = 0; i < checkedIds.Size(); ++i)
            {
                CNGSRemoteUser remoteFriend = friendsList.findRemoteUserByID(checkedIds[i]);
                if (remoteFriend == null)
                {
                    break;
                }
                
                XString xChallengeId = XString.Format("%i", challengeId.ToString());
                CObjectMapString challengeDetailsMessage = new CObjectMapString(xChallengeId.ToChar());
                
                XString pushMessage = XString.Format(Window.ResString("IDS_CHALLENGE_INVITE_PUSH_TEXT"),
                    localUser.GetNickName().ToString(),
                    challenge.GetName().ToChar());
                
                XString pushButton = Window.ResString("IDS_CHALLENGE_PUSH_BUTTON");
                
                // TTL = 24 hours
                remoteFriend.SendMessage(challengeDetailsMessage, 24 * 3600, IDS.INCENTIVIZED_CHALLENGE_INVITE,
                    true, new CNGSPushNotificationDetails(pushMessage.ToChar(), pushButton.ToChar()));
                
                friendsCount++;
                
                challenge.FriendInvited(remoteFriend.GetClientID());
                
                // Saving inside the loop writes each invited friend to storage as soon as it is
                // recorded.
                App.ChallengeManager().Save();
            }

            // Analytics get the count only when at least one invite was sent.
            if(friendsCount != 0)
            {
                CGameAnalytics.logChalengeShared(friendsCount);
            }

            // Tunnelled on every call, including when nothing was sent because the first id was
            // unknown.
            WindowApp.HandleTunnelCommand(CHALLENGE_SHARED, null, null, null);
        }

        /// <summary>
        /// Creates the selection modal lazily, on the first friend not yet invited to this
        /// challenge, so friends already invited never appear in it. The modal gets this window as
        /// its receiver and SHOW_CHALLENGE_NOTIFICATION_WINDOW as its command, which routes the
        /// player's choice back to OnCommand. With no candidates, an OK-only text dialog is shown
        /// instead.
        /// </summary>
        private void HandleShowInviteToChallenge(int challengeId)
        {
            CIncentivizedWindow notifWindow = null;

            CChallenge challenge = App.ChallengeManager().GetChallengeById(challengeId);
            // A missing challenge fails the check and nothing is shown.
            if (!GlobalFunctions.CHECK(challenge != null, "Can't find challenge to share"))
            {
                return;
            }

            // Invite frined who didn't receive invites yet
            CNGSRemoteUserList friendsList = CNGS.GetInstance().GetLocalUser().getFriendList();
            for (int i = 0; i < friendsList.size(); ++i)
            {
                CNGSRemoteUser remoteFriend = friendsList.getElementAt(i);
                int friendId = remoteFriend.GetClientID();
                if (!challenge.IsFriendInvited(friendId))
                {
                    if (notifWindow == null)
                    {
                        notifWindow = new CIncentivizedWindow(new XString("SHARE"));
                        notifWindow.SetEventReciever(this);
                    }
                    notifWindow.AddFriend(remoteFriend.GetNickName().ToString(), friendId);
                }
            }
            
            if (notifWindow != null)
            {
                notifWindow.SetCommand(SHOW_CHALLENGE_NOTIFICATION_WINDOW);
                notifWindow.SetTitleText("IDS_CHALLENGE_INVITE_TITLE");
                notifWindow.ShowSelectAllButton();
                App.GameLayer().AddModal(notifWindow);
            }
            else
            {
                // Inform player that there is no friends to invite
                CTextDialog infoWindow = new CTextDialog();
                infoWindow.SetMessageText(Window.ResString("IDS_CHALLENGE_NO_FRIENDS_TO_INVITE"));
                infoWindow.SetTitleText("IDS_CHALLENGE_INVITE_TITLE");
                infoWindow.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                App.GameLayer().AddModal(infoWindow);
            }
        }
       
        
        /// <summary>
        /// The end height starts at 0. Until a different end has been set, a StartHeightAnim call
        /// whose end is 0 does nothing.
        /// </summary>
        public CChallengeWindow(CChallenge pChallenge)
            : base(false)
        {
            m_startPercentHeight = 100;
            m_endPercentHeight = 0;
            m_heightAnimDurationMS = 0;
            m_heightAnimTimeMS = 0;
            m_percentPerMS = 0f;
            m_isPointerPressed = false;
            m_isHeightAnimStarted = false;
            
            CreateUI(pChallenge);
            m_challengeId = pChallenge.GetId();
        }
        
        /// <summary>
        /// A call with the same end target as the current one is ignored, so repeated calls toward
        /// one target do not restart it. The first parameter is used as the start height.
        /// </summary>
        public void StartHeightAnim(int startPercentWidth, int endPercentHeight, int durationMS)
        {
            if (endPercentHeight != m_endPercentHeight)
            {            
                m_heightAnimTimeMS = 0;
                m_startPercentHeight = startPercentWidth;
                m_endPercentHeight = endPercentHeight;
                m_heightAnimDurationMS = durationMS;

                // Example: start 100, end 0 and duration 500 give a slope of -0.2 percent per
                // millisecond.
                m_percentPerMS = (m_endPercentHeight - m_startPercentHeight) / (float)m_heightAnimDurationMS;
                SetPercentHeight(m_startPercentHeight, 0, 0);
                m_isHeightAnimStarted = true;

                OnHeightAnimStarted();
            }
        }
        
        /// <summary>
        /// A share request carrying another challenge's id is ignored. The notification command
        /// expects the selection window as its first parameter. The selected ids go to
        /// HandleShareChallengePressed for this card's challenge, and that window is then closed.
        /// </summary>
        public override void OnCommand(ref Event e)
        {        
            switch(e.m_cmd)
            {
                case SHOW_CHALLENGE_SHARE_WINDOW:
                {                    
                    int challengeId = (int)e.ParamsUint(0);
                    if (challengeId != m_challengeId)
                    {
                        break;
                    }
                    HandleShowInviteToChallenge(challengeId);
                }
                break;

                case SHOW_CHALLENGE_NOTIFICATION_WINDOW:
                {                    
                    CIncentivizedWindow notifWindow = (CIncentivizedWindow)e.m_params[0];
                    CVector<int> checkedIds = notifWindow.GetSelectedIds();

                    HandleShareChallengePressed(ref checkedIds, m_challengeId);
                    notifWindow.Close();
                }
                break;                
            }
        }

        /// <summary>
        /// Height is the start plus slope times accumulated time, truncated to int. With slope -0.2
        /// after 240 ms this gives 100 - 48 = 52 percent. The end test is strictly greater, so the
        /// frame that first passes the duration snaps to the end height, overriding any overshoot
        /// set just before, and calls OnHeightAnimEnded once.
        /// </summary>
        public override void Update()
        {
            if (m_isHeightAnimStarted)
            {
                int deltaTimeMS = WindowApp.DeltaTimeMS();
                m_heightAnimTimeMS += deltaTimeMS;
                
                float valuePerTime = m_percentPerMS * m_heightAnimTimeMS;
                SetPercentHeight((int)(valuePerTime + m_startPercentHeight), 0, 0);

                if (m_heightAnimTimeMS > m_heightAnimDurationMS)
                {
                    m_isHeightAnimStarted = false;
                    SetPercentHeight(m_endPercentHeight, 0, 0);

                    OnHeightAnimEnded();
                }
            }

            m_isPointerPressed = false;
        }

        /// <summary>
        /// Each press that reaches this window tunnels CHALLENGE_SELECTED with this window as its
        /// first parameter.
        /// </summary>
        public override void OnPointerPressed(ref Event e)
        {            
            WindowApp.HandleTunnelCommand(CHALLENGE_SELECTED, this, null, null);
        }
    }
