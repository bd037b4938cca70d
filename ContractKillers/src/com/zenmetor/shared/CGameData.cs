namespace com.zenmetor.shared
{
    /// <summary>
    /// Game-wide values the screens hand to each other: the last score, the bank the root node
    /// preloads into, and whether the options menu is open.
    /// </summary>
    public class CGameData
    {
        private static CGameData s_instance;

        private int m_score;
        private CResBank m_preloadBank;
        private bool m_optionsActive;

        public static CGameData GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CGameData();
            }
            return s_instance;
        }

        public void SetScore(int score)
        {
            m_score = score;
        }

        public void SetPreloadBank(CResBank bank)
        {
            m_preloadBank = bank;
        }

        public void SetOptionsActive(bool active)
        {
            m_optionsActive = active;
        }
    }
}
