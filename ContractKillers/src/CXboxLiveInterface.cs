//--------------------------------------------------------------------------
// CNGSSocialInterface APIs can be broken into 3 categories:
// 1)	Basic hooks: Every generic social interface has implemented these APIs.
// 2)	Social features needed to enable NGS2.3 (leader board, score submission, achievements): If some generic social interface needs any changes in these APIs, you'll have to implement these changes
// 3)	Other notification and feed APIs: Not needed for NGS2.3. Mostly copied  from previous generation social code. Implement if used in your application.
//
//
//--------------------------------------------------------------------------


using com.zenmetor.shared;
using System;

/// <summary>
/// Social interface for the console gaming network; it keeps the signed-in player's id, name and
/// friend list and reports login and friend results to the local CNGS user.
/// </summary>
internal class CXboxLiveInterface : CNGSSocialInterface
{
    public struct FriendInfo
    {
        public CStrWChar uid;
        public CStrWChar userName;
    };

    CStrWChar m_userName = (CStrWChar)"";
    /// <summary>
    /// Placeholder id until a successful login replaces it with the value from XNAConnect.
    /// </summary>
    CStrWChar m_uid      = (CStrWChar)"X:1234";
    CStrWChar m_sid      = (CStrWChar)"";
    FriendInfo[] m_friendsInfo;
    int m_numFriends;
    
    public CXboxLiveInterface() : base()
    {
        m_authenticated = false;        
        m_friendsInfo = null;
        m_numFriends = 0;
        m_socialNetworkType = eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE;
    }

    public void SetUID(string uid)
    {
        m_uid = (CStrWChar)uid;
    }

    public void SetSID(string sid)
    {
        m_sid = (CStrWChar)sid;
    }

    public void SetUserName(string userName)
    {
        m_userName = (CStrWChar)userName;
    }

