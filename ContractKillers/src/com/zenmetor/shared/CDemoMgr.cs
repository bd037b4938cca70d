using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace com.zenmetor.shared
{
    /// <summary>
    /// The demo (trial) copy of the game. Whether this copy is a demo is the store's answer
    /// (Guide.IsTrialMode), read at the app's start and again when a gamer signs in. A demo is
    /// limited to a number of plays, counted in the app's settings; the upgrade opens the store's
    /// page of the game.
    /// </summary>
    public class CDemoMgr
    {
        public const int DEMO_PLAY_LIMIT = 3;

        private static CDemoMgr s_instance;

        private bool m_isDemo;

        public static CDemoMgr GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CDemoMgr();
            }
            return s_instance;
        }

        public void Read()
        {
            m_isDemo = Guide.IsTrialMode;
        }

        public bool IsDemo()
        {
            return m_isDemo;
        }

        public int GetPlayLimit()
        {
            return DEMO_PLAY_LIMIT;
        }

        /// <summary>
        /// The demo notice of the string resources, with :demoplays: and :play: for the caller to fill.
        /// </summary>
        public string GetInfoText()
        {
            string text = "";
            CResource res;
            CApp.GetResourceManager().CreateResource("IDS_DEMO_INFO", out res);
            if (res != null)
            {
                text = (string)res.GetData();
                CApp.GetResourceManager().ReleaseResource(ref res);
            }
            return text;
        }

        /// <summary>
        /// Counts one more demo play.
        /// </summary>
        public void StartPlay()
        {
            App.Settings().SetDemoPlays((int)App.Settings().DemoPlays() + 1);
        }

        public void LaunchUpgrade()
        {
            MarketplaceDetailTask task = new MarketplaceDetailTask();
            task.ContentType = MarketplaceContentType.Applications;
            task.Show();
        }
    }
}
