/*
 * Models one camera spot on a GPS map, built from an XML node. It holds at most one current
 * hunting item (a mission or a bounty) plus an optional temporary bounty, and while an item is set
 * it spawns a chain of timed sub-contracts. UpdateState turns tutorial visibility, the lock flag,
 * the player's level against the unlock level and the current item's type into an ECameraState,
 * and UpdateIcon then picks the image for that state. Assigning an item recomputes the state,
 * starts the next sub-contract through the listener and logs analytics, and completing it clears
 * the item again. Save writes one "camera" node; Load finds the node whose id matches, rebuilds
 * the items and sub-contract, then recomputes the state.
 */
using System.Linq;
using com.zenmetor.shared;

public class CGPSHauntCamera : CGPSItem
{
    /// <summary>
    /// Display state, written only by UpdateState. Paint skips STATE_LOCKED_INVISIBLE entirely,
    /// draws the level caption only in STATE_LOCKED_VISIBLE, and SetPressed accepts a press only in
    /// STATE_INSTANT_BOUNTY and STATE_MISSION.
    /// </summary>
    private enum ECameraState
    {
        STATE_LOCKED_INVISIBLE,
        STATE_LOCKED_VISIBLE,
        STATE_UNLOCKED,
        STATE_INSTANT_BOUNTY,
        STATE_MISSION,
        STATE_OPEN,
    };

    XString m_locationName = new XString();
    XString m_imageResourceId = new XString();
    
    // identification params
    XString m_hauntName = new XString();
    /// <summary>
    /// Unique id from the XML "id" attribute, matched against saved "camera" nodes in Load and
    /// passed to the tutorial visibility check.
    /// </summary>
    int m_id;
    int m_unlockLvl;

    // camera params
    int m_cameraId;
    /// <summary>
    /// True from construction until a completed item of mission type clears it in
    /// OnCameraBountyComplete. UpdateState uses it to choose between the locked and STATE_OPEN
    /// branches when no item is set.
    /// </summary>
    bool m_locked;
    XString m_lockedCaption = new XString();
    /// <summary>
    /// Pixel width of m_lockedCaption in m_pFont, measured once in the constructor so Paint can
    /// centre the caption without measuring every frame.
    /// </summary>
    int m_lockedCaptionWidth;
    /// <summary>
    /// Image shown for STATE_INSTANT_BOUNTY and STATE_MISSION. It is taken from the informant when
    /// an item is assigned and restored from "cameraImageRes" on load; when empty, UpdateIcon uses
    /// the story-mission image.
    /// </summary>
    XString m_cameraImageResID = new XString();
    float m_minimalWeaponRange;
    
    bool m_isOldBlueBounty;
    bool m_isBlueBounty;
    /// <summary>
    /// Set while m_pTempHuntingItem holds a temporary bounty. When it is true, HasTargettingMission
    /// and HasGatedMission report the temporary flags instead of the permanent ones.
    /// </summary>
    bool m_isTempMission;
    bool m_isTempTargettingMission;
    bool m_isTargettingMission;

    /// <summary>
    /// Id of the gated mission, -1 when none has been assigned. It is saved and loaded as
    /// "gatedMissionId".
    /// </summary>
    int m_gatedMissionId;
    bool m_isTempGatedMission;
    bool m_isGatedMission;
    XString m_weaponCategory = new XString();
    
    com.zenmetor.shared.CFont m_pFont;
    // listener
    CGPSCameraListener m_listener;

    // hunting params
    CGPSHuntingItem m_pTempHuntingItem;
    /// <summary>
    /// The camera's main item. A non-null value moves UpdateState into STATE_MISSION or
    /// STATE_INSTANT_BOUNTY, and IsAvailable and IsLockedAvailable both require it to be null.
    /// </summary>
    CGPSHuntingItem m_pCurrentHuntingItem;
    
    float m_maxCameraHorzAngle;
    float m_maxCameraVertAngle;

    CGPSSubContract m_subContract;
    /// <summary>
    /// Number of sub-contracts started since the last StopSubContracts. It is also the index of the
    /// next one to spawn, so StartNextSubContract stops spawning once it reaches
    /// SubContractsMaxCount.
    /// </summary>
    uint m_subContractsSpawnedCount;

    ECameraState m_state;

    internal static string CREDENTIAL_FILE_NAME = "Credentials.dat";