    /// <summary>
    /// Callback for XNAConnect.GetFriends. The list is replaced wholesale, and both lists must hold
    /// at least len entries or indexing throws. A zero len leaves an empty array and a count of
    /// zero.
    /// </summary>
    public void handleLoadFriendsResponse(int len, System.Collections.Generic.List<string> uid, System.Collections.Generic.List<string> userName)
    {
        m_friendsInfo = new FriendInfo[len];
        for (int i = 0; i < len; i++){
            m_friendsInfo[i].uid = (CStrWChar)uid[i];
            m_friendsInfo[i].userName = (CStrWChar)userName[i];
        }
        // The count is set only after every entry is filled, so the index checks in the getters
        // never reach a half-built array.
        m_numFriends = len;

        // Always reports success here; only a caller passing false raises the connection error.
        finishLoadFriends(true);
    }
    /// <summary>
    /// Completes a login started by login(). Every path, including failure, must reach the
    /// isLoginCalled block below so the read request added in login() is balanced.
    /// </summary>
    public void finishLogin(bool success)
    {        
        CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();

        if (success) {
            SetUID(XNAConnect.Instance.GetUID());
            SetUserName(XNAConnect.Instance.GetUserName());
            m_authenticated = true;
            // The stored id is read before it is overwritten, so it can be compared with the id
            // that just signed in.
            CStrWChar lastPlayerID = cngsUser.GetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE);
            CStrWChar currentPlayerID = getPlayerID();
                     
            // Verify lastID is valid and different from currentID
            if (lastPlayerID.GetLength() != 0 && lastPlayerID != currentPlayerID)
            {
                // XBOX LIVE IDs changed so we log the user out and back into CNGS
                cngsUser.SetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, getPlayerID());
                // The nickname is set here, not the per-network alias, because the primary user
                // change that follows issues a new user id.
                cngsUser.SetNickName(getPlayerAlias());                
                // This call starts a network transaction to get new NetGame userID
                cngsUser.CNGSHandlePrimaryUserChange((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, "finishLogin");
                                
            }
            else
            {
                // XBOX LIVE IDs are either the same or we don't have a previous ID to compare to.
                // Either way, we can handle user responses directly here.
                cngsUser.SetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, getPlayerID());
                cngsUser.SetAliasForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, getPlayerAlias());
                // lastPlayerID is passed in its pre-login value, or empty when no id was stored
                // before.
                this.handlePostUserLogin( (int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, ref lastPlayerID);
            }

        }
        else {
            cngsUser.CNGSHandleUserLogin(CNGSApplet.eLoginStages.STAGE_USER_LOGIN_FAILED, (int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, null /*sessionInfo*/  );
        }

        // Set lifecycle flag to false now that we are done with this session
        if (isLoginCalled)
        {
            isLoginCalled = false;
            // Balances the AddReadRequest done in login(); it runs once because the flag is
            // cleared first.
            cngsUser.CompleteReadRequest();
        }

        return;
    }

    /// <summary>
    /// Reports the friend result to the local user even on failure, so whatever is waiting for the
    /// friend list is always answered.
    /// </summary>
    public void finishLoadFriends(bool success)
    {
        if (!success) {
            CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_ERROR_XBOXLIVE, "finishLoadFriends");
        }

        CNGS.GetInstance().GetLocalUser().HandleLoadFriendListFromServerResponse((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE);
    }

    //-------------------------------------------------------------------------------------
    // login()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Login to CreatorWorks server
    /// @param    none
    /// @return   none
    /// @note     May leave as is. We will provide code for Social Interfaces to call once login is complete.
    /// </summary>
    public override void login()
    {        
        // A login while already authenticated skips the network round trip and reports the token
        // as issued at once.
        if (!m_authenticated)
        {
            CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();
            // Counted as a pending read; finishLogin releases it through CompleteReadRequest.
            cngsUser.AddReadRequest();
            isLoginCalled = true;
            
            // Login fails straight away when the player is not signed in to the gaming network or
            // when an update is available.
            if (!XNAConnect.Instance.loggedIn() || CApplet.GetInstance().m_updateAvailable)
            {
                finishLogin(false);
                return;
            }
            XNAConnect.Instance.Login(new XNAConnect.LoginCallBack(finishLogin));
        }
        else
        {
            CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();            
            cngsUser.CNGSHandleUserLogin(CNGSApplet.eLoginStages.STAGE_USER_TOKEN_ISSUED, (int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE, null);
        }
    }

    /// <summary>
    /// User associated HandleLoginResponse code should have been carried out by social interface
    /// @param    none
    /// @return   none
    /// @note     Done. Call this API after login.
    /// </summary>
    public override void finishLogin()
    {    
    }

    //-------------------------------------------------------------------------------------
    // logout()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Logout of CreatorWorks server
    /// </summary>
    public override void logout()
    {
    }
    //-------------------------------------------------------------------------------------
    // finishLogout()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// User associated HandleLogoutResponse code should have been carried out by social interface
    /// @param    none
    /// @return   none
    /// @note     Done
    /// </summary>
    public override void finishLogout()
    {
        // Clearing the flag makes the next login() go through the full network login again.
        m_authenticated = false;

        CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();
        // Releases a pending read request; it assumes one is still outstanding when logout
        // finishes.
        cngsUser.CompleteReadRequest(); // From C version of this code

        cngsUser.CNGSHandleUserLogout(true, (int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE);
    }
    //-------------------------------------------------------------------------------------
    // loadFriends()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Load friends from social network server.
    /// Social interface is responsible for calling CNGS.GetMyFriendsList() to set user's friends.
    /// The result of loading friends is returned by Event.EType.NGS_LOAD_1ST_TIME_FRIENDS_RESPONSE event or
    /// Event.EType.NGS_LOAD_USER_FRIENDS_RESPONSE for addition friends.
    /// @note     Done. Call this API after login.
    /// </summary>
    public override void loadFriends()
    {
        CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();
        // Each call adds one pending read request; the friend response path ends by handing the
        // list to the local user.
        cngsUser.AddReadRequest(); //Copied over from the C code... makes it so that checkAllReadRequests() needs to be called at some point in update
        XNAConnect.Instance.GetFriends(new XNAConnect.LoadFriendsCallBack(handleLoadFriendsResponse));
    }
    //-------------------------------------------------------------------------------------
    // finishLoadFriends()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// User associated HandleLoadFriendsResponse code should have been carried out by social interface
    /// @param    none
    /// @return   none
    /// @note     Done
    /// </summary>
    public override void finishLoadFriends()
    {

    }    

    //-------------------------------------------------------------------------------------
    // SetAppID() (OPTIONAL)
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Sets GlacialForce Key and secret.
    /// </summary>
    /// <param name="key">Glacialforce Id</param>
    /// <param name="secrete">Glacialforce Key</param>
    public override void setAppID(CStrWChar key, CStrWChar secrete)
    {
        
    }

    //-------------------------------------------------------------------------------------
    // getConnectionState()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Gets the CNGSSocialInterfaceState for the implemented CNGSSocialInterface so that CNGS can track which
    /// state the interface is in.
    /// </summary>
    public override int getConnectionState()
    {
        // Always reports the waiting state, whatever the login progress.
        return CNGSSocialInterface.CNGSSocialInterfaceState.INTERFACE_STATE_WAITING;
    }
    //-------------------------------------------------------------------------------------
    // getPlayerID
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Gets the player's social network ID (uid). CNGS CopyToBuf() require at least MAX_UUID_BUFFER_SIZE for buffer.
    /// @param buffer to be filled with the player's social network ID (uid)
    /// </summary>
    public override CStrWChar getPlayerID() 
    {
        return m_uid;
    }

    //-------------------------------------------------------------------------------------
    // getPlayerAlias
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Gets the player's social network alias name. CNGS CopyToBuf() require at least MAX_UUID_BUFFER_SIZE for buffer.
    /// @param buffer to be filled with the player's social network name
    /// </summary>
    public override CStrWChar getPlayerAlias() // Called getPlayerName before
    {
        return m_userName;
    }
    //-------------------------------------------------------------------------------------
    // getFriendsCount
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Gets the number of local player's friends.
    /// @return the number of local player's friends
    /// </summary>
    public override int getFriendsCount()
    {
        return m_numFriends;
    }
    //-------------------------------------------------------------------------------------
    // getFriendIDAtIndex
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Gets the friend UID at a given friendIndex (incoming parameter). CNGS CopyToBuf() require at least MAX_UUID_BUFFER_SIZE for  buffer.
    /// @param friendIndex the index of the friend.
    /// @param buffer to be filled with the friend ID
    /// </summary>
    public override CStrWChar getFriendIDAtIndex(int friendIndex)
    {
        // Returns an empty string for a negative or out-of-range index, or before any friends have
        // loaded, instead of throwing.
        if (m_friendsInfo != null && friendIndex >= 0 && friendIndex < getFriendsCount())
        {
            return m_friendsInfo[friendIndex].uid;
        }

        return new CStrWChar();
    }

    public virtual CStrWChar getFriendUserNameAtIndex(int friendIndex)
    {
        if (m_friendsInfo != null && friendIndex >= 0 && friendIndex < getFriendsCount())
        {
            return m_friendsInfo[friendIndex].userName;
        }
        return new CStrWChar();
    }

    //-------------------------------------------------------------------------------------
    // getFriendNameFromSortedListAtIndex()
    //-------------------------------------------------------------------------------------
    public override CStrWChar getFriendNameFromSortedListAtIndex(int index)
    {
        // The friend list is kept in load order, so the sorted-list lookups are plain index
        // lookups.
        return getFriendUserNameAtIndex(index);
    }
    // getFriendIDFromSortedListAtIndex
    public override CStrWChar getFriendIDFromSortedListAtIndex(int index)
    {
        return getFriendIDAtIndex(index);
    }

    //-------------------------------------------------------------------------------------
    // resume()
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// This function is auto-called by the Game Lifecycle Manager when the game is ready to resume.
    /// If this app does not use the Game Lifecycle Manager, then this function can be modified and called by the openURL function 
    /// in CXboxLiveInterface.cpp.   In that case, the calling function should be castApp::openUrl().
    /// This function should also be implemented in the iOS.
    /// </summary>
    public override void resume()
    {
        // Because we are mentioning isLoginCalled, we must call this once the resume logic has completed.
        if (isLoginCalled)
        {
            isLoginCalled = false;

            CNGSLocalUser cngsUser = CNGS.GetInstance().GetLocalUser();
            cngsUser.CompleteReadRequest(); // From C version of NGSPrivateIPhoneSocialInterface        
        }
    }
    //-------------------------------------------------------------------------------------
    // requestFriendPicWithID
    //-------------------------------------------------------------------------------------
    /// <summary>
    /// Asks SocialInterface to request the downloadable image (If applicable for that particular CNGSSocialInterface)
    /// @param id the index of the image to request
    /// </summary>
    public override bool requestFriendPicWithID(CStrWChar uid, CStrWChar type = null)
    {
        // Pictures are fetched through getFriendPicWithID, so no separate request is made.
        return false;
    }

    public override bool getFriendPicWithID(CStrWChar uid, out Object picData, out uint picSize)
    {
        Microsoft.Xna.Framework.Graphics.Texture2D preFriendPic = XNAConnect.Instance.GetFriendPic(uid.ToString());        

        if (preFriendPic == null)
        {
            picData = null;
            picSize = 0;
            return false;
        }

        // Four bytes per pixel; for example a 64x64 picture gives 64*64*4 = 16384 bytes. This size
        // matches the texture only for a 32-bit pixel format.
        byte[] byteData = new byte[preFriendPic.Width * preFriendPic.Height * 4];

        preFriendPic.GetData<byte>(byteData);

        picData = byteData;
        picSize = (uint)byteData.Length;

        return true;
    }

    public override void invalidate()
    {
        m_authenticated = false;
    }
}
