using System;
using com.zenmetor.shared;

public class CProgressSystem
{
    public enum EGameEvent
    {
        GAME_EVENT_ENEMY_KILLED = 0,
        GAME_EVENT_ENEMY_TRANUILLIZED,
        GAME_EVENT_ENEMY_ESCAPED,
        GAME_EVENT_MISSION_COMPLETED,
        GAME_EVENT_FRIEND_ATTACK_SURVIVED,

        GAME_EVENT_COUNT
    };

    static internal string PROGRESS_FILENAME = "res/common/configs/progress.xml";

    private const uint EV_MULTIPLE_BONUS = 2900075560u;
    private const uint EV_LEVEL_UP = 1789304786u;

    private class SLevelInfo
    {
        public int xp;
        public int energy;
        public int civilianCount;
        public float dmgCoeff;

        public SLevelInfo()
        {
            xp = 0;
            energy = 0;
            civilianCount = 0;
        }
    };

    public CProgressSystem()
    {
        XDictionary node = DataLoader.Instance.LoadDictFromTextFile(PROGRESS_FILENAME, "progress");
        GlobalFunctions.ASSERT(node != null, "Can't load Person's data file");
        XDictionary levelsNode = node;
        GlobalFunctions.ASSERT(levelsNode != null, "No one person node was found in xml-file");
        ParseLevels(levelsNode);

        m_diffRnd = 0.5f;
    }

    /// <summary>
    /// Функция для регистрации игровых событий, которые приводят к начислению опыта игроку.
    /// </summary>
    /// <param name="gameEvent">Тип события.</param>
    /// <param name="basicGainedXP">Базовое кол-во опыта, получаемое без учета каких
    ///        то влияющих факторов.</param>
    public void RegisterGameEvent(EGameEvent gameEvent, int basicGainedXP, int p0 = -1)
    {
        GlobalFunctions.ASSERT((int)gameEvent >= 0 && gameEvent < EGameEvent.GAME_EVENT_COUNT, "Wrong game event");

        switch(gameEvent)
        {
        case EGameEvent.GAME_EVENT_ENEMY_KILLED:
            {
                bool headshot = p0 == 1;
                OnUnitKilled(basicGainedXP, headshot);
            }
            break;
        case EGameEvent.GAME_EVENT_ENEMY_TRANUILLIZED:
            {
                bool headshot = p0 == 1;
                OnUnitTranquillized(basicGainedXP, headshot);
            }
            break;
        case EGameEvent.GAME_EVENT_ENEMY_ESCAPED:
            {
                OnUnitEscaped();
            }
            break;
        case EGameEvent.GAME_EVENT_MISSION_COMPLETED:
            {
                OnMissionCompleted(basicGainedXP);
            }
            break;
        case EGameEvent.GAME_EVENT_FRIEND_ATTACK_SURVIVED:
            {
                OnFrinedAttackSurvived(basicGainedXP);
            }
            break;

        default:
            GlobalFunctions.ASSERT(false, "Unknown game event type");
            break;
        }
    }

    /// <summary>
    /// Max XP player can obtain for particular level
    /// </summary>
    /// <param name="level">Level index, beginnig from zero</param>
    /// <returns>Max XP value assosiated with specified level</returns>
    public int GetMaxXPForLevel(int level)
    {
        // Unlike GetMaxEnergyForLevel, the level argument here is 1-based against the table: level
        // N reads entry N-1, so level 0 is rejected and yields 0.
        if (!GlobalFunctions.CHECK((level > 0) && (level - 1 < m_levelProgress.Size()), "Wrong level"))
            return 0;

        return m_levelProgress.ElementAt(level - 1).xp;
    }

    /// <summary>
    /// Max XP value obtainable in game.
    /// </summary>
    /// <returns>Max XP value obtainable in game.</returns>
    public int GetMaxXP()
    {
        if (!GlobalFunctions.CHECK((m_levelProgress.Size() > 0), "Player progress has'n any levels"))
            return 0;

        // Passes Size()-1, which this method maps to entry Size()-2, so the result is the XP of
        // the second-to-last table entry, not the last.
        return GetMaxXPForLevel(m_levelProgress.Size() - 1);
    }

    /// <summary>
    /// Max energy player can have for particular level
    /// </summary>
    /// <param name="level">Level index, beginnig from zero</param>
    /// <returns>Max energy value assosiated with specified level</returns>
    public int GetMaxEnergyForLevel(int level)
    {
        if (!GlobalFunctions.CHECK((level >= 0) && (level < m_levelProgress.Size()), "Wrong level"))
            return 0;

        return m_levelProgress.ElementAt(level).energy;
    }

