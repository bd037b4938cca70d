namespace com.zenmetor.ngs {

	/// <summary>
	/// Base for the social-network back ends. Most members are empty virtual hooks or return empty
	/// or zero defaults, so each network subclass overrides only what it supports.
	/// </summary>
	public class CNGSSocialInterface {
		// getConnectionState value of a signed-in interface waiting for requests, which CNGSLocalUser reads as 2.
		public static class CNGSSocialInterfaceState { public const int INTERFACE_STATE_WAITING = 2; }
		public object m_socialManager;
		public eCNGSLoadFriendState m_loadFriendState;
		private com.zenmetor.shared.CHash m_friends;
		protected bool m_authenticated;
		protected bool isLoginCalled;
		protected int m_friendsStillToCheckOnServer;
		protected eSocialNetworkType m_socialNetworkType;
		protected bool m_messageContainTarget;
		protected com.zenmetor.shared.CVector<FriendInfo> m_snFriendsInfos;
		private char[] kwcsSFFileName = ((new char[]{
			's', 
			'a', 
			'v', 
			'e', 
			'f', 
			'r', 
			'i', 
			'e', 
			'n', 
			'd', 
			'.', 
			'd', 
			'a', 
			't',
			'\0'
		}));

		public CNGSSocialInterface() {
			m_authenticated = false;
			m_socialNetworkType = eSocialNetworkType.SOCIAL_NETWORK_UNDEFINED;
			m_messageContainTarget = false;
		}

		public virtual void Dispose() {
		}

		public virtual void setAppID(com.zenmetor.shared.CStrWChar key, com.zenmetor.shared.CStrWChar secrete) {
		}

		public virtual bool isUserAuthenticated() {
			return m_authenticated;
		}

		public virtual void setUserAuthenticated(bool authenticated) {
			m_authenticated = authenticated;
		}

		public virtual string getAttributeName(int socialNetwork) {
			return CNGSConst.SocialNetwork_NGS_ID_TOKEN[socialNetwork];
		}

		public virtual string getUserAliasAttributeName(int socialNetwork) {
			return CNGSConst.SocialNetwork_NGS_ALIAS_TOKEN[socialNetwork];
		}

		public virtual void login() {
			// Don't need this for NGS
		}

		public virtual void finishLogin() {
		}

		public virtual void logout() {
			// Don't need this for NGS
		}

		public virtual void finishLogout() {
		}

		public virtual void invalidate() {
			// Don't need this for NGS
		}

		public virtual void loadFriends() {
		}

		public virtual void finishLoadFriends() {
		}

		public virtual int getConnectionState() {
			return 0;
		}

		/// <summary>
		/// By default the state after posting is the same as the connection state. Subclasses can
		/// report a different one.
		/// </summary>
		public virtual int getPostConnectionState() {
			return getConnectionState();
		}

		public virtual com.zenmetor.shared.CStrWChar getPlayerID() {
			return "";
		}

		public virtual com.zenmetor.shared.CStrWChar getPlayerAlias() {
			return "";
		}

		public virtual com.zenmetor.shared.CStrWChar getPlayerEmail() {
			return "";
		}

		public virtual int getFriendsCount() {
			return 0;
		}

		public virtual com.zenmetor.shared.CStrWChar getFriendIDAtIndex(int index) {
			return "";
		}

		/// <summary>
		/// There is no bounds check here, unlike the id getter below, so the index must be within
		/// 0..Size()-1.
		/// </summary>
		public virtual com.zenmetor.shared.CStrWChar getFriendNameFromSortedListAtIndex(int index) {
			return m_snFriendsInfos.Get(index).name;
		}

		public virtual com.zenmetor.shared.CStrWChar getFriendIDFromSortedListAtIndex(int index) {
			// An index out of range gives the literal "unknown" instead of failing.
			if (index >= 0 && index < m_snFriendsInfos.Size()) return m_snFriendsInfos.Get(index).socialID;
			return new com.zenmetor.shared.CStrWChar("unknown");
		}

		public virtual com.zenmetor.shared.CStrWChar getFriendNameFromSortedListWithId(com.zenmetor.shared.CStrWChar id) {
			for (int i = 0; i < m_snFriendsInfos.Size(); i++) {
				// Both sides are cast to CStrChar so the ids are compared as strings. The first
				// match wins, and "unknown" is returned when no friend has this id.
				if ((com.zenmetor.shared.CStrChar) id == (com.zenmetor.shared.CStrChar) m_snFriendsInfos.Get(i).socialID) {
					return m_snFriendsInfos.Get(i).name;
				}
			}
			return new com.zenmetor.shared.CStrWChar("unknown");
		}

		public virtual eCNGSLoadFriendState getLoadFriendState() {
			return m_loadFriendState;
		}

		public void setNumberOfFriendsStillToCheck(int numFriendToCheck) {
			m_friendsStillToCheckOnServer = numFriendToCheck;
		}

		/// <summary>
		/// This subtracts before returning, so every call changes the stored count. Calling it
		/// twice with the same argument subtracts twice, and the result can go below zero.
		/// </summary>
		public int getNumberOfFriendsStillToCheck(int numFriendsChecked) {
			m_friendsStillToCheckOnServer -= numFriendsChecked;
			return m_friendsStillToCheckOnServer;
		}

		public virtual void resume() {
			// Don't need this for NGS
		}

		public virtual void reportScore(int score, ref com.zenmetor.shared.CStrWChar category) {
			// Don't need this for NGS
		}

		public virtual void finishReportScore() {
		}

		public virtual void showLeaderboard(object parent) {
			// Don't need this for NGS
		}

		public virtual void showAchievement(object parent) {
			// Don't need this for NGS
		}

		public virtual void showFriendRequestScreen(object parent) {
			// Don't need this for NGS
		}

		public virtual void reportAchievement(int percent, ref com.zenmetor.shared.CStrWChar identifier) {
			// Don't need this for NGS
		}

		public virtual void finishReportAchievement() {
			// Don't need this for NGS

		}

		public virtual void postMessage(CNGSSocialMessage message) {
			// Don't need this for NGS
		}

		public virtual void postMessage(com.zenmetor.shared.CStrWChar pMessage, CNGSUser pFriendId, com.zenmetor.shared.CStrWChar pLink = null, com.zenmetor.shared.CStrWChar pLinkText = null, com.zenmetor.shared.CStrWChar pImageUrl = null) {
		}

		public virtual void postMessage(com.zenmetor.shared.CStrWChar pMessage, com.zenmetor.shared.CStrWChar pTargetUser, com.zenmetor.shared.CStrWChar pLink = null, com.zenmetor.shared.CStrWChar pLinkText = null, com.zenmetor.shared.CStrWChar pLinkCaption = null, com.zenmetor.shared.CStrWChar pLinkDescription = null, com.zenmetor.shared.CStrWChar pImageUrl = null, com.zenmetor.shared.CStrWChar pPrivacyStr = null) {
			// Don't need this for NGS
		}

		/// <summary>
		/// The network type is passed as an int, so the local user can tell which network the post
		/// result came from.
		/// </summary>
		public virtual void finishPostMessage( bool success ) {
			CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();
	
			// Handle the response
			user.CNGSHandlePostMessage( success, (int)m_socialNetworkType );
		}

		public virtual bool isMessageToAll() {
			// A message counts as "to all" unless m_messageContainTarget has been set. The
			// constructor clears that flag.
			return (!m_messageContainTarget);
		}

		//helper function to handle common tasks after we know the selected sn
		public void handlePostUserLogin(int snType, ref com.zenmetor.shared.CStrWChar savedPlayerID) {
			CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();

			com.zenmetor.shared.CStrWChar currentPlayerID = getPlayerID();

			//Did the user try to associate a new account or was there already a valid account that we're trying to login
			if( user.isValid() && user.GetClientID() != -1 ) {
				//if we are already validated then we're attempting to associate a new account
				user.AssociateUser(snType);
			} else {
				// if we don't have a valid nickname then set from the user's nickname
				if (((com.zenmetor.shared.CStrChar)user.GetNickName()).GetLength() == 0) {
					com.zenmetor.shared.CStrWChar playerAlias = getPlayerAlias();
					user.SetNickName(playerAlias);
				}
				
				// An empty saved id counts as a returning user, so a first sign-in with no saved
				// id goes to ValidateUser rather than to the account-switch path.
				if (((com.zenmetor.shared.CStrChar)savedPlayerID).GetLength() != 0 && (com.zenmetor.shared.CStrChar)savedPlayerID != (com.zenmetor.shared.CStrChar)currentPlayerID) {
					// if they are different then the user is changing registered social IDs
					user.CNGSHandlePrimaryUserChange(snType, "finishLogin");
				} else {
					// if the two IDs are the same then just call the finish login to validate the returning user
					user.ValidateUser(snType, false);
				}
			}
		}

		/// <summary>
		/// The friend's position in the network list is used as the hash key, so with 3 friends the
		/// keys are 0, 1 and 2. The ids come from getFriendIDAtIndex, which returns "" unless a
		/// subclass overrides it.
		/// </summary>
		protected void createNewFriendsList() {
			int num = getFriendsCount();
			for (int i = 0; i < num; i++) {
				uint key = ((uint)i);
				var data = getFriendIDAtIndex(i);
				m_friends.Insert(key, data);
			}
		}

		protected bool readSaveFriendsData() {
			return true;
		}

		protected bool writeSaveFriendsData() {
			return true;
		}

		/// <summary>
		/// The table is emptied and then set up again with Init(10, 10, true), so it can be filled
		/// again afterwards. The sorted friend info is cleared as well.
		/// </summary>
		protected void resetSaveFriendsData() {
			m_friends.RemoveAll();
			m_friends.Init(10, 10, true);
			m_snFriendsInfos.Clear();
		}

		/// <summary>
		/// The name is matched against the first 7 entries of SocialNetworkTypeStrings, and a
		/// matching index is used directly as the enum value. That index order must match
		/// eSocialNetworkType. An unknown name gives SOCIAL_NETWORK_UNDEFINED.
		/// </summary>
		public static eSocialNetworkType getSocialNetworkTypeFor(com.zenmetor.shared.CStrWChar socialNetworkName) {
			eSocialNetworkType result = eSocialNetworkType.SOCIAL_NETWORK_UNDEFINED;
			int ss = 7;
			for (int i = 0; i < ss; i++) {
				if ((com.zenmetor.shared.CStrChar)socialNetworkName == (com.zenmetor.shared.CStrChar)(new com.zenmetor.shared.CStrWChar(CNGSConst.SocialNetworkTypeStrings[i]))) {
					result = (eSocialNetworkType)i;
					break;
				}
			}
			return result;
		}

		public static com.zenmetor.shared.CStrWChar getSocialNetworkNameFor(eSocialNetworkType socialNetworkType) {
			com.zenmetor.shared.CStrWChar result = "";
			// The same 7-entry bound as the lookup above applies here. Any type outside 0..6,
			// including UNDEFINED when it is negative, gives an empty string.
			if ((int)socialNetworkType > -1 && (int)socialNetworkType < 7) {
				result = CNGSConst.SocialNetworkTypeStrings[(int)socialNetworkType];
			}
			return result;
		}

		private void debugPrint() {
			// This walks every bucket chain and counts the nodes, but it produces no output.
			int tableSize = m_friends.GetTableSize();
			int cc = 0;
			for (int i = 0; i < tableSize; i++) {
				com.zenmetor.shared.CHash.Node node = m_friends.GetTableEntry(i);
				while (node != null) {
					com.zenmetor.shared.CStrWChar data = (com.zenmetor.shared.CStrWChar)node.m_data;
					uint key = node.m_key;
					node = node.m_next;
					cc++;
				}				
			}
		}

		public com.zenmetor.shared.CVector<FriendInfo> getSocialNetworkFriendsInfos() {
			return m_snFriendsInfos;
		}

		/// <summary>
		/// Used to try and get the pic of a friend for the social network the user has logged into
		/// </summary>
		/// <param name="uid">the facebook id of the user we're trying to get its pic</param>
		/// <param name="type">the size of the pic we're trying to upload</param>
		/// <returns>True if we are trying to load from the social network, false if we won't be able to load</returns>
		public virtual bool requestFriendPicWithID(com.zenmetor.shared.CStrWChar uid, com.zenmetor.shared.CStrWChar type) {
			return false;
		}

		/// <summary>
		/// get the pic data and sizes of a loaded pic
		/// </summary>
		/// <param name="uid">the user id of the friend whose picture is being checked for</param>
		/// <param name="picData">the data of the buffer of the picture</param>
		/// <param name="picSize">the size of the buffer in byte to save</param>
		/// <returns>True is the picture was found stored</returns>
		public virtual bool getFriendPicWithID(com.zenmetor.shared.CStrWChar uid, out object picData, out uint picSize) {
			picData = null;
			picSize = 0;
			return false;
		}

		/// <summary>
		/// Free the pics associated with different users
		/// </summary>
		/// <param name="uid">the facebook user id of the pic to save, leave as empty to save everything</param>
		public virtual void freeFriendPicWithID(com.zenmetor.shared.CStrWChar uid) {
		}

		/// <summary>
		/// Free the pics associated with different users
		/// </summary>
		public virtual void freeAllFriendPics() {
		}

		/// <param name="success">if activation and login is complete succesfully</param>
		public virtual void finishLoadFriendPic(bool success) {
			CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();

			// Handle the response
			user.CNGSHandleFriendPicUpdate( success, (int)m_socialNetworkType );
		}
	}
}
