/*
 * Describes one squad read from config: a name and the list of minion person-type names it
 * contains. After parsing, CalcDPM totals the damage of each minion's weapon, looked up through
 * the person type manager, and GetMiniomName picks one minion name at random.
 */
using System;
using System.Linq;
using com.zenmetor.shared;

public class CSquadType 
{
    /// <summary>
    /// The defaults are set before Parse because Parse ends with CalcDPM, which overwrites m_dpm;
    /// the difficulty coefficient stays 1 until SetRelativeDifficultyCoeff changes it.
    /// </summary>
    public CSquadType (XDictionary pNode)
    {
        m_dpm = 0.0f;
        m_relativeDifficultyCoeff = 1.0f;

        Parse(pNode);
    }

    public void Dispose()
    {
    }

    public int GetMinionCount()
    {
        return m_minion.Size();
    }

    public XString GetName()
    {
        return m_name;
    }

    /// <summary>
    /// Requires at least one minion; the random index spans 0 to count minus one.
    /// </summary>
    public XString GetMiniomName()
    {
        int cntMinion = m_minion.Size();
        GlobalFunctions.ASSERT(cntMinion > 0, "There is none minion");
        int rndIndex = CRandGen.GetInstance().GetRandRange(0, cntMinion - 1);
        if (!GlobalFunctions.CHECK(rndIndex >= 0 && rndIndex < cntMinion, "Random works wrong"))
        {
            MathLib.Clamp<int>(rndIndex, 0, cntMinion - 1);
        }
        return m_minion.ElementAt(rndIndex);
    }

    public XString GetMiniomNameByIndex(int index)
    {
        GlobalFunctions.ASSERT(index >= 0 && index < m_minion.Size(), "Wrong index");
        return m_minion.ElementAt(index);
    }

    public static XString GetDummyMinonName()
    {
        return "";
    }

    public float GetDPM()
    {
        return m_dpm; 
    }

    public void SetRelativeDifficultyCoeff(float coeff)
    {
        m_relativeDifficultyCoeff = coeff;
    }

    public float GetRelativeDifficultyCoeff()
    {
        return m_relativeDifficultyCoeff;
    }

    /// <summary>
    /// Sums rather than averages: minions whose weapons deal 10 and 15 give an m_dpm of 25, and a
    /// name listed twice counts twice. Each minion name must resolve in the person type manager.
    /// </summary>
    public void CalcDPM()
    {
        m_dpm = 0.0f;

        int cntMinion = m_minion.Size();

        for (int minionIter = 0; minionIter < cntMinion; ++minionIter)
        {
            DRADARIA_PersonType pPersonType = App.PersonTypeManager().GetType(m_minion[minionIter]);
            CEnemyWeaponType pWeapon = pPersonType.GetWeapon();
            float fDamage = pWeapon.GetDamage();
            m_dpm += fDamage;
        }
    }


    /// Private functions
    private void Parse(XDictionary pNode)
    {
        GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");

        // Name
        m_name = CXmlHelper.GetAttributeValue(pNode, "name");

        ParseMinion(pNode);

        CalcDPM();
    }

    private void ParseMinion(XDictionary pNode)
    {
        int cntMinion = pNode.ItemCount("minion");

        for (int cntItem = 0; cntItem < cntMinion; cntItem++)
        {
            XDictionary pMinionNode = pNode.GetListItem("minion", cntItem);
            XString name = CXmlHelper.GetAttributeValue(pMinionNode, "name");
            m_minion.AddElement(name);
        }
    }

    private float   m_dpm;
    private float   m_relativeDifficultyCoeff;

    private XString                 m_name      = new XString();
    /// <summary>
    /// Minion names in config order, with duplicates kept.
    /// </summary>
    private CVector<XString>        m_minion    = new CVector<XString>();
};