    /// <summary>
    /// Max energy value obtainable in game.
    /// </summary>
    /// <returns>Max energy value obtainable in game.</returns>
    public int GetMaxEnergy()
    {
        if (!GlobalFunctions.CHECK((m_levelProgress.Size() > 0), "Player progress has'n any levels"))
            return 0;

        return GetMaxEnergyForLevel(m_levelProgress.Size() - 1);
    }

    /// <summary>
    /// The max. limit of the player's level
    /// </summary>
    /// <returns>Max player level</returns>
    public int GetMaxLevel()
    {
        return m_levelProgress.Size() - 1;
    }

    /// <summary>
    /// Calculate the player's level
    /// </summary>
    /// <param name="xp">Player's XP value</param>
    /// <returns>Корректное значение функции больше нуля. Если параметр неверен, то возвращается 0.</returns>
    public int GetLevel(int xp)
    {
        // Zero or negative XP maps to level 0 without scanning the table.
        if (xp <= 0)
            return 0;

        // Returns the first index whose XP threshold is still above xp. With thresholds 0,100,250,
        // xp=150 gives 2 and xp=99 gives 1.
        for (int i = 0; i < m_levelProgress.Size(); ++i)
        {
            if (xp < m_levelProgress.ElementAt(i).xp)
                return i;
        }

        // XP at or past every threshold is clamped to the last index, which equals GetMaxLevel().
        return m_levelProgress.Size() - 1;
    }

    /// <summary>
    /// Number of civilians for the given level
    /// </summary>
    /// <param name="level">Level index, beginnig from zero</param>
    public int GetCivilianCount(int level)
    {
        if (!GlobalFunctions.CHECK((level >= 0) && (level < m_levelProgress.Size()), "Wrong levle value"))
            return 0;

        return m_levelProgress.ElementAt(level).civilianCount;
    }

    // Установить случайное значение m_diffCoef. Нужно для того, чтобы при каждом новом
    // запуске приложения получать разную функцию для вычисления точности.
    public void SetDiffRandomizer(float diffRnd)
    {
        m_diffRnd = diffRnd;
    }

    // генерит рандомное значение
    public float GetRandValue()
    {
        // Dividing by Int32.MaxValue maps the draw to about 0..1. The int goes through float, so
        // it loses precision near the top of the range.
        float rndValue = CRandGen.GetInstance().GetRandRange(0, Int32.MaxValue);
        float maxRndValue = (float)Int32.MaxValue;

        float result = rndValue / maxRndValue;
        return result;
    }

    /// <summary>
    /// Общая формула для определения коэффициента увеличения статистических характеристик персонажа.
    /// </summary>
    /// <param name="pType">Тип характеристик, которые необходимо увеличить (например, speed или accuracy).</param>
    /// <returns>Корректный коэффициент.</returns>
    public float GetCommonFormulaCoef(DRADARIA_PersonType pType)
    {
        if (!GlobalFunctions.CHECK((pType != null), "Invalid DRADARIA_PersonType pointer"))
            return 0.0f;

        float levelCoef = GetLevelCoef(false);

        int board = (int)DRADARIA_Player.GetInstance().GetLvl();

        int rndRange = App.DGH().GetGameConfig().GetIntegerValueByToken("RND_RANGE", true);
        // The spread runs from board-RND_RANGE at m_diffRnd=0 to board+RND_RANGE at m_diffRnd=1.
        // Example: level 5, RND_RANGE 2, m_diffRnd 0.5 gives 5-2+2 = 5.
        int commonItter = (int)(board - rndRange + rndRange * 2 * m_diffRnd);
        // Keeps the multiplier at least 1, so the coefficient never drops below 1+levelCoef.
        if (commonItter < 1)
            commonItter = 1;
        float coef = 1 + (levelCoef * commonItter);

        return coef;
    }

    public float GetDmgCoeff()
    {
        int lvl = DRADARIA_Player.GetInstance().GetLvl();
        // Indexes the table directly by the player level with no range check, so the level must be
        // below m_levelProgress.Size().
        return m_levelProgress.ElementAt(lvl).dmgCoeff;
    }

