/*
 * Links the game to Xbox Live through XNA gamer services and a web service. A lazily created
 * singleton reads the services URL from XboxLIVESettings.xml and subscribes to sign-in, and each
 * sign-in fetches achievements and merges them with the game's locally unlocked ones. Login and
 * GetFriends send HTTP GETs signed with a partner token, and GetResponseCallback returns the
 * response text through a shared RequestState and runs the matching parse step on the dispatcher.
 * Login must succeed before GetFriends, because the friends URL uses the xuid that Login stores.
 * Achievements are awarded one at a time and extra keys are queued, while leaderboard reads report
 * through LeaderboardRetrieved and a GameUpdateRequiredException raises an update prompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Phone.Tasks;

using com.zenmetor.shared;

class XNAConnect
{
    /// <summary>
    /// Set once from the ServicesURL setting. Request paths such as "users/me/id" are appended
    /// directly, so the stored value must end with its own separator.
    /// </summary>
    private string urlServices = null;

    /// <summary>
    /// Stored in friends under the friend's xuid. gamer stays null when the gamertag lookup failed,
    /// and profile is fetched on first use by GetFriendPic.
    /// </summary>
    private class FriendData
    {
        public Gamer gamer;
        public GamerProfile profile;
        public string gamertag;
    }

    /// <summary>
    /// Rebuilt by GetAchievementsCompleted on every successful fetch.
    /// </summary>
    public List<AchievementItem> Achievements { get; protected set; }

    public delegate void AchievementsChangedEvent();
    public static event AchievementsChangedEvent AchievementsChanged;

    public delegate void LeaderboardRetrievedEvent(List<LeaderboardItem> items);
    /// <summary>
    /// Receives the ranked entries, or null when the read could not start or failed.
    /// </summary>
    public static event LeaderboardRetrievedEvent LeaderboardRetrieved;

    /// <summary>
    /// Static, so the settings load and the SignedIn subscription happen once per process even if
    /// InitialiseGamerServices is called again.
    /// </summary>
    private static bool m_isInitialised = false;

    protected static XNAConnect _instance = null;
    public static XNAConnect Instance
    {
        get
        {
            return _instance ?? (_instance = new XNAConnect());
        }
    }

    /// <summary>
    /// Keyed by xuid. gamerUIDs and gamerTags are parallel lists, in the same order, that are
    /// handed to the friends callback, and gamerData holds the player's own xuid and gamertag once
    /// Login succeeds.
    /// </summary>
    private Dictionary<string, FriendData>  friends = new Dictionary<string, FriendData>();
    private List<string>                    gamerUIDs = new List<string>();
    private List<string>                    gamerTags = new List<string>();
    private UserData                        gamerData = new UserData();

    // Leaderboard ID constants

    public static readonly LeaderboardIdentity IdentityXP      = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime,       0);
    /// <summary>
    /// All five identities use the lifetime best-score key and differ only in the second argument,
    /// 0 to 4, which selects the board.
    /// </summary>
    public static readonly LeaderboardIdentity IdentityHeadShots = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime,       1);
    public static readonly LeaderboardIdentity IdentityTotalKills    = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime,    2);
    public static readonly LeaderboardIdentity IdentityContractsCompleted = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime,    3);
    public static readonly LeaderboardIdentity IdentityTotalCaptured = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime,    4);

    //--------------------------------------------------------------
    protected XNAConnect()
    {
        InitialiseGamerServices();
    }

    //--------------------------------------------------------------
    public void InitialiseGamerServices()
    {
        if (m_isInitialised == false)
        {
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(GamerSignedInCallback);

            // While this stays true, an achievements fetch queues achievements unlocked locally
            // but unearned on Live so they get awarded.
            m_syncronizeAchievements = true;
            m_pendingAchievements = new List<string>();
            Achievements = new List<AchievementItem>();
            m_isInitialised = true;

            Dictionary<string, string> settings = new Dictionary<string, string>();
            XElement root = XElement.Load(@"XboxLIVESettings.xml");

            // Each Item needs both a Key and a Value child or reading .Value throws. A repeated
            // key makes Add throw, and a missing ServicesURL entry makes the lookup below throw.
            var settingElements = from element in root.Descendants("Item") select new KeyValuePair<String, String>( element.Element("Key").Value, element.Element("Value").Value );
            foreach (KeyValuePair<String, String> s in settingElements)
            {
                settings.Add(s.Key, s.Value);
            }

            urlServices = settings["ServicesURL"];
        }
    }

    //--------------------------------------------------------------
    private static void GamerSignedInCallback(Object sender, SignedInEventArgs args)
    {
        // The stored gamer changes only for a Live sign-in, but the achievements fetch and the
        // trial check run on every sign-in.
        if (args.Gamer.IsSignedInToLive)
        {
            gamer = args.Gamer;
        }
      GetAchievementsAsync();
      ((CGameApplet)CApplet.GetInstance()).CheckTrialMode();
    }

    //--------------------------------------------------------------
    public static SignedInGamer getGamer()
    {
        return gamer;
    }

    //--------------------------------------------------------------
    public bool loggedIn()
    {
      // True only when the applet has Live enabled and the gamer stored at sign-in is still signed
      // in to Live.
      return (CApplet.GetInstance().isLiveEnabled && getGamer() != null && getGamer().IsSignedInToLive);
    }

    //--------------------------------------------------------------
    private string playerGamertag()
    {
        string tag = gamerData.gamertag;
        return tag;
    }

    //--------------------------------------------------------------
    private string playerGamerUID()
    {
        string id = gamerData.uid;
        return id;
    }

    //--------------------------------------------------------------
    public String GetUID()
    {
        return playerGamerUID();
    }
    
    //--------------------------------------------------------------
    public String GetUserName()
    {
        return playerGamertag();
    }


    //--------------------------------------------------------------
    public delegate void LoadFriendsCallBack(int len, 
            List<string> uid, List<string> userName);

    private LoadFriendsCallBack mCallBack = null;

    public void GetFriends(LoadFriendsCallBack callBack)
    {
        GetFriendsFromXboxLive(callBack);
    }

    //--------------------------------------------------------------
    public String GetUsertagFromUid(String uid)
    {
        // Resolves the player's own xuid first, then a known friend, and gives an empty string for
        // any other id.
        if ( uid == GetUID() )
        {
            return GetUserName();
        }
        else if ( friends.ContainsKey(uid) )
        {
            return friends[uid].gamertag;
        }
        return "";
    }
    
    //--------------------------------------------------------------
    public Texture2D GetFriendPic(String gamerUID)
    {
        // The profile is cached on FriendData after the first fetch, but a new texture is built
        // from the picture stream on every call. An unknown id, or a friend with neither gamer nor
        // profile, gives null.
        if ( friends.ContainsKey(gamerUID) )
        {
            FriendData data = friends[gamerUID];
            if ( data.profile == null && data.gamer != null ) { data.profile = data.gamer.GetProfile(); }
            if ( data.profile == null ) { return null; }

            return Texture2D.FromStream(CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice, 
                        data.profile.GetGamerPicture());
        }
        return null;
    }

    //--------------------------------------------------------------
    private String GetToken()
    {
        // The token is wrapped in a root element so it parses as one XML document. The single
        // EncryptedData element, written without formatting, becomes the token, and Single throws
        // unless exactly one such element exists.
        string partnerTokenString = Gamer.GetPartnerToken("http://xboxlive.com/");

        string token = "<root>" + partnerTokenString + "</root>";
        XDocument doc = XDocument.Parse(token);
        var partner = from element in doc.Descendants() where element.Name.LocalName == "EncryptedData" select element;
        return partner.Single().ToString(SaveOptions.DisableFormatting);
    }

      //--------------------------------------------------------------
      // For some reason this really didn't want to do webrequests without a background thread
      // So using callbacks here to get around that
    public delegate void WebRequestCallBack();
    /// <summary>
    /// mRequest and mRequestState are replaced by each Login or GetFriends call. The parse steps
    /// read mRequestState, so the two requests must not overlap.
    /// </summary>
    private HttpWebRequest mRequest = null;
    private class RequestState
    {
        public HttpWebRequest request;
        public string resultsData;
        public WebRequestCallBack callBack;
    }
    private RequestState mRequestState = null;

    private class UserData
    {
        public String uid;
        public String gamertag;
    }

    //--------------------------------------------------------------
    public delegate void LoginCallBack(Boolean success);

    private LoginCallBack mLoginCallBack = null;

    //--------------------------------------------------------------
    public void Login(LoginCallBack callBack)
    {
        // Stored before the checks because GotGamerUID reports through this field once the
        // response arrives.
        mLoginCallBack = callBack;

        // When the player is not signed in, or an update is pending, the identity is cleared and
        // failure is reported at once without a request.
        if (!loggedIn() || CApplet.GetInstance().m_updateAvailable)
        {
            gamerData.uid = "";
            gamerData.gamertag = "";
            mLoginCallBack(false);
            return;
        }

        String token = GetToken();
        if (token.Length == 0)
        {
            gamerData.uid = "";
            gamerData.gamertag = "";
            mLoginCallBack(false);
            return;
        }

        // Asks the service for the player's own id, with the token in an XBL2.0 Authorization
        // header and contract version 1.
        mRequest = (HttpWebRequest)WebRequest.Create(urlServices + "users/me/id");
        mRequest.Method = "GET";
        mRequest.Headers["Authorization"] = "XBL2.0 x="+token;
        mRequest.Headers["x-xbl-contract-version"] = "1";
        
        mRequestState = new RequestState();
        mRequestState.request = mRequest;
        mRequestState.callBack = new WebRequestCallBack(GotGamerUID);
        
        // The response completes on a background thread in GetResponseCallback, which then runs
        // GotGamerUID on the dispatcher.
        mRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), mRequestState);
    }

    //--------------------------------------------------------------
    private void GotGamerUID()
    {
        // Captures the digits after "xuid": and the quoted text after a later "gamertag":. For
        // example, {"xuid":123,"gamertag":"Abc"} gives uid "123" and tag "Abc". An empty response
        // after a failed request does not match, so the callback gets false and gamerData keeps
        // its old values.
        Regex r = new Regex("\\\"xuid\\\":(\\d+).*\\\"gamertag\\\":\"([^\"]+)");
        Match m = r.Match(mRequestState.resultsData);
        if (m.Success)
        {
            gamerData.uid = m.Groups[1].Value;
            gamerData.gamertag = m.Groups[2].Value;
        }

        mLoginCallBack(m.Success);
    }

    //--------------------------------------------------------------
    void GetFriendsFromXboxLive(LoadFriendsCallBack callBack)
    {
        mCallBack = callBack;

        String token = GetToken();
        // Builds the path from the xuid stored by Login, so it needs a successful Login first.
        mRequest = (HttpWebRequest)WebRequest.Create(urlServices+"users/xuid("+ gamerData.uid +")/people/friends");
        mRequest.Method = "GET";
        mRequest.Headers["Authorization"] = "XBL2.0 x="+token;
        mRequest.Headers["x-xbl-contract-version"] = "1";
        
        mRequestState = new RequestState();
        mRequestState.request = mRequest;
        mRequestState.callBack = new WebRequestCallBack(GotFriends);
        
        mRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), mRequestState);
    }

    //--------------------------------------------------------------
    private void GotFriends()
    {
        // Cleared up front, so a failed or empty response still calls back with a count of zero.
        friends.Clear();
        gamerUIDs.Clear();
        gamerTags.Clear();

        // Takes the text between "friends":[ and the first ]. Each {...} below ends at the first
        // }, so friend objects are read correctly only if they contain no nested objects.
        Regex r = new Regex(".*\\\"friends\\\":\\[([^\\]]*)");
        Match matchFriends = r.Match(mRequestState.resultsData);
        if (matchFriends.Success)
        {
            String friendsList = matchFriends.Groups[1].Value;

            Regex friendMatcher = new Regex("{(?<friend>[^}]*)}");
            MatchCollection matchCollection = friendMatcher.Matches(friendsList);
            for (int i = 0; i < matchCollection.Count; i++)
            {
                String friendData = matchCollection[i].Groups["friend"].Value;
                
                // Friend objects lacking an xuid followed by a gamertag are skipped entirely.
                Regex r3 = new Regex("\\\"xuid\\\":(\\d+).*\\\"gamertag\\\":\"([^\"]+)");
                Match m3 = r3.Match(friendData);
                if (m3.Success)
                {
                    String uid = m3.Groups[1].Value;
                    String gamertag = m3.Groups[2].Value;

                    gamerUIDs.Add(uid);
                    gamerTags.Add(gamertag);

                    FriendData data = new FriendData();
                    try
                    {
                       // Any lookup failure leaves gamer null, so GetFriendPic returns null for
                       // that friend.
                       data.gamer = Microsoft.Xna.Framework.GamerServices.Gamer.GetFromGamertag(gamertag);
                    }
                    catch (Exception e)
                    {
                        data.gamer = null;
                    }

                    data.gamertag = gamertag;
                    // A repeated xuid overwrites its dictionary entry, but both copies stay in
                    // gamerUIDs and gamerTags.
                    friends[uid] = data;
                }
            }
        }
        
        mCallBack(gamerUIDs.Count, gamerUIDs, gamerTags);
    }

    //--------------------------------------------------------------
    private void GetResponseCallback(IAsyncResult result)
    {
        // Reads the state passed with the request rather than the field. A network error, an error
        // status (which EndGetResponse raises as an exception) or a read failure leaves an empty
        // string, so the parse step still runs and reports failure.
        RequestState rs = (RequestState)result.AsyncState;
        try
        {
            HttpWebRequest req = rs.request;
            HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(result);

            Stream data = resp.GetResponseStream();
            StreamReader reader = new StreamReader(data);

            string resultsData = reader.ReadToEnd();
            reader.Close();

            rs.resultsData = resultsData;
        }
        catch (Exception e)
        {
            rs.resultsData = "";
        }

        // The parse callbacks reach the game, so they run on the game's thread.
        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => rs.callBack());
    }

    //==================================================================================

    public static bool m_promptIsShowing = false;
    /// <summary>
    /// m_isBusy is true while an award request is outstanding. m_achievementCollection is the last
    /// fetched set, used to skip awards already earned, and m_pendingAchievements is a first-in,
    /// first-out queue of keys waiting to be awarded.
    /// </summary>
    static bool m_isBusy;
    static bool m_syncronizeAchievements;
    /// <summary>
    /// Set only by GamerSignedInCallback. The achievement and leaderboard calls below use
    /// SignedInGamers[PlayerIndex.One] instead.
    /// </summary>
    static SignedInGamer gamer;
    static AchievementCollection m_achievementCollection;
    static List<string> m_pendingAchievements;
    
    //--------------------------------------------------------------
    public static void GetAchievementsAsync()
    {
        try
        {
                // On completion, GetAchievementsCompleted rebuilds Achievements. Errors other than
                // update-required are dropped and raise no event.
                Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One].BeginGetAchievements(new AsyncCallback(GetAchievementsCompleted), null);
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch (Exception e)
        {
        }
    }

    //--------------------------------------------------------------
    public static void AwardAchievement(string key)
    {
        // A key already earned in the cached collection is ignored. When idle, the award starts at
        // once and returns, and when busy or with nobody signed in the key is queued once. For
        // example, A starts, B arriving during A is queued, A's completion starts B, and B's
        // completion with an empty queue refreshes the achievements.
        if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0)
        {
            if (m_achievementCollection != null && m_achievementCollection[key].IsEarned)
                return;

            if (!m_isBusy)
            {
                m_isBusy = true;
                SignedInGamer g = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
                try
                {
                    g.BeginAwardAchievement(key, new AsyncCallback(AwardAchievementCompleted), key);
                }
                catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
                {
                    PromptForUpdate();
                }
                catch (Exception e)
                {
                }
                return;
            }
        }
        if (!m_pendingAchievements.Contains(key))
            m_pendingAchievements.Add(key);
    }

    //--------------------------------------------------------------
    private static void AwardPendingAchievement()
    {
        if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0 && m_pendingAchievements.Count() > 0)
        {
            // The oldest key is removed before its award starts, so it is not sent twice.
            string key = m_pendingAchievements[0];
            m_pendingAchievements.RemoveAt(0);
            SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
            try
            {
                gamer.BeginAwardAchievement(key, new AsyncCallback(AwardAchievementCompleted), key);
            }
            catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
            {
                PromptForUpdate();
            }
            catch (Exception e)
            {
            }
            m_isBusy = true;
        }
    }

    //--------------------------------------------------------------
    private static void AwardAchievementCompleted(IAsyncResult ar)
    {
        try
        {
            // Cleared before ending the request, so new awards are not blocked while the chain
            // continues.
            m_isBusy = false;
            SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
            gamer.EndAwardAchievement(ar);
            // Either starts the next queued award or, once the queue is empty, refetches so that
            // IsEarned and Achievements reflect the new awards.
            if (m_pendingAchievements.Count() > 0)
                AwardPendingAchievement();
            else
                GetAchievementsAsync();
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch (Exception e)
        {
        }
    }

    //--------------------------------------------------------------
    public static void GetLeaderboardAsync(LeaderboardIdentity id, int pageSize)
    {
        try
        {
            // Starts a read only when Live is enabled and a gamer is signed in. Otherwise, and
            // after an update-required or other exception, listeners receive null.
            if (((CGameApplet)CApplet.GetInstance()).isLiveEnabled && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0)
            {
                SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
                LeaderboardReader.BeginRead(id, gamer, pageSize, new AsyncCallback(GetLeaderboardCompleted), null);
                return;
            }
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch (Exception e)
        {
        }
        if (LeaderboardRetrieved != null)
            LeaderboardRetrieved(null);
    }

    //--------------------------------------------------------------
    private static void GetLeaderboardCompleted(IAsyncResult result)
    {
        try
        {
            LeaderboardReader reader = LeaderboardReader.EndRead(result);
            List<LeaderboardItem> items = new List<LeaderboardItem>();
            // Ranks are 1-based positions within the returned page, so the third entry gets Rank
            // 3.
            int x = 1;
            foreach (LeaderboardEntry e in reader.Entries)
            {
                LeaderboardItem item = new LeaderboardItem(e);
                item.Rank = x;
                items.Add(item);
                x++;
            }
            if (LeaderboardRetrieved != null)
                LeaderboardRetrieved(items);
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch (Exception e)
        {
            // An update-required failure here shows the prompt instead and raises no event.
            if (LeaderboardRetrieved != null)
                LeaderboardRetrieved(null);
        }
    }

    //--------------------------------------------------------------
    private static void GetAchievementsCompleted(IAsyncResult ar)
    {
        try
        {
            m_achievementCollection = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One].EndGetAchievements(ar);
            XNAConnect.Instance.Achievements.Clear();
            foreach (Achievement a in m_achievementCollection)
            {
                AchievementItem item = new AchievementItem(a);
                // An achievement unearned on Live but unlocked locally is marked ForceEarned and
                // moved to the front. Inserting at index 0 leaves these in reverse of the
                // collection order.
                if (!a.IsEarned && CAchievements.GetInstance().isUnlocked(a.Key))
                {
                    item.ForceEarned = true;
                    if (m_syncronizeAchievements)
                        m_pendingAchievements.Add(a.Key);
                    Instance.Achievements.Insert(0, item);
                }
                else
                {
                    Instance.Achievements.Add(item);
                }
            }
            // The flag is cleared only when something was queued, so syncing happens once, and a
            // fetch that queues nothing leaves it on for later fetches.
            if (m_syncronizeAchievements && m_pendingAchievements.Count() > 0)
            {
                m_syncronizeAchievements = false;
                XNAConnect.AwardPendingAchievement();
            }
            if (AchievementsChanged!=null)
              AchievementsChanged();
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch (Exception e)
        {
        }
    }

    //--------------------------------------------------------------
    public static void SendToLeaderboard(LeaderboardItem item)
    {
        try
        {
            if (((CGameApplet)CApplet.GetInstance()).isLiveEnabled == true && Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0)
            {
                SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
                // Writes through the signed-in gamer's LeaderboardWriter, and any failure other
                // than update-required is silently ignored.
                item.WriteEntry(gamer.LeaderboardWriter);
            }
        }
        catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException)
        {
            PromptForUpdate();
        }
        catch
        {
        }
    }

    //--------------------------------------------------------------
    public static void PromptForUpdate()
    {
        // Only one prompt at a time. The gamer services component is disabled while the prompt is
        // up.
        if (m_promptIsShowing || Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            return;
        CApplet.GetInstance().m_gamerServicesComponent.Enabled = false;
        m_promptIsShowing = true;

        List<string> captions = new List<string>();
        // Button order is No then Yes, and focus index 1 selects Yes by default.
        captions.Add(Window.ResString("IDS_NO"));
        captions.Add(Window.ResString("IDS_YES"));

        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(Window.ResString("IDS_FORCE_UPDATE_CAPTION"), Window.ResString("IDS_UPDATE_REQUIRED"), captions, 1, MessageBoxIcon.Alert, new AsyncCallback(MessageBoxFinished), null);
    }

    //--------------------------------------------------------------
    protected static void MessageBoxFinished(IAsyncResult result)
    {
        // The result is null when the box is dismissed without a button.
        int? retVal = Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox(result);
        if (retVal.HasValue)
        {
            switch (retVal.Value)
            {
                // Yes waits until the Guide closes and then opens the Marketplace application
                // details page.
                case 1:
                    {
                        while (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible) ;
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                        marketplaceDetailTask.Show();
                    }
                    break;
            }
        }
        // Every outcome clears these flags, so Login can proceed again and a later update failure
        // can prompt again.
        CApplet.GetInstance().m_updateAvailable = false;
        m_promptIsShowing = false;
    }

    //--------------------------------------------------------------
}