   // --- parseing method
   private void ParseNode(XDictionary node)
   {
       // The "id" attribute sits on the node itself; everything else is read from its "info"
       // child.
       m_id = CXmlHelper.GetAttributeValue(node, "id").ToInt();
       
       XDictionary infoNode = node.Dict("info");
       ParseInfo(infoNode);
   }

   private void ParseInfo(XDictionary info)
   {
       m_unlockLvl = CXmlHelper.GetAttributeValue(info, "unlock_level").ToInt();
       m_locationName = CXmlHelper.GetAttributeValue(info, "location_name");

       m_imageResourceId = CXmlHelper.GetAttributeValue(info, "image");
       // Sets the map image from the XML straight away. The constructor's closing UpdateState call
       // then replaces it with the state icon chosen by UpdateIcon.
       SetImage(m_imageResourceId.ToChar());
       
       int posX = CXmlHelper.GetAttributeValue(info, "posX").ToInt();
       int posY = CXmlHelper.GetAttributeValue(info, "posY").ToInt();
       SetPos(posX, posY);

       m_cameraId = CXmlHelper.GetAttributeValue(info, "camera").ToInt();

       // Missing angle attributes fall back to 45 and a missing range falls back to 0. These
       // values replace the ones assigned in the constructor before ParseNode runs.
       m_maxCameraHorzAngle = CXmlHelper.GetAttributeValueOrUseDefault(info, "maxCameraHorzAngle", "45.0").ToFloat();
       m_maxCameraVertAngle = CXmlHelper.GetAttributeValueOrUseDefault(info, "maxCameraVertAngle", "45.0").ToFloat();
       m_minimalWeaponRange = CXmlHelper.GetAttributeValueOrUseDefault(info, "minimalWeaponRange", "0.0").ToFloat();

       // Defaults to "handgun" here. Load overwrites it only when the saved node has a
       // "weaponGatedCategory" attribute.
       m_weaponCategory = CXmlHelper.GetAttributeValueOrUseDefault(info, "weaponGatedCategory", "handgun");
    }

    private void UpdateIcon()
    {
        // Maps each state to an image. Bounty and mission states prefer the informant's image and
        // fall back to the story-mission image when none was stored.
        switch (m_state)
        {
            case ECameraState.STATE_LOCKED_INVISIBLE:
            case ECameraState.STATE_LOCKED_VISIBLE:
                {
                    SetImage("IDB_CAMERA_UNLOCKED");
                    break;
                }
            case ECameraState.STATE_UNLOCKED:
                {
                    SetImage("IDB_CAMERA_UNLOCKED");
                    break;
                }
            case ECameraState.STATE_OPEN:
                {
                    SetImage("IDB_CAMERA_OPEN");
                    break;
                }
            case ECameraState.STATE_INSTANT_BOUNTY:
            case ECameraState.STATE_MISSION:
                {
                    if (!m_cameraImageResID.IsEmpty())
                    {
                        SetImage(m_cameraImageResID.ToChar());
                    }
                    else
                    {
                        SetImage("IDB_CAMERA_STORY_MISSION");   
                    }

                    break;
                }
        }
    }

    private void StopSubContracts()
    {
        // Clears the active sub-contract and resets the spawn counter, so the next
        // StartNextSubContract begins again at index 0. The listener is told to save, which
        // requires one to have been set.
        m_subContract = null;
        m_subContractsSpawnedCount = 0;
        m_listener.NeedSave();
    }

    private void SaveSubContracts(XDictionary cameraElement)
    {
        // The counter is always written, even when no sub-contract is active, so a reload
        // continues the sequence at the same index.
        cameraElement.AddInt("spawnedSubContractsCount", (int)m_subContractsSpawnedCount);
        if (m_subContract != null)
        {
            XDictionary saveNode = new XDictionary();
            m_subContract.Save(saveNode);
            cameraElement.AddDict("subcontract", saveNode);
        }
    }

    private void LoadSubContracts(XDictionary cameraElement)
    {
        // The count is optional in the save, so older data without it falls through to whatever
        // ToInt gives for a missing value.
        m_subContractsSpawnedCount = (uint)CXmlHelper.GetAttributeValueOptional(cameraElement, "spawnedSubContractsCount").ToInt();

        XDictionary sc = cameraElement.Dict("subcontract");
        if (sc != null)
        {
            // The sub-contract is created and initialised with defaults first, and Load then fills
            // it from the saved "subcontract" node.
            m_subContract = new CGPSSubContract(this);
            m_subContract.Init();

            m_subContract.Load(sc);
        }
    }
    