    /// <summary>
    /// Случайный коэффициент уровня в диапазоне уровней
    /// [уровень игрока - RND_RANGE; уровень игрока + RND_RANGE].
    /// </summary>
    /// <param name="useTwoCoefs">Использовать LEVEL_COEF_02 для уровня 6 и выше.</param>
    /// <returns>Коэффициент.</returns>
    public float GetLevelForkFormulaCoef(bool useTwoCoefs = false)
    {
        float levelCoef = GetLevelCoef(useTwoCoefs);

        int rndRange = App.DGH().GetGameConfig().GetIntegerValueByToken("RND_RANGE", true);
        int level = (int)DRADARIA_Player.GetInstance().GetLvl();

        // The names are swapped: minLvlValue holds the upper level and maxLvlValue the lower one.
        // The clamps below pull the lower bound up to 1 and the upper bound down to GetMaxLevel().
        int minLvlValue = level + rndRange;
        int maxLvlValue = level - rndRange;

        if (maxLvlValue < 1)
            maxLvlValue = 1;

        if (minLvlValue > GetMaxLevel())
            minLvlValue = GetMaxLevel();

        // Each level above 1 adds 2*levelCoef. Example: levelCoef 0.1 and bounds 3..7 give
        // 1.4..2.2.
        float maxCoefVal = 1 + 2*levelCoef*(maxLvlValue - 1);
        float minCoefVal = 1 + 2*levelCoef*(minLvlValue - 1);

        //дисперсия попаданий
        float rndValue = GetRandValue();
        // Interpolates linearly from the lower-level coefficient toward the upper one, using a
        // uniform draw in 0..1.
        float coef = maxCoefVal + rndValue * (minCoefVal - maxCoefVal);

        return coef;
    }

    /// <summary>
    /// Вычисление XP, получаемого за убийство данного юнита.
    /// </summary>
    /// <param name="pUnit">Указатель на убитого юнита.</param>
    /// <returns>Полученный за убийство юнита опыт.</returns>
    public static int CalcXpForKilledUnit(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            return 0;

        int basicXP = pUnit.GetBody().GetPersonType().GetBaseXP();

        // Scales base XP by a random coefficient from the level fork, and the cast truncates
        // toward zero.
        int totalXP = (int)((double)basicXP * App.ProgressSystem().GetLevelForkFormulaCoef(false));

        return totalXP;
    }

    // максимальное время флагирования
    public int GetTaggingTimeMS()
    {
        int k = (int)App.DGH().GetGameConfig().GetFloatValueByToken("TIME_TAGGING_LIMIT_MS", true);
        // Player levels appear to start at 1 here, so level 1 gives zero tagging time.
        int levelIdx = DRADARIA_Player.GetInstance().GetLvl() - 1;

        if (!GlobalFunctions.CHECK((m_levelProgress.Size() > 0), "Wrong player level count"))
            return 0;

        // Scales the configured limit by level fraction. Example: k=10000, level 6, 20 table
        // entries gives 5*10000/20 = 2500 ms. Integer division truncates.
        int time = levelIdx * k / m_levelProgress.Size();
        return time;
    }

    /// <summary>
    /// Коэффициент уровня из игровой конфигурации
    /// </summary>
    /// <param name="useTwoCoefs">Использовать LEVEL_COEF_02 для уровня 6 и выше.</param>
    /// <returns></returns>
    public float GetLevelCoef(bool useTwoCoefs)
    {
        int lvl = DRADARIA_Player.GetInstance().GetLvl();

        // LEVEL_COEF_02 applies only when both conditions hold; any other case falls through to
        // LEVEL_COEF_01.
        if (lvl >= 6)
        {
            if (useTwoCoefs)
                return (float)App.DGH().GetGameConfig().GetFloatValueByToken("LEVEL_COEF_02", true);
        }

        return (float)App.DGH().GetGameConfig().GetFloatValueByToken("LEVEL_COEF_01", true);
    }

