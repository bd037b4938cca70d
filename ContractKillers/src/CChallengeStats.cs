/*
 * Keeps lifetime counters for challenges: kills, headshots, one-shot kills, mission streaks, and
 * tallies per weapon, per weapon category and per location. The calls are meant to come in the
 * order RegisterHuntStart, then RegisterKill for each kill, then RegisterHuntEnd. RegisterKill
 * updates per-mission flags and counters, and RegisterHuntEnd turns them into mission totals.
 * RegisterPlayerTakeCover and RegisterPlayerEnterScope clear flags that RegisterHuntStart raised.
 * Save and Load move the lasting totals through a "challenge_stat" element; the per-mission
 * counters, flags and location name are never written and stay in memory only.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

public class CChallengeStats
{
	// --------- CONSTANTS 

	public const float METER_TO_FOOT_COEF = 3.28f;

	// --------- VARIABLES

    private int m_targetsKilled;
    /// <summary>
    /// Kill count per weapon id, raised by one in RegisterKill for each non-civilian kill made with
    /// a weapon.
    /// </summary>
    private HashTable<int, int> m_killsByWeapon = new HashTable<int,int>();
    /// <summary>
    /// Same as m_killsByWeapon, but keyed by the weapon's category cast to int.
    /// </summary>
    private HashTable<int, int> m_killsByWeaponCategory = new HashTable<int, int>();
    /// <summary>
    /// Non-civilian kills since RegisterHuntStart; RegisterHuntEnd compares it with
    /// m_headShotsSinceMissionStart.
    /// </summary>
    private int m_killsSinceMissionStart;

    private int m_headShotsCount;
    /// <summary>
    /// Headshot count per weapon id, raised by one per AddHeadshotsNumber call.
    /// </summary>
    private HashTable<int, int> m_headshotsByWeapon = new HashTable<int,int>();
    /// <summary>
    /// Headshot count per weapon category, raised by one per AddHeadshotsNumber call.
    /// </summary>
    private HashTable<int, int> m_headshotsByWeaponCategory = new HashTable<int, int>();
    private int m_targetKilledWithoutScope;
    private int m_missionsWithoutMedkitsUsed;
    private int m_completedBounties;
    /// <summary>
    /// Completed-mission count keyed by weapon category, not weapon id, as filled by
    /// AddMissionsWithSameWeaponCategory.
    /// </summary>
    private HashTable<int, int> m_missionsCompletedWithWeapon = new HashTable<int, int>();
    /// <summary>
    /// Consecutive headshot kills; a body-shot kill or a civilian kill sets it back to 0.
    /// </summary>
    private int m_headShotsInRow;
    private int m_missionsWithoutTakeCoverInMission;
    private int m_bossKillsWithHeadshotsWOScope;
    private int m_oneShots;
    /// <summary>
    /// Consecutive one-shot kills; any kill without isOneShot sets it to 0.
    /// </summary>
    private int m_oneShotsInRow;
    private int m_missionsWithoutGettingCover;
    private int m_missionsWithoutInjure;
    /// <summary>
    /// Headshots since RegisterHuntStart, counted even when the weapon is null.
    /// </summary>
    private int m_headShotsSinceMissionStart;
    private int m_missionsWithHeadShotsOnly;
    private int m_missionsWithKillsWithoutPlayerTakeCover;
    private int m_killsBeforeTakeCoverInMission;
    private int m_ambushWithoutMisses;
    private int m_missionsCompletedInRow;
    private int m_noScopeBossHeadshotsWhileEscaping;
    private int m_missionsCompletedFor30Seconds;
    private int m_killsOutOfRange;

    /// <summary>
    /// Category of the previous headshot, or -1 before any headshot so that the first one never
    /// matches.
    /// </summary>
    private int m_lastHeadshotWeaponCategory;
    /// <summary>
    /// Number of headshots that repeated the previous headshot's category, so a run of three in one
    /// category gives 2.
    /// </summary>
    private int m_headshotsInRowWithSameWeaponCategory;

    /// <summary>
    /// Headshot count per location name, keyed by the name stored at hunt start.
    /// </summary>
    private HashTable<string, int> m_headshotsByLocation = new HashTable<string, int>();

    /// <summary>
    /// Starts true at RegisterHuntStart, and RegisterPlayerTakeCover clears it.
    /// </summary>
    private bool m_isMissionCompleteWithoutPlayerTakeCover; // For stats
    /// <summary>
    /// Starts true at RegisterHuntStart, and any body-shot kill clears it.
    /// </summary>
    private bool m_isMissionWithHeadshotsOnly;
    private bool m_missionStarted;
    /// <summary>
    /// Cleared at RegisterHuntStart, and AddMissionsWithoutMedkitsUsed sets it.
    /// </summary>
    private bool m_isMissionWithoutMedkitsUsed;

    private int m_missionsWithoutUsingScope; // For stats
    /// <summary>
    /// Starts true at RegisterHuntStart, and RegisterPlayerEnterScope clears it.
    /// </summary>
    private bool m_isMissionWithoutScopeUsed;

    /// <summary>
    /// Stays true while every kill in the hunt uses the same weapon id.
    /// </summary>
    private bool m_isKillsWithSameWeapon; // For stats
    /// <summary>
    /// Weapon id of the latest kill; RegisterHuntStart sets it to -1 to mean no kill yet in this
    /// hunt.
    /// </summary>
    private int m_lastKillWeaponId;

    /// <summary>
    /// Location passed to RegisterHuntStart, used as the key into m_headshotsByLocation.
    /// </summary>
    private XString m_currLocationName = new XString();

    /// <summary>
    /// Lowest time passed to RegisterMissionCompletionTime, in seconds.
    /// </summary>
    private int m_fastestMissionCompletionTimeSec;

    /// <summary>
    /// Unit from the latest RegisterUnitKillWhileRunaway call, compared by reference in
    /// RegisterKill.
    /// </summary>
    private CUnit                       m_pLastUnitKilledWhileRunaway;

	// --------- CONSTRUCTORS

    public CChallengeStats()
    {
        // Gives a new instance the same start values as a reset.
        ResetStats();
    }

    /// <summary>
    /// Clears the lasting totals and streaks. It leaves m_isMissionCompleteWithoutPlayerTakeCover,
    /// m_isKillsWithSameWeapon, m_lastKillWeaponId and the location name alone, because
    /// RegisterHuntStart sets those.
    /// </summary>
    public void ResetStats()
    {
        m_targetsKilled = 0;
        m_killsSinceMissionStart = 0;

        m_headShotsCount = 0;
        m_targetKilledWithoutScope = 0;
        m_missionsWithoutMedkitsUsed = 0;
        m_completedBounties = 0;
        m_headShotsInRow = 0;
        m_missionsWithoutTakeCoverInMission = 0;
        m_bossKillsWithHeadshotsWOScope = 0;
        m_oneShots = 0;
        m_oneShotsInRow = 0;
        m_missionsWithoutGettingCover = 0;
        m_missionsWithoutInjure = 0;
        m_headShotsSinceMissionStart = 0;
        m_missionsWithHeadShotsOnly = 0;
        m_missionsWithKillsWithoutPlayerTakeCover = 0;
        m_killsBeforeTakeCoverInMission = 0;
        m_missionsWithoutUsingScope = 0;
        m_ambushWithoutMisses = 0;
        m_missionsCompletedInRow = 0;
        m_noScopeBossHeadshotsWhileEscaping = 0;
        m_missionsCompletedFor30Seconds = 0;
        m_killsOutOfRange = 0;

        m_headshotsInRowWithSameWeaponCategory = 0;
        m_lastHeadshotWeaponCategory = -1;

        m_isMissionWithHeadshotsOnly = false;
        m_missionStarted = false;
        m_isMissionWithoutMedkitsUsed = false;
        m_isMissionWithoutScopeUsed = false;

        // The start value is far above any real run, so the first registered time will replace it.
        m_fastestMissionCompletionTimeSec = 220752000;

        m_pLastUnitKilledWhileRunaway = null;

        // The tables are emptied in place rather than replaced, so the same instances stay in use
        // for Save and Load.
        m_killsByWeapon.Clear();
        m_killsByWeaponCategory.Clear();
        m_headshotsByWeapon.Clear();
        m_headshotsByWeaponCategory.Clear();
        m_missionsCompletedWithWeapon.Clear();
        m_headshotsByLocation.Clear();
    }

	// --------- METHODS

    public void AddTargetsKilled(int count)
    {
        m_targetsKilled += count;
    }

    public int GetTargetsKilled()
    {
        return  m_targetsKilled;
    }

    public int GetKillsByWeaponId(int weaponId)
    {
        int numKills = m_killsByWeapon.Get(weaponId);
        return numKills;
    }

    /// <summary>
    /// Any nonzero count from the table is returned as is; otherwise the result is 0.
    /// </summary>
    public int GetKillsByWeaponType(int weaponType)
    {
        int numKills = m_killsByWeaponCategory.Get(weaponType);
        if (numKills != 0)
        {
            return numKills;
        }
        return 0;
    }

    /// <summary>
    /// A null weapon makes the whole call do nothing, including the total. The total grows by
    /// count, while the per-weapon and per-category tables grow by one per call.
    /// </summary>
    public void AddHeadshotsNumber(CDH_Weapon pWeapon, int count)
    {
		if (pWeapon == null)
		{
			return;
		}

        m_headShotsCount += count;

        int weaponId = pWeapon.getId();

        if (m_headshotsByWeapon.ContainsKey(weaponId))
        {
            int numHeadshots = m_headshotsByWeapon.Get(weaponId);
            numHeadshots += 1;
            m_headshotsByWeapon.Set(weaponId, numHeadshots);

        }
        else
        {
            m_headshotsByWeapon.Add(weaponId, 1);
        }

        int weaponCategory = (int)pWeapon.GetCategory();

        if (m_headshotsByWeaponCategory.ContainsKey(weaponCategory))
        {
            int numHeadshots = m_headshotsByWeaponCategory.Get(weaponCategory);
            numHeadshots += 1;
            m_headshotsByWeaponCategory.Set(weaponCategory, numHeadshots);

        }
        else
        {
            m_headshotsByWeaponCategory.Add(weaponCategory, 1);
        }

        // Traced: with a last category of -1, a headshot in category 2 sets the streak to 0; a
        // second one in category 2 makes it 1; a following one in category 3 sets it back to 0.
        if (m_lastHeadshotWeaponCategory == weaponCategory)
        {
            m_headshotsInRowWithSameWeaponCategory++;
        }
        else
        {
            m_headshotsInRowWithSameWeaponCategory = 0;
            
        }

        m_lastHeadshotWeaponCategory = weaponCategory;
    }

    public int GetHeadshotsNumber()
    {
        return m_headShotsCount;
    }

    public int GetHeadshotsByWeaponId(int weaponId)
    {
        int numHeadshots = m_headshotsByWeapon.Get(weaponId);
        if (numHeadshots != 0)
        {
            return numHeadshots;
        }
        return 0;
    }

    public int GetHeadshotsByWeaponType(int weaponType)
    {
        int numHeadshots = m_headshotsByWeaponCategory.Get(weaponType);
        if (numHeadshots != 0)
        {
            return numHeadshots;
        }
        return 0;
    }

    public int GetHeadshotsInRow()
    {
        return m_headShotsInRow;
    }

    /// <summary>
    /// The test reads the category of the most recent headshot, so the result is the current
    /// same-category streak, or 0 when that category is 0.
    /// </summary>
    public int GetHeadshotsInRowWithWeaponCategory(int type)
    {
		type = m_lastHeadshotWeaponCategory;
        if ( type != 0 )
        {
            return m_headshotsInRowWithSameWeaponCategory;
        }
        return 0;
    }

    public void ResetHeadshotsInRow()
    {
        m_headShotsInRow = 0;
    }

    public void AddTargetsKilledWithoutScope(int count)
    {
        m_targetKilledWithoutScope += count;
    }

    public int GetTargetsKilledWithoutScope()
    {
        return m_targetKilledWithoutScope;
    }

    public void AddBossKillsWithHeadshotsWOScope(int count)
    {
        m_bossKillsWithHeadshotsWOScope += count;
    }

    public int GetBossKillsWithHeadshotsWOScope()
    {
        return m_bossKillsWithHeadshotsWOScope;
    }

    public void AddOneShots(int count)
    {
        m_oneShots += count;
    }

    public int GetOneShots()
    {
        return m_oneShots;
    }

    public int GetOneShotsInRow()
    {
        return m_oneShotsInRow;
    }

    public void AddKillsBeforeTakeCoverInMission(int count)
    {
        m_killsBeforeTakeCoverInMission += count;
    }

    public int GetKillsBeforeTakeCoverInMission()
    {
        return m_killsBeforeTakeCoverInMission;
    }

    public void ResetKillsBeforeTakeCoverInMission()
    {
        m_killsBeforeTakeCoverInMission = 0;
    }

    /// <summary>
    /// Besides adding count, this sets the per-mission medkit flag, which RegisterHuntStart clears
    /// again.
    /// </summary>
    public void AddMissionsWithoutMedkitsUsed(int count)
    {
        m_isMissionWithoutMedkitsUsed = true;
        m_missionsWithoutMedkitsUsed += count;
    }

    public int GetMissionsWithoutMedkitsUsed()
    {
        return m_missionsWithoutMedkitsUsed;
    }

    /// <summary>
    /// Keeps the lowest time seen so far, and counts the mission as fast when it took under 30
    /// seconds. For example, 25 counts as fast and 30 does not.
    /// </summary>
    public void RegisterMissionCompletionTime(uint timeSec)
    {
        // The uint and int operands are both widened to long, so the comparison holds for any
        // timeSec. The cast below fits in int because timeSec is already below an int value.
        if ( timeSec < m_fastestMissionCompletionTimeSec )
        {
            m_fastestMissionCompletionTimeSec = (int)timeSec;
        }

        if ( timeSec < 30 )
        {
            AddMissionsCompletedFor30Seconds( 1 );
        }
    }

    public int GetFastestMissionCompletionTime()
    {
        return m_fastestMissionCompletionTimeSec;
    }

    public void AddCompletedBounties(int count)
    {
        m_completedBounties += count;
    }

    public int GetCompletedBounties()
    {
        return m_completedBounties;
    }

    public void AddMissionsWihoutEnemyGettingCover(int count)
    {
        m_missionsWithoutGettingCover += count;
    }

    public int GetMissionsWithoutEnemyGettingCover()
    {
        return m_missionsWithoutGettingCover;
    }

    public void AddMissionsWithoutInjure(int count)
    {
        m_missionsWithoutInjure += count;
    }

    public int GetMissionsWithoutInjure()
    {
        return m_missionsWithoutInjure;
    }

    public void AddMissionsWithHeadshotsOnly(int count)
    {
        m_missionsWithHeadShotsOnly += count;
    }

    public int GetMissionsWithHeadshotsOnly()
    {
        return m_missionsWithHeadShotsOnly;
    }

    public void AddMissionsCompleteWithoutPlayerTakeCover(int count)
    {
        m_missionsWithKillsWithoutPlayerTakeCover += count;
    }

    public int GetMissionsCompleteWithoutPlayerTakeCover()
    {
        return m_missionsWithKillsWithoutPlayerTakeCover;
    }

    public void AddAmbushWithoutMiss(int count)
    {
        m_ambushWithoutMisses += count;
    }

    public int GetAmbushWithoutMiss()
    {
        return m_ambushWithoutMisses;
    }

    public int GetMissionsCompletedInRow()
    {
        return m_missionsCompletedInRow;
    }

    /// <summary>
    /// The lookup uses the location stored by the last RegisterHuntStart, not the argument, and
    /// yields 0 when that entry's count is 0.
    /// </summary>
    public int GetHeadshotsOnLocation(ref XString locationName)
    {
        int numHeadshots = m_headshotsByLocation.Get((String)m_currLocationName);
        if (numHeadshots != 0)
        {
            return numHeadshots;
        }
        return 0;
    }

    public void AddNonScopeBossHeadshotsWhileEscaping(int count)
    {
        m_noScopeBossHeadshotsWhileEscaping += count;
    }

    public int GetNonScopeBossHeadshotsWhileEscaping()
    {
        return m_noScopeBossHeadshotsWhileEscaping;
    }

    public void AddMissionsCompletedFor30Seconds(int count)
    {
        m_missionsCompletedFor30Seconds += count;
    }

    public int GetMissionsCompletedFor30Seconds()
    {
        return m_missionsCompletedFor30Seconds;
    }

    public void AddKillsOutOfRange(int count)
    {
        m_killsOutOfRange += count;
    }

    public int GetKillsOutOfRange()
    {
        return m_killsOutOfRange;
    }

    /// <summary>
    /// Resolves the weapon id to its weapon and adds count under that weapon's category; an id that
    /// resolves to null is ignored. Two missions won with different weapons of one category both
    /// add to that category's entry.
    /// </summary>
    public void AddMissionsWithSameWeaponCategory(int weaponId, int count)
    {
        CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weaponId);

		if (pWeapon == null)
		{
			return;
		}

        if (m_missionsCompletedWithWeapon.ContainsKey((int)pWeapon.GetCategory()))
        {
            int numMissions = m_missionsCompletedWithWeapon.Get((int)pWeapon.GetCategory());
            m_missionsCompletedWithWeapon.Set((int)pWeapon.GetCategory(), numMissions + count);
        }
        else
        {
            m_missionsCompletedWithWeapon.Add((int)pWeapon.GetCategory(), count);
        }
    }

    /// <summary>
    /// The ContainsKey check makes an unknown category give 0 without reading the table.
    /// </summary>
    public int GetMissionsWithSameWeaponCategory(int category)
    {
        if (m_missionsCompletedWithWeapon.ContainsKey(category))
        {
            int numMissions = m_missionsCompletedWithWeapon.Get(category);
            return numMissions;
        }
        return 0;
    }

    public void RegisterUnitKillWhileRunaway( CUnit pUnit )
    {
        m_pLastUnitKilledWhileRunaway = pUnit;
    }

    /// <summary>
    /// Records one kill. pUnit is dereferenced, so it must not be null, while pWeapon may be null.
    /// A null weapon skips all weapon tallies, but the kill still counts toward totals, the
    /// headshot streak and the location.
    /// </summary>
    public void RegisterKill(CUnit pUnit, CDH_Weapon pWeapon, bool isHeadshot, bool isOneShot, int distanceToUnitInMeters)
    {
        // Civilian kills break both headshot streaks and count toward nothing else.
        if (pUnit.GetMindType() == EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
        {
            ResetHeadshotsInRow();
            m_headshotsInRowWithSameWeaponCategory = 0;
            return;
        }

        // A unit running away is registered first, so the isKillWhileRunaway test below is true
        // for this same kill.
        if ( pUnit.IsRunAway() )
        {
            RegisterUnitKillWhileRunaway( pUnit );
        }

        AddTargetsKilled(1);
        m_killsSinceMissionStart++;

        if (isHeadshot)
        {
			if ( pWeapon != null )
			{
				int weaponId = pWeapon.getId();
				
				AddHeadshotsNumber( pWeapon, 1 );

				// Reaching AddNonScopeBossHeadshotsWhileEscaping needs all of these: a headshot, a
				// non-null weapon outside scope mode, a running-away unit and a combat boss.
				bool isKillWhileRunaway = ( pUnit == m_pLastUnitKilledWhileRunaway );
				bool isTarget = ( pUnit.GetMindType() == EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS );

				if ( !pWeapon.IsInScopeMode() )
				{
					if ( isKillWhileRunaway )
					{
						if( isTarget )
						{
							AddNonScopeBossHeadshotsWhileEscaping(1);
						}
					}
				}
			}

            // The streak and the location tally grow for every headshot, whether or not a weapon
            // was given.
            m_headShotsInRow++;

            if (m_headshotsByLocation.ContainsKey((String)m_currLocationName))
            {
                int numHeadshots = m_headshotsByLocation.Get((String)m_currLocationName);
                numHeadshots += 1;
                m_headshotsByLocation.Set((String)m_currLocationName, numHeadshots);
               
            }
            else
            {
                m_headshotsByLocation.Add((String)m_currLocationName, 1);
            }

            m_headShotsSinceMissionStart += 1;
      } 
        else
        {
            // One body-shot kill spoils the headshots-only flag for the rest of the hunt.
            m_isMissionWithHeadshotsOnly = false;
            ResetHeadshotsInRow();
        }

		// Unscoped kills count toward the no-scope total whether or not they are headshots; boss
		// headshots also raise the boss counter.
		if ( pWeapon != null && ( ! pWeapon.IsInScopeMode() ) )
        {
			AddTargetsKilledWithoutScope(1);

            if (pUnit.GetMindType() == EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS)
            {
                if (isHeadshot)
                {
                    AddBossKillsWithHeadshotsWOScope(1);
                }
            }
        }

        // Traced: the calls one-shot, one-shot, then a plain kill leave m_oneShots at 2 and
        // m_oneShotsInRow at 0.
        if (isOneShot)
        {
            AddOneShots(1);
            m_oneShotsInRow++;
        }
        else
        {
            m_oneShotsInRow = 0;
        }

		if ( pWeapon != null )
		{
			int weaponId = pWeapon.getId();

			// For detecting weapon category missions
			if (m_lastKillWeaponId > -1 && (m_lastKillWeaponId != weaponId))
			{
				m_isKillsWithSameWeapon = false;
			}
			m_lastKillWeaponId = weaponId;

			if (m_killsByWeapon.ContainsKey(weaponId))
			{
				int numKills = m_killsByWeapon.Get(weaponId);
				numKills += 1;
				m_killsByWeapon.Set(weaponId, numKills);
				
			}
			else
			{
				m_killsByWeapon.Add(weaponId, 1);
			}

			int weaponCategory = (int)pWeapon.GetCategory();

			if (m_killsByWeaponCategory.ContainsKey(weaponCategory))
			{
				int numKills = m_killsByWeaponCategory.Get(weaponCategory);
				numKills += 1;
				m_killsByWeaponCategory.Set(weaponCategory, numKills);
			}
			else
			{
				m_killsByWeaponCategory.Add(weaponCategory, 1);
			}
		}
    }

    /// <summary>
    /// Starts per-mission tracking. The mission flags start true and are cleared by events during
    /// the hunt, and the per-hunt counts start at 0. This must run before the hunt's kills, or they
    /// are compared against the previous hunt's state.
    /// </summary>
    public void RegisterHuntStart(XString locationName)
    {
        m_missionStarted = true;
        m_isMissionWithHeadshotsOnly = true;
        m_isMissionCompleteWithoutPlayerTakeCover = true;
        m_isMissionWithoutScopeUsed = true;

        m_headShotsSinceMissionStart = 0;
        m_killsSinceMissionStart = 0;

        m_lastKillWeaponId = -1;
        m_isKillsWithSameWeapon = true;

        // The name is copied into the instance's own XString, which is later used as the key for
        // headshot tallies.
        m_currLocationName.CopyFrom(ref locationName);

        m_isMissionWithoutMedkitsUsed = false;

		// Clearing the unit keeps a unit from an earlier hunt from matching in RegisterKill.
		m_pLastUnitKilledWhileRunaway = null;
    }

    /// <summary>
    /// Only the two win results add to mission totals and extend the completion streak; any other
    /// result sets the streak to 0.
    /// </summary>
    public void RegisterHuntEnd(EBountyResult huntResult)
    {
        if (huntResult == EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_ALL ||
            huntResult == EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS)
        {
            // Credits the category of the last kill's weapon when every kill used one weapon. With
            // no kills the id is still -1, and that call ends early if the lookup returns null.
            if (m_isKillsWithSameWeapon)
            {
                AddMissionsWithSameWeaponCategory(m_lastKillWeaponId, 1);
            }

            // Equal counts mean every counted kill was a headshot: 4 kills and 4 headshots pass. A
            // hunt with no kills also passes, since 0 equals 0.
            if (m_killsSinceMissionStart == m_headShotsSinceMissionStart)
            {
                AddMissionsWithHeadshotsOnly(1);
            }

            if (m_isMissionCompleteWithoutPlayerTakeCover)
            {
                AddMissionsCompleteWithoutPlayerTakeCover(1);
            }

            if (m_isMissionWithoutScopeUsed)
            {
                m_missionsWithoutUsingScope++;
            }

            m_missionsCompletedInRow++;
        }
        else
        {
            m_missionsCompletedInRow = 0;
        }

        m_missionStarted = false;
    }

    public void RegisterPlayerTakeCover()
    {
        m_isMissionCompleteWithoutPlayerTakeCover = false;
    }

    public void RegisterPlayerEnterScope()
    {
        m_isMissionWithoutScopeUsed = false;
    }

	/// <summary>
	/// Writes each lasting counter as a named int, and each table under its own name, in the
	/// element "challenge_stat". Load reads the same names, so a renamed key must change in both
	/// places.
	/// </summary>
	public void Save(XDictionary pParent)
    {
		XDictionary pElem = CXmlHelper.ObtainElement(pParent, new XString("challenge_stat"));

		pElem.AddInt("targetsKilled", m_targetsKilled);
		pElem.AddInt("headShotsCount", m_headShotsCount);
		pElem.AddInt("targetKilledWithoutScope", m_targetKilledWithoutScope);
		pElem.AddInt("missionsWithoutMedkitsUsed", m_missionsWithoutMedkitsUsed);
		pElem.AddInt("completedBounties", m_completedBounties);
		pElem.AddInt("headShotsInRow", m_headShotsInRow);
		pElem.AddInt("missionsWithoutTakeCoverInMission", m_missionsWithoutTakeCoverInMission);
		pElem.AddInt("bossKillsWithHeadshotsWOScope", m_bossKillsWithHeadshotsWOScope);
		pElem.AddInt("oneShots", m_oneShots);
		pElem.AddInt("oneShotsInRow", m_oneShotsInRow);
		pElem.AddInt("missionsWithoutGettingCover", m_missionsWithoutGettingCover);
		pElem.AddInt("missionsWithoutInjure", m_missionsWithoutInjure);
		pElem.AddInt("missionsWithHeadShotsOnly", m_missionsWithHeadShotsOnly);
		pElem.AddInt("missionsWithKillsWithoutPlayerTakeCover", m_missionsWithKillsWithoutPlayerTakeCover);
		pElem.AddInt("killsBeforeTakeCoverInMission", m_killsBeforeTakeCoverInMission);
		pElem.AddInt("missionsWithoutUsingScope", m_missionsWithoutUsingScope);
		pElem.AddInt("ambushWithoutMisses", m_ambushWithoutMisses);
		pElem.AddInt("missionsCompletedInRow", m_missionsCompletedInRow);
		
		pElem.AddInt("noScopeBossHeadshotsWhileEscaping", m_noScopeBossHeadshotsWhileEscaping);
        pElem.AddInt("missionsCompletedFor30Seconds", m_missionsCompletedFor30Seconds);
        pElem.AddInt("killsOutOfRange", m_killsOutOfRange);
        pElem.AddInt("headshotsInRowWithSameWeaponCategory", m_headshotsInRowWithSameWeaponCategory);
        pElem.AddInt("lastHeadshotWeaponCategory", m_lastHeadshotWeaponCategory);

        pElem.AddInt("fastestMissionCompletionTimeSec", m_fastestMissionCompletionTimeSec);

        CXmlHelper.WriteHashtable(ref m_killsByWeapon, pElem, new XString("killsByWeapon"));
		CXmlHelper.WriteHashtable(ref m_killsByWeaponCategory, pElem, new XString("killsByWeaponCategory"));
		CXmlHelper.WriteHashtable(ref m_headshotsByWeapon, pElem, new XString("headshotsByWeapon"));
		CXmlHelper.WriteHashtable(ref m_headshotsByWeaponCategory, pElem, new XString("headshotsByWeaponCategory"));
		CXmlHelper.WriteHashtable(ref m_headshotsByLocation, pElem, new XString("headshotsByLocation"));
		CXmlHelper.WriteHashtable(ref m_missionsCompletedWithWeapon, pElem, new XString("missionsCompletedWithWeapon"));
    }

    /// <summary>
    /// Does nothing when "challenge_stat" is absent, leaving current values as they are.
    /// </summary>
    public void Load(XDictionary pRoot)
    {
        XDictionary pElem = pRoot.Dict("challenge_stat");
        if (pElem != null)
        {
            m_targetsKilled = CXmlHelper.GetAttributeValue(pElem, "targetsKilled").ToInt();
			m_headShotsCount = CXmlHelper.GetAttributeValue(pElem, "headShotsCount").ToInt();
            m_targetKilledWithoutScope = CXmlHelper.GetAttributeValue(pElem, "targetKilledWithoutScope").ToInt();
            m_missionsWithoutMedkitsUsed = CXmlHelper.GetAttributeValue(pElem, "missionsWithoutMedkitsUsed").ToInt();
            m_completedBounties = CXmlHelper.GetAttributeValue(pElem, "completedBounties").ToInt();
            m_headShotsInRow = CXmlHelper.GetAttributeValue(pElem, "headShotsInRow").ToInt();
            m_missionsWithoutTakeCoverInMission = CXmlHelper.GetAttributeValue(pElem, "missionsWithoutTakeCoverInMission").ToInt();
            m_bossKillsWithHeadshotsWOScope = CXmlHelper.GetAttributeValue(pElem, "bossKillsWithHeadshotsWOScope").ToInt();
            m_oneShots = CXmlHelper.GetAttributeValue(pElem, "oneShots").ToInt();
            m_oneShotsInRow = CXmlHelper.GetAttributeValue(pElem, "oneShotsInRow").ToInt();
            m_missionsWithoutGettingCover = CXmlHelper.GetAttributeValue(pElem, "missionsWithoutGettingCover").ToInt();
            m_missionsWithoutInjure = CXmlHelper.GetAttributeValue(pElem, "missionsWithoutInjure").ToInt();
            m_missionsWithHeadShotsOnly = CXmlHelper.GetAttributeValue(pElem, "missionsWithHeadShotsOnly").ToInt();
            m_missionsWithKillsWithoutPlayerTakeCover = CXmlHelper.GetAttributeValue(pElem, "missionsWithKillsWithoutPlayerTakeCover").ToInt();
            m_killsBeforeTakeCoverInMission = CXmlHelper.GetAttributeValue(pElem, "killsBeforeTakeCoverInMission").ToInt();
            m_missionsWithoutUsingScope = CXmlHelper.GetAttributeValue(pElem, "missionsWithoutUsingScope").ToInt();
            m_ambushWithoutMisses = CXmlHelper.GetAttributeValue(pElem, "ambushWithoutMisses").ToInt();
            m_missionsCompletedInRow = CXmlHelper.GetAttributeValue(pElem, "missionsCompletedInRow").ToInt();
            
            // These five keys fall back to defaults when absent; the -1 for the last category
            // matches the value set in ResetStats.
            m_missionsCompletedFor30Seconds = CXmlHelper.GetAttributeValueOrUseDefault(pElem, "missionsCompletedFor30Seconds", new XString( "0" ) ).ToInt();
            m_headshotsInRowWithSameWeaponCategory = CXmlHelper.GetAttributeValueOrUseDefault(pElem, "headshotsInRowWithSameWeaponCategory", new XString( "0" ) ).ToInt();
            m_lastHeadshotWeaponCategory = CXmlHelper.GetAttributeValueOrUseDefault( pElem, "lastHeadshotWeaponCategory", new XString( "-1" ) ).ToInt();
            m_noScopeBossHeadshotsWhileEscaping = CXmlHelper.GetAttributeValueOrUseDefault( pElem, "noScopeBossHeadshotsWhileEscaping", new XString( "0" ) ).ToInt();
            m_killsOutOfRange = CXmlHelper.GetAttributeValueOrUseDefault( pElem, "killsOutOfRange", new XString( "0" ) ).ToInt();

            // Unlike the keys above, this one is read without a default.
            m_fastestMissionCompletionTimeSec = CXmlHelper.GetAttributeValue(pElem, "fastestMissionCompletionTimeSec").ToInt();
            
            // The tables are passed by ref so that ReadHashtable fills the existing instances.
            CXmlHelper.ReadHashtable(ref m_killsByWeapon, pElem, new XString("killsByWeapon"));
            CXmlHelper.ReadHashtable(ref m_killsByWeaponCategory, pElem, new XString("killsByWeaponCategory"));
            CXmlHelper.ReadHashtable(ref m_headshotsByWeapon, pElem, new XString("headshotsByWeapon"));
            CXmlHelper.ReadHashtable(ref m_headshotsByWeaponCategory, pElem, new XString("headshotsByWeaponCategory"));
            CXmlHelper.ReadHashtable(ref m_headshotsByLocation, pElem, new XString("headshotsByLocation"));
            CXmlHelper.ReadHashtable(ref m_missionsCompletedWithWeapon, pElem, new XString("missionsCompletedWithWeapon"));

        }
    }
}