    public CGPSHuntingItem GetTemporaryHuntingItem()
    {
        return m_pTempHuntingItem;
    }
    public void OnCameraBountyComplete()
    {
        // A temporary bounty finishing only clears the temporary slot and its flags, and leaves
        // the current item and sub-contracts alone. Otherwise the current item, which must be
        // non-null here, is cleared together with its sub-contracts.
        if (m_isTempMission)
        {
            m_pTempHuntingItem = null;
            m_isTempMission = false;
            m_isTempTargettingMission = false;
        }
        else
        {
            StopSubContracts();

            // Finishing a mission is the only thing in this code that clears m_locked. Finishing a
            // bounty leaves a locked camera locked.
            if (m_pCurrentHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
            {
                m_locked = false;
            }

            m_pCurrentHuntingItem = null;
            m_pCurrentHuntingItem = null;
            m_isBlueBounty = false;
            m_isTempMission = false;
            m_isTargettingMission = false;
            m_isGatedMission = false;
        }

        // Recomputes the state so the icon and visibility follow the cleared item.
        UpdateState();
    }

    /// <summary>
    /// Builds a camera from its XML node. Fields get their defaults before ParseNode so the XML
    /// values replace them, and the caption is built afterwards because it needs the parsed unlock
    /// level. UpdateState runs last, once the id and unlock level are known.
    /// </summary>
    public CGPSHauntCamera(string hauntName, XDictionary node)
    {
        m_pCurrentHuntingItem = null;
        m_pTempHuntingItem = null;
        m_hauntName = hauntName;
        m_locked = true;
        m_isBlueBounty = false;
        m_isTempMission = false;
        m_isTargettingMission = false;
        m_isGatedMission = false;

        m_gatedMissionId = -1;

        m_isTempGatedMission = false;
        m_isTempTargettingMission = false;
        m_maxCameraHorzAngle = 90.0f;
        m_maxCameraVertAngle = 45.0f;

        m_minimalWeaponRange = 0.0f;

        m_subContract = null;
        m_subContractsSpawnedCount = 0;

        m_state = ECameraState.STATE_LOCKED_INVISIBLE;

        ParseNode(node);

        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        // Formats the resource string with the unlock level; its width is cached so Paint can
        // centre it.
        m_lockedCaption = XString.Format(Window.ResString("IDS_GPS_CAMERA_LEVEL"), m_unlockLvl);
        m_lockedCaptionWidth = App.DGH().GetTextWidth(m_lockedCaption.ToChar(), m_pFont);

        SetBlinkingImage("IDB_GPS_SQUARE_ICON_ANIM_TUTORIAL");
        SetPressImage("IDB_GPS_SQUARE_ICON_ANIM");
        UpdateState();
    }
    public override void Dispose()
    {
        // Disposes both hunting items. The sub-contract is only dropped, not disposed.
        if (m_pCurrentHuntingItem != null)
        {
            m_pCurrentHuntingItem.Dispose();
            m_pCurrentHuntingItem = null;
        }
        if (m_pTempHuntingItem != null)
        {
            m_pTempHuntingItem.Dispose();
            m_pTempHuntingItem = null;
        }

        m_subContract = null;

        base.Dispose();
    }

    public override void Update(int deltaMs)
    {
        // Only the active sub-contract is advanced; the camera has no timed behaviour of its own.
        if (m_subContract != null)
        {
            m_subContract.Update(deltaMs);
        }
    }

    public override bool CheckHit(int x, int y, ref CGPSItem hittedItem)
    {
        // The sub-contract is hit-tested first, so a tap on its marker goes to it rather than to
        // the camera underneath.
        if (m_subContract != null && m_subContract.CheckHit(x, y, ref hittedItem))
        {
            return true;
        }

        return base.CheckHit(x, y, ref hittedItem);
    }

    public override void OnClick()
    {
        if (m_listener != null)
        {
            m_listener.OnCameraSelected(this);
        }
    }
    
    public override com.zenmetor.shared.CRectangle GetRect()
    {
        return base.GetRect();
    }

    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g, int sx = 0, int sy = 0)
    {
        // Hidden cameras draw nothing, including their sub-contract.
        if (m_state == ECameraState.STATE_LOCKED_INVISIBLE)
        {
            return;
        }
        
        // Draw order is camera image, then sub-contract, then the base item drawing, then the
        // locked caption on top.
        App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0f, 0u);
        