    private void ParseLevels(XDictionary pNode)
    {
        GlobalFunctions.ASSERT(pNode != null, "Invalid pointer to Xml node");

        int maxLvlCount = CXmlHelper.GetAttributeValue(pNode, "level_count").ToInt();
        // level_count limits which "num" values are accepted. Entries outside 0..level_count-1 are
        // reported and dropped.
        m_levelProgress.EnsureCapacity(maxLvlCount);

        int lvlNodeCount = pNode.ItemCount("level");
        for (int lvlNodeIdx = 0; lvlNodeIdx < lvlNodeCount; ++lvlNodeIdx)
        {
            XDictionary lvlNode = pNode.GetListItem("level", lvlNodeIdx);
            int lvlNum = CXmlHelper.GetAttributeValue(lvlNode, "num").ToInt();
            int xp = CXmlHelper.GetAttributeValue(lvlNode, "xp").ToInt();
            int energy = CXmlHelper.GetAttributeValue(lvlNode, "energy").ToInt();
            int civilianCount = CXmlHelper.GetAttributeValue(lvlNode, "civilianCount").ToInt();
            float dmgCoeff = CXmlHelper.GetAttributeValue(lvlNode, "dmgCoeff").ToFloat();

            if (GlobalFunctions.CHECK((lvlNum >= 0) && (lvlNum < maxLvlCount), "Wrong level number in XML-file"))
            {
                // Entries are inserted at their "num" position, so the file may list levels in any
                // order. Duplicate or sparse numbers depend on how CVector.InsertElementAt shifts
                // elements.
                m_levelProgress.InsertElementAt(new SLevelInfo(), lvlNum);
                m_levelProgress.ElementAt(lvlNum).xp = xp;
                m_levelProgress.ElementAt(lvlNum).energy = energy;
                m_levelProgress.ElementAt(lvlNum).civilianCount = civilianCount;
                m_levelProgress.ElementAt(lvlNum).dmgCoeff = dmgCoeff;
            }
        }

        // Consistency test
        int lastXpValue = -1;
        // Thresholds must be non-decreasing, because GetLevel relies on the first threshold above
        // xp. A decreasing entry is reported, and the last good value is kept for comparison.
        for (int lvlItterator = 0; lvlItterator < m_levelProgress.Size(); ++lvlItterator)
        {
            int lvlXp = m_levelProgress.ElementAt(lvlItterator).xp;
            if (GlobalFunctions.CHECK(lvlXp >= lastXpValue, "Inconsistent XP progress"))
                lastXpValue = lvlXp;
        }
    }

    private void OnUnitKilled(int basicGainedXP, bool headshot)
    {
        // Начисляем очки опыта.
        AddXPForUnit(basicGainedXP, headshot);

        DRADARIA_Player.GetInstance().OnEnemyKilled();
    }

    private void OnUnitTranquillized(int basicGainedXP, bool headshot)
    {
        // Начисляем очки опыта.        
        AddXPForUnit(basicGainedXP, headshot);

        DRADARIA_Player.GetInstance().OnEnemyTranquillized();
    }

    private void OnUnitEscaped()
    {
        DRADARIA_Player.GetInstance().OnEnemyEscaped();
    }

    private void OnMissionCompleted(int basicGainedXP)
    {
    }

    private void OnFrinedAttackSurvived(int basicGainedXP)
    {
    }

    /// <summary>
    /// Бонус на кол-во начисляемого опыта за попадание в голову
    /// </summary>
    /// <param name="basicGainedXP"></param>
    /// <param name="headshot"></param>
    private void AddXPForUnit(int basicGainedXP, bool headshot)
    {
        int xpBonusMultiplier = App.DGH().getCSwerveGame().GetXpMultiplier();
        // A headshot doubles whatever multiplier the game currently reports.
        if (headshot)
            xpBonusMultiplier *= 2;
        // The bonus notification is raised only when the final multiplier exceeds 1.
        if (xpBonusMultiplier > 1)
        {
            WindowApp.HandleTunnelCommand(EV_MULTIPLE_BONUS, xpBonusMultiplier, null, null);  
        }

        int bonusTapMultiplier = App.TrickShotManager().GetMultiplier();
        int weaponXpBonus = App.DGH().GetGamePlayManager().GetActiveWeapon().getBonusXp();

        // Example: base 10, multiplier 2, weapon bonus 5 gives 25 XP. The weapon bonus is not
        // multiplied. bonusTapMultiplier is not used in this total.
        int totalAddingXp = basicGainedXP * xpBonusMultiplier + weaponXpBonus;

        // The level is captured before AddXp so a level-up can be detected by comparing the two
        // values.
        int prevLevel = DRADARIA_Player.GetInstance().GetLvl();
        DRADARIA_Player.GetInstance().AddXp((int)totalAddingXp);        
        if (DRADARIA_Player.GetInstance().GetLvl() - prevLevel > 0)
        {
            WindowApp.HandleTunnelCommand(EV_LEVEL_UP, null, null, null);
        }
        
        App.HuntingInfo().OnReceivedXP(totalAddingXp);
    }

    private float m_diffRnd;  //Определяет текущий разброс в формуле определения точности.
    private CVector<SLevelInfo> m_levelProgress = new CVector<SLevelInfo>();  // Параметры уровней: опыт, энергия, число гражданских, коэффициент урона
}