        if (m_subContract != null)
        {
            m_subContract.Paint(ref g, sx, sy);
        }
        
        base.Paint(ref g, sx, sy);
        if (m_state == ECameraState.STATE_LOCKED_VISIBLE)
        {
            // Centres the caption horizontally on the icon and places it half a font height above
            // the icon's bottom edge. For example, x 100, width 64 and caption width 40 give a
            // left edge at 100 + 32 - 20 = 112, plus sx.
            m_pFont.PaintText((string)m_lockedCaption, -1, GetX() + GetWidth() / 2 - m_lockedCaptionWidth / 2 + sx, GetY() + GetHeight() - m_pFont.GetFontHeight() / 2 + sy);
        }
    }

    public override void SetBlinking(bool blink)
    {
        // Only the flag changes; the base implementation is not called.
        if (m_isBlinking == blink)
        {
            return;
        }
        m_isBlinking = blink;
    }

    public override void SetPressed(bool press)
    {
        // A press is ignored unless the camera holds a bounty or mission, while a release always
        // reaches the base. This keeps empty or locked cameras from showing the pressed image.
        if (press == true && m_state != ECameraState.STATE_INSTANT_BOUNTY && m_state != ECameraState.STATE_MISSION)
        {
            return;
        }
        base.SetPressed(press);
    }

    /// <summary>
    /// StopSubContracts, DisappearSubContract and StartNextSubContract call the listener without
    /// checking it, so it has to be set before any item is assigned or completed.
    /// </summary>
    public void SetCameraListener(CGPSCameraListener pListener)
    {
        m_listener = pListener;
    }

    public XString GetLocationName()
    {
        return m_locationName;
    }
    public XString GetHauntName()
    {
        return m_hauntName;
    }
    public XString GetWeaponCategory()
    {
        return m_weaponCategory;
    }
    public int GetUnlockLvl()
    {
        return m_unlockLvl;
    }
    public int GetUniqueId()
    {
        return m_id;
    }
    public int GetLocationCameraId()
    {
        return m_cameraId;
    }
    public bool IsAvailable()
    {
        // Available means the camera is unlocked and has no current item. The temporary item is
        // not considered.
        return !m_locked && m_pCurrentHuntingItem == null;
    }
    public bool IsLockedAvailable()
    {
        return m_locked && m_pCurrentHuntingItem == null;
    }
    public bool HasMission()
    {
        // True only for a current item of mission type. A temporary item never counts.
        return m_pCurrentHuntingItem != null && m_pCurrentHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION;
    }
    public bool HasBlueBounty()
    {
        // Needs both a current bounty and the blue flag, which SetBountyOnCamera sets from the
        // informant type.
        return m_pCurrentHuntingItem != null && m_pCurrentHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY
            && m_isBlueBounty;
    }
    public bool HasTempMission()
    {
        return m_isTempMission;
    }

    public bool HasTargettingMission()
    {
        // While a temporary bounty exists its flag takes precedence, so the permanent flag is
        // hidden until the temporary item completes.
        if (m_isTempMission)
        {
            return m_isTempTargettingMission;
        }
        return m_isTargettingMission;
    }

    public bool HasGatedMission()
    {
        if (m_isTempMission)
        {
            return m_isTempGatedMission;
        }
        return m_isGatedMission;
    }

    public bool HasHuntingItem()
    {
        // Unlike IsAvailable, this also counts the temporary item.
        return m_pCurrentHuntingItem != null || m_pTempHuntingItem != null;
    }
    
    public void SetSocialMissionOnCamera(int id)
    {
    }

    public void SetTargettingMissionOnCamera(CGPSInstantInformant informant, int friendId, bool isRevenge, bool temporary = false)
    {
        // Creates a bounty in the requested slot and then tries to bind it to the friend. If
        // SetTargetFriendId fails, the new item is discarded and nothing is logged. On success,
        // the bounty type's name is logged as either a revenge or a mission target.
        CGPSBounty pBounty = null;
        if (temporary)
        {
            // SetBountyOnCamera has already recomputed the state and started a sub-contract at
            // this point, before the friend target is checked.
            SetBountyOnCamera(informant, false, temporary);

            if( m_pTempHuntingItem.SetTargetFriendId(friendId) )
            {
                m_isTempTargettingMission = true;
                m_pTempHuntingItem.SetRevengeMode(isRevenge);

                pBounty = (CGPSBounty)m_pTempHuntingItem;
            }
            else
            {
                // Only the item is dropped; m_isTempMission, set by SetBountyOnCamera, is not
                // cleared here.
                m_pTempHuntingItem = null;
                return;
            }

        }
        else
        {
            SetBountyOnCamera(informant, false, temporary);

            if( m_pCurrentHuntingItem.SetTargetFriendId(friendId) )
            {
                m_isTargettingMission = true;
                m_pCurrentHuntingItem.SetRevengeMode(isRevenge);

                pBounty = (CGPSBounty)m_pCurrentHuntingItem;
            }
            else
            {
                m_pCurrentHuntingItem = null;
                return;
            }
        }
        int bountyId = pBounty.GetBountyType();
        CBountyManager.SBountyGeneralInfo bInfo = App.BountyManager().GetInfo(bountyId);

        XString bountyName = bInfo.name;
        if (isRevenge)
        {
            CGameAnalytics.logFriendTargetRevenge(friendId, bountyName);
        }
        else
        {
            CGameAnalytics.logFriendTargetMission(friendId, bountyName);
        }
    }


    public void SetGatedMissionOnCamera(CGPSInstantInformant informant, int missionId, bool temporary = false)
    {
        // The gated id and flag are set before the bounty is created, so the state and save that
        // follow already include them.
        m_gatedMissionId = missionId;
        m_isGatedMission = true;
        SetBountyOnCamera(informant, false, false);
    }

    public void SetMissionOnCamera(int missionId, CGPSMissionInformant informant = null)
    {
        if (m_pCurrentHuntingItem != null)
        {
            m_pCurrentHuntingItem = null;
        }

        // Any previous current item is replaced without being disposed. Unlike SetBountyOnCamera,
        // no existing-item check is made.
        m_pCurrentHuntingItem = new CGPSMission(this, missionId);

        if (informant != null)
        {
            m_cameraImageResID = informant.GetCameraImage();
        }
        else
        {
            // Without an informant, the story-mission image is stored so UpdateIcon shows it for
            // STATE_MISSION.
            m_cameraImageResID = "IDB_CAMERA_STORY_MISSION";
        }

        UpdateState();

        int informantId = 0;
        if (informant != null)
        {
            informantId = informant.GetId();
        }

        // Each new mission starts the next sub-contract in the sequence; the counter is not reset
        // here.
        StartNextSubContract();

        // Analytics key of player level, item id and camera id, zero-padded. For example, level 7,
        // item 42 and camera 3 give "07-042-03".
        XString info = XString.Format("{0}-{1}-{2}",
            DRADARIA_Player.GetInstance().GetLvl().ToString("00"),
            m_pCurrentHuntingItem.GetAAId().ToString("000"),
            m_id.ToString("00"));
        CGameAnalytics.logMissionReceived(info, informantId);
    }

    public void SetBountyOnCamera(CGPSInstantInformant informant, bool force = false, bool temporary = false) 
    {
        // The bounty type is drawn once and used for whichever slot is filled.
        int bountyTypeUsed = informant.GetRandomBountyType();

        CGPSHuntingItem pTargHuntingItem;

        // A temporary bounty goes into its own slot and never replaces or checks the current item.
        if(temporary)
        {
            m_pTempHuntingItem = new CGPSBounty(this, bountyTypeUsed, informant);
            pTargHuntingItem = m_pTempHuntingItem;

            m_isTempMission = true;
        }
        else
        {
            // Without force, a camera that already has a current item is left as it is and the
            // call returns before anything else runs. With force, the old item is replaced.
            if (!GlobalFunctions.CHECK((m_pCurrentHuntingItem == null || force), "Camera already has bounty"))
                return;

            if (m_pCurrentHuntingItem != null)
            {
                m_pCurrentHuntingItem = null;
            }

            m_pCurrentHuntingItem = new CGPSBounty(this, bountyTypeUsed, informant);
            pTargHuntingItem = m_pCurrentHuntingItem;

            // set a friend as random target
            CGPSBounty pBounty = (CGPSBounty)pTargHuntingItem;
            // Non-gated bounties may be aimed at a random friend, only when GetRandRange(0, 3)
            // returns 1.
            if (pBounty != null && !pBounty.IsWeaponGated())
            {
                if (CRandGen.GetInstance().GetRandRange(0, 3) == 1)
                {
                    CVector<int> availableFriends = new CVector<int>();

                    CNGSSocialInterface pNGSSocialInterface = CNGS_Platform.GetInstance().getSocialInterface((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE);
                    CNGSRemoteUserList friendList = CNGS.GetInstance().GetLocalUser().getFriendList();
                    // Collects the sorted-list indices of the social network's friends whose id is
                    // absent from the local user's remote friend list on the same network. For
                    // example, with four friends where indices 1 and 3 are found, indices 0 and 2
                    // remain as candidates.
                    for (int j = 0; j < pNGSSocialInterface.getFriendsCount(); j++)
                    {
                        CStrWChar friendName = pNGSSocialInterface.getFriendNameFromSortedListAtIndex(j);
                        CStrWChar friendID = pNGSSocialInterface.getFriendIDFromSortedListAtIndex(j);

                        int i = 0;
                        for (; i < friendList.size(); i++)
                        {
                            CNGSRemoteUser remoteUser = friendList.getElementAt(i);
                            if (remoteUser.IsFromSocialNetwork((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE) && (CStrChar)friendID == (CStrChar)remoteUser.GetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
                            {
                                break;
                            }
                        }

                        // The inner loop ran to the end without a match, so this friend is not in
                        // the remote list.
                        if (i >= friendList.size())
                        {
                            availableFriends.AddElement(j);
                        }

                    }

                    if (availableFriends.Size() > 0)
                    {
                        // Picks one candidate index and resolves it back to the friend's id in the
                        // sorted list.
                        int index = CRandGen.GetInstance().GetRandRange(0, availableFriends.Size() - 1);
                        CStrWChar id = pNGSSocialInterface.getFriendIDFromSortedListAtIndex(availableFriends.ElementAt(index));
                        pBounty.SetTargetFBUser(new CStrWChar((CStrChar)id));
                        CGameAnalytics.logRandomFriendTargetSet((XString)((CStrChar)id).ToString(), bountyTypeUsed);
                    }
                }
            }
        }

        // The blue flag follows the informant's type and is set for temporary bounties too.
        m_isBlueBounty = informant.GetType() == CGPSInstantInformant.EType.TYPE_BLUE;

        if (informant != null)
        {
            m_cameraImageResID = informant.GetCameraImage();
        }
        // The state is recomputed before the sub-contract starts, so the icon already reflects the
        // new item.
        UpdateState();

        StartNextSubContract();

        int informantId = 0;
        if (informant != null)
        {
            informantId = informant.GetId();
        }

        // Same analytics key format as SetMissionOnCamera, using whichever item was just created.
        XString info = XString.Format("{0}-{1}-{2}",
            DRADARIA_Player.GetInstance().GetLvl().ToString("00"),
            pTargHuntingItem.GetAAId().ToString("000"),
            m_id.ToString("00"));
        CGameAnalytics.logMissionReceived(info, informantId);
    }

    public CGPSHuntingItem GetGPSHuntingItem()
    {
        return m_pCurrentHuntingItem;
    }

    public CGPSHuntingItem GetGPSSocialMission()
    {
        return m_pTempHuntingItem;
    }

    public int GetGatedMissionId()
    {
        return m_gatedMissionId;
    }

    public override void UpdateState()
    {
        
        // During the tutorial, a locked camera the tutorial has not revealed stays hidden whatever
        // the player's level, and UpdateIcon is skipped.
        if (App.TutorialManager().IsPlayerInTutorial() &&
           m_locked &&
           !App.TutorialManager().IsCameraVisible(m_id) )
        {
            m_state = ECameraState.STATE_LOCKED_INVISIBLE;
            m_visible = false;
            return;
        }

        else
        {
            m_visible = true;
        }

        // Blinking is cleared on every recompute and turned back on below only for tutorial
        // cameras that hold an item.
        SetBlinking(false);

        // Positive or zero means the player has reached the unlock level.
        int diffLevelUnlock = DRADARIA_Player.GetInstance().GetLvl() - m_unlockLvl;
        
        if (m_pCurrentHuntingItem == null)
        {
            if (m_locked)
            {
                // For example, with player level 5 and unlock level 8 the difference is -3. If the
                // configured visibility distance is 3 the camera is STATE_LOCKED_VISIBLE with its
                // level caption; if it is 2 the camera is hidden.
                if (diffLevelUnlock >= 0)
                {
                    // available
                    m_state = ECameraState.STATE_UNLOCKED;
                }
                else if (diffLevelUnlock < 0 &&
                         diffLevelUnlock >= -App.DGH().GetGameConfig().GetIntegerValueByToken("LEVEL_DIFF_CAMERA_BECOME_VISIBLE", true))
                {
                    // unavailible but visible
                    m_state = ECameraState.STATE_LOCKED_VISIBLE;
                }
                else
                {
                    // invisible
                    m_state = ECameraState.STATE_LOCKED_INVISIBLE;
                    m_visible = false;
                }
            }
            else
            {
                // An unlocked camera without an item is STATE_OPEN. A locked camera only reaches
                // STATE_UNLOCKED, which leaves m_locked set.
                m_state = ECameraState.STATE_OPEN;
            }
        }
        else
        {
            // The item type alone decides the state, so m_locked has no effect while an item is
            // present.
            if (m_pCurrentHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
            {
                if (App.TutorialManager().IsPlayerInTutorial())
                {
                    SetBlinking(true);
                }
                m_state = ECameraState.STATE_MISSION;
            }
            else if (m_pCurrentHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
            {
                if (App.TutorialManager().IsPlayerInTutorial())
                {
                    SetBlinking(true);
                }
                m_state = ECameraState.STATE_INSTANT_BOUNTY;
            }
        }

        UpdateIcon();
    }

    public override void Save(XDictionary root)
    {
        XDictionary element = new XDictionary();
        
        // Load matches saved nodes by this id, so each camera's data stays with the camera that
        // has the same id.
        element.AddInt("id", m_id);
        element.AddBool("locked", m_locked);
        element.AddBool("isTempMission", m_isTempMission);
        element.AddBool("isBlueBounty", m_isBlueBounty);
        element.AddBool("isTargettingMission", m_isTargettingMission);
        element.AddBool("isTempTargettingMission", m_isTempTargettingMission);
        element.AddBool("isGatedMission",m_isGatedMission);
        element.AddInt("gatedMissionId", m_gatedMissionId);
        element.Add("cameraImageRes", m_cameraImageResID.ToChar());
        element.Add("weaponGatedCategory", m_weaponCategory.ToChar());
        
        // Both hunting items are saved. The temporary item goes into a nested "tempMission" node
        // with its target and revenge flag, while the current item writes straight into the
        // camera element.
        if (m_pTempHuntingItem != null)
        {
            XDictionary saveNode = new XDictionary();

            saveNode.AddInt("targetUserId", m_pTempHuntingItem.GetTargetFriendId());
            saveNode.AddBool("isRevengeMode", m_pTempHuntingItem.IsRevengeMode());

            m_pTempHuntingItem.Save(saveNode);
            
            element.AddDict("tempMission", saveNode);

            saveNode = null;
        }
        if(m_pCurrentHuntingItem != null)
        {
            // The current item writes straight into the camera element, which is where Load reads
            // "itemType" from.
            m_pCurrentHuntingItem.Save(element);
        }

        // Sub-contract data is nested in the same element after the items.
        SaveSubContracts(element);

        // Each camera adds its own "camera" entry, and Load picks its entry out of the list by id.
        root.AddDict("camera", element);
    }
    public override void Load(XDictionary root)
    {
        // Scans every saved camera entry and applies only the one whose id matches. If none
        // matches, the fields stay as they are, but the state is still recomputed at the end.
        int max = root.ItemCount("camera");
        for (int i = 0; i < max; ++i)
        {
            XDictionary a = root.GetListItem("camera", i);
            int cameraId = CXmlHelper.GetAttributeValue(a, "id").ToInt();
            if (cameraId == m_id)
            {
                m_locked = CXmlHelper.GetAttributeValue(a, "locked").ToBool();
                m_isBlueBounty = CXmlHelper.GetAttributeValueOrUseDefault(a, "isBlueBounty", "0").ToBool();
                // Saves without an image key fall back to the random-mission image.
                m_cameraImageResID = CXmlHelper.GetAttributeValueOrUseDefault(a, "cameraImageRes", "IDB_CAMERA_RANDOM_MISSION");
                m_isTempMission = CXmlHelper.GetAttributeValueOrUseDefault(a, "isTempMission", "0").ToBool();

                m_isTargettingMission = CXmlHelper.GetAttributeValueOrUseDefault(a, "isTargettingMission", "0").ToBool();
                m_isTempTargettingMission = CXmlHelper.GetAttributeValueOrUseDefault(a, "isTempTargettingMission", "0").ToBool();


                m_isGatedMission = CXmlHelper.GetAttributeValueOrUseDefault(a, "isGatedMission", "0").ToBool();
                
                m_gatedMissionId = CXmlHelper.GetAttributeValueOrUseDefault(a, "gatedMissionId", "-1").ToInt();

                if (CXmlHelper.HasAttribute(a, "weaponGatedCategory"))
                {
                    m_weaponCategory = CXmlHelper.GetAttributeValue(a, "weaponGatedCategory");
                }

                if (a != null)
                {
                    // Only the mission and bounty types rebuild a current item; any other value
                    // leaves the current item as it was before the load.
                    int huntingItemType = CXmlHelper.GetAttributeValue(a, "itemType").ToInt();

                    if (huntingItemType == (int)CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
                    {
                        m_pCurrentHuntingItem = new CGPSMission(this, a);
                    }
                    else if (huntingItemType == (int)CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
                    {
                        m_pCurrentHuntingItem = new CGPSBounty(this, a);
                    }
                }
                else
                {
                    m_pCurrentHuntingItem = null;
                }

                XDictionary tempMissionElement = a.Dict("tempMission");

                if (tempMissionElement != null)
                {
                    // The temporary bounty is rebuilt only when its node contains a "huntingItem"
                    // child, and it is built from the "tempMission" node itself.
                    XDictionary huntingItemElement = tempMissionElement.Dict("huntingItem");

                    if (huntingItemElement != null)
                    {
                        m_pTempHuntingItem = new CGPSBounty(this, tempMissionElement);

                        int targetUserId = CXmlHelper.GetAttributeValue(tempMissionElement, "targetUserId").ToInt();

                        // A friend id that can no longer be bound discards the restored temporary
                        // bounty, but m_isTempMission keeps its loaded value.
                        if (m_pTempHuntingItem.SetTargetFriendId(targetUserId))
                        {
                            bool isRev = CXmlHelper.GetAttributeValueOrUseDefault(tempMissionElement, "isRevengeMode", "0").ToBool();
                            m_pTempHuntingItem.SetRevengeMode(isRev);

                        }
                        else
                        {
                            m_pTempHuntingItem = null;
                        }
                    }
                }

                LoadSubContracts(a);
            }
        }

        // The state is recomputed after loading so the icon and visibility reflect the restored
        // lock and items.
        UpdateState();
    }
    public bool IsLocked()
    {
        return m_locked;
    }
    public float GetMaxCameraHorzAngle()
    {
        return m_maxCameraHorzAngle;
    }
    public float GetMaxCameraVertAngle()
    {
        return m_maxCameraVertAngle;
    }

    public float GetMinimalWeaponRange()
    {
        return m_minimalWeaponRange;
    }


    public uint SubContractsMaxCount()
    {
        // The upper bound comes from the shared sub-contract manager, so every camera uses the
        // same sequence length.
        return App.SubContractManager().SubContractsCount();
    }

    public uint SubContractsSpawnedCount()
    {
        return m_subContractsSpawnedCount;
    }

    public SSubContractInfo GetSubContractInfo(uint index)
    {
        return App.SubContractManager().GetSubContractInfo(index);
    }

    public CGPSSubContract SubContract()
    {
        return m_subContract;
    }

    public void DisappearSubContract()
    {
        // Only the active sub-contract is removed. The spawn counter is kept, so the next
        // StartNextSubContract continues the sequence.
        m_subContract = null;
        m_listener.NeedSave();
    }

    public void StartNextSubContract()
    {
        if (m_subContract != null)
        {
            m_subContract = null;
        }

        // The spawned count is the index of the next entry in the manager's list. Once it reaches
        // the manager's count nothing new spawns, but the listener is still asked to save.
        if (m_subContractsSpawnedCount < SubContractsMaxCount())
        {
            m_subContract = new CGPSSubContract(this, m_subContractsSpawnedCount);
            SSubContractInfo spawnInfo = GetSubContractInfo(m_subContractsSpawnedCount);
            // The activation time is the current time plus the entry's delay, and the disappear
            // time is measured from activation. For example, time 10000, delay 5000 and duration
            // 3000 give 15000 and 18000.
            uint activateTime = (uint)(App.GetTime() + spawnInfo.activateTime);
            m_subContract.Init(activateTime, activateTime + spawnInfo.disappearTime, spawnInfo.rewardFactor);

            // The listener positions the marker using the manager's appear radius, and the counter
            // is advanced only after a successful spawn.
            m_listener.PlaceSubContract(m_subContract, (uint)App.SubContractManager().AppearRadius());
            m_subContractsSpawnedCount++;
        }
        m_listener.NeedSave();
    }

}
