/*
 * Keeps the player's lifetime gameplay statistics as integer counters, running bests, one flag and
 * a trophy list, and writes them to and reads them from a "game_stats" dictionary in the player
 * save. Game code feeds it through Add methods, which add a given amount, and Register methods,
 * which react to single events such as a kill, hit, miss, headshot or explosion. A hunt begins
 * with RegisterHuntStart, which clears the per-hunt state: the kill timestamp log, the in-mission
 * kill and weapon-change counts and the pistol hit streak. Each RegisterEnemyKill appends a
 * timestamp and recomputes the best kill counts inside 15, 25 and 40 second windows from that log,
 * while RegisterShootMissed resets the no-miss streak. The Get methods and IsAllAmmoTypesOpen only
 * return stored values.
 */
using System;
using System.Collections.Generic;
using com.zenmetor.shared;

public class CPlayerGameStats
{
	private int m_successBounties;
	private int m_totalBounties;
	private int m_targetsKilled;
	private int m_targetsEscaped;
	private int m_civiliansKilled;
	private int m_shotsNumber;
	private int m_hitsNumber;
	private int m_headshotsNumber;
	private int m_locationsUnlocked;
	private int m_moneyEarned;
	private int m_moneySpent;
	private int m_weaponsEarned;
	private int m_enemyKilled;
	private int m_enemyTranquillized;
	private int m_enemyEscaped;
	private int m_woundedFailBounties;
	private int m_noAmmoFailBounties;
	private int m_bossEscapedFailBounties;
	private int m_x3MultiplierKills;
	private int m_x2MultiplierKills;
	private int m_medkitsUsed;
	private int m_coversUsed;
	private int m_energyBought;
	private int m_mapDrags;
	private int m_informantsUnlocked;
	private int m_headshotsInRunning;
	private int m_bulletsEarned;
	/// <summary>
	/// Current run of kills since the last miss. Save writes it, and only RegisterShootMissed
	/// zeroes it, so a run carries across hunts and across save and load.
	/// </summary>
	private int m_killsWithoutMisses;
	/// <summary>
	/// Highest value m_killsWithoutMisses has reached; RegisterEnemyKill raises it and nothing
	/// lowers it.
	/// </summary>
	private int m_killsWithoutMissesBest;
	private int m_pistolHeadshots;
	private int m_pacifistMissions;
	private int m_outOfEnergyTimes;
	/// <summary>
	/// Highest number of pistol hits in a row on one unit, fed by the m_pistolHitsOnePerson streak
	/// in RegisterHit.
	/// </summary>
	private int m_pistolHitsOnePersonBest;
	/// <summary>
	/// Best kill counts inside one 15, 25 or 40 second window, computed from m_killLogs by
	/// UpdateKillLogsStats; they only rise.
	/// </summary>
	private int m_killsIn15SecBest;
	private int m_killsIn25SecBest;
	private int m_killsIn40SecBest;
	/// <summary>
	/// Largest unitCount ever passed to RegisterMultiKill.
	/// </summary>
	private int m_killsWithOneShotBest;
	private bool m_allAmmoTypesOpen;

	private int m_totalKillsCountByExplosion;
	/// <summary>
	/// Largest single killsCount passed to RegisterKillsByExplosion, next to the running total
	/// above it.
	/// </summary>
	private int m_maxKillsCountByOneExplosion;

	private int m_outOfRangeKillsCount;
	private int m_escapingKillsCount;

	private int m_pillsUsed;

	private int m_armorConsumeDamage;
	private int m_onBoatHeadshotsCount;

	/// <summary>
	/// RegisterHuntStart resets the fields from here to m_killLogs, and Save writes none of them,
	/// so they last only while the game runs.
	/// </summary>
	private int m_inMissionWeaponChanges;
	private int m_inMissionKills;
	private int m_pistolHitsOnePerson;
	/// <summary>
	/// Last unit passed to RegisterHit, stored whatever ammo the hit used, so the pistol streak
	/// sees hits from other ammo too.
	/// </summary>
	private CUnit m_lastHitUnit;
	/// <summary>
	/// Uptime timestamps in milliseconds, one per RegisterEnemyKill in the current hunt, in call
	/// order; GetKillsInIntervalSec scans them.
	/// </summary>
	private CVector<uint> m_killLogs = new CVector<uint>();
	/// <summary>
	/// Trophies in insertion order until GetSortedTrophies sorts them in place by exp.
	/// </summary>
	private List<STrophy> m_trophies = new List<STrophy>();

	/// <summary>
	/// Sets every field explicitly even though C# already defaults them to zero, false and null;
	/// the one value that differs from the default is m_weaponsEarned.
	/// </summary>
	public CPlayerGameStats()
	{
		m_successBounties = 0;
		m_totalBounties = 0;
		m_targetsKilled = 0;
		m_targetsEscaped = 0;
		m_civiliansKilled = 0;
		m_shotsNumber = 0;
		m_hitsNumber = 0;
		m_headshotsNumber = 0;
		m_locationsUnlocked = 0;
		m_moneyEarned = 0;
		m_moneySpent = 0;
		// Starts at 1 rather than 0. Load overwrites it when the save holds a game_stats node.
		m_weaponsEarned = 1;
		m_enemyKilled = 0;
		m_enemyTranquillized = 0;
		m_enemyEscaped = 0;
		m_x3MultiplierKills = 0;
		m_x2MultiplierKills = 0;
		m_medkitsUsed = 0;
		m_coversUsed = 0;
		m_inMissionWeaponChanges = 0;
		m_energyBought = 0;
		m_mapDrags = 0;
		m_woundedFailBounties = 0;
		m_noAmmoFailBounties = 0;
		m_bossEscapedFailBounties = 0;
		m_informantsUnlocked = 0;
		m_headshotsInRunning = 0;
		m_bulletsEarned = 0;
		m_killsWithoutMisses = 0;
		m_killsWithoutMissesBest = 0;
		m_pistolHeadshots = 0;
		m_inMissionKills = 0;
		m_pacifistMissions = 0;
		m_outOfEnergyTimes = 0;
		m_pistolHitsOnePerson = 0;
		m_pistolHitsOnePersonBest = 0;
		m_lastHitUnit = null;
		m_killsIn15SecBest = 0;
		m_killsIn25SecBest = 0;
		m_killsIn40SecBest = 0;
		m_killsWithOneShotBest = 0;
		m_allAmmoTypesOpen = false;

		m_totalKillsCountByExplosion = 0;
		m_maxKillsCountByOneExplosion = 0;

		m_outOfRangeKillsCount = 0;

		m_escapingKillsCount = 0;

		m_pillsUsed = 0;

		m_armorConsumeDamage = 0;

		m_onBoatHeadshotsCount = 0;

		// Pre-sizes the kill log so the first kills of a hunt can be appended without resizing.
		m_killLogs.EnsureCapacity(20);
	}

	/// <summary>
	/// Writes each saved value under a key equal to its field name. Load reads the same keys, so
	/// renaming a key here without changing Load leaves that value unread after the next load.
	/// </summary>
	public void Save(XDictionary playerNode)
	{
		// Gets the "game_stats" child of playerNode through CXmlHelper.ObtainElement; Load looks
		// the node up under the same name.
		XDictionary xdict = CXmlHelper.ObtainElement(playerNode, new XString("game_stats"));
		xdict.AddInt("m_successBounties", m_successBounties);
		xdict.AddInt("m_totalBounties", m_totalBounties);

		xdict.AddInt("m_targetsKilled", m_targetsKilled);
		xdict.AddInt("m_targetsEscaped", m_targetsEscaped);

		xdict.AddInt("m_civiliansKilled", m_civiliansKilled);

		xdict.AddInt("m_shotsNumber", m_shotsNumber);
		xdict.AddInt("m_hitsNumber", m_hitsNumber);

		xdict.AddInt("m_headshotsNumber", m_headshotsNumber);
		xdict.AddInt("m_locationsUnlocked", m_locationsUnlocked);

		xdict.AddInt("m_moneyEarned", m_moneyEarned);
		xdict.AddInt("m_moneySpent", m_moneySpent);
		xdict.AddInt("m_weaponsEarned", m_weaponsEarned);

		xdict.AddInt("m_enemyKilled", m_enemyKilled);
		xdict.AddInt("m_enemyTranquillized", m_enemyTranquillized);
		xdict.AddInt("m_enemyEscaped", m_enemyEscaped);

		xdict.AddInt("m_x2MultiplierKills", m_x2MultiplierKills);
		xdict.AddInt("m_x3MultiplierKills", m_x3MultiplierKills);

		xdict.AddInt("m_medkitsUsed", m_medkitsUsed);
		xdict.AddInt("m_coversUsed", m_coversUsed);

		xdict.AddInt("m_energyBought", m_energyBought);
		xdict.AddInt("m_mapDrags", m_mapDrags);

		xdict.AddInt("m_woundedFailBounties", m_woundedFailBounties);
		xdict.AddInt("m_noAmmoFailBounties", m_noAmmoFailBounties);
		xdict.AddInt("m_bossEscapedFailBounties", m_bossEscapedFailBounties);

		xdict.AddInt("m_informantsUnlocked", m_informantsUnlocked);
		xdict.AddInt("m_headshotsInRunning", m_headshotsInRunning);

		xdict.AddInt("m_bulletsEarned", m_bulletsEarned);

		xdict.AddInt("m_killsWithoutMisses", m_killsWithoutMisses);
		xdict.AddInt("m_killsWithoutMissesBest", m_killsWithoutMissesBest);

		xdict.AddInt("m_pistolHeadshots", m_pistolHeadshots);
		xdict.AddInt("m_pacifistMissions", m_pacifistMissions);
		xdict.AddInt("m_outOfEnergyTimes", m_outOfEnergyTimes);
		xdict.AddInt("m_pistolHitsOnePersonBest", m_pistolHitsOnePersonBest);

		xdict.AddInt("m_killsIn15SecBest", m_killsIn15SecBest);
		xdict.AddInt("m_killsIn25SecBest", m_killsIn25SecBest);
		xdict.AddInt("m_killsIn40SecBest", m_killsIn40SecBest);
		xdict.AddInt("m_killsWithOneShotBest", m_killsWithOneShotBest);
		// The only boolean in the save, written with AddBool and read back with ToBool.
		xdict.AddBool("m_allAmmoTypesOpen", m_allAmmoTypesOpen);

		xdict.AddInt("m_totalKillsCountByExplosion", m_totalKillsCountByExplosion);
		xdict.AddInt("m_maxKillsCountByOneExplosion", m_maxKillsCountByOneExplosion);

		xdict.AddInt("m_outOfRangeKillsCount", m_outOfRangeKillsCount);

		xdict.AddInt("m_escapingKillsCount", m_escapingKillsCount);

		xdict.AddInt("m_pillsUsed", m_pillsUsed);

		xdict.AddInt("m_armorConsumeDamage", m_armorConsumeDamage);

		xdict.AddInt("m_onBoatHeadshotsCount", m_onBoatHeadshotsCount);
	}

	public void Load(XDictionary playerNode)
	{
		// Load expects the layout Save writes: a "game_stats" dictionary directly under
		// playerNode.
		XDictionary gameStatsNode = playerNode.Dict("game_stats");
		// When the node is missing the CHECK fails and Load returns early, so every field keeps
		// whatever value it had before the call.
		if (!GlobalFunctions.CHECK(gameStatsNode != null, "Can't find game_stats in save xml"))
		{
			return;
		}
		// The keys from here to m_enemyEscaped are read with GetAttributeValue. Those from
		// m_x2MultiplierKills on are read with GetAttributeValueOptional.
		m_successBounties = CXmlHelper.GetAttributeValue(gameStatsNode, "m_successBounties").ToInt();
		m_totalBounties = CXmlHelper.GetAttributeValue(gameStatsNode, "m_totalBounties").ToInt();

		m_targetsKilled = CXmlHelper.GetAttributeValue(gameStatsNode, "m_targetsKilled").ToInt();
		m_targetsEscaped = CXmlHelper.GetAttributeValue(gameStatsNode, "m_targetsEscaped").ToInt();

		m_civiliansKilled = CXmlHelper.GetAttributeValue(gameStatsNode, "m_civiliansKilled").ToInt();

		m_shotsNumber = CXmlHelper.GetAttributeValue(gameStatsNode, "m_shotsNumber").ToInt();
		m_hitsNumber = CXmlHelper.GetAttributeValue(gameStatsNode, "m_hitsNumber").ToInt();

		m_headshotsNumber = CXmlHelper.GetAttributeValue(gameStatsNode, "m_headshotsNumber").ToInt();
		m_locationsUnlocked = CXmlHelper.GetAttributeValue(gameStatsNode, "m_locationsUnlocked").ToInt();

		m_moneyEarned = CXmlHelper.GetAttributeValue(gameStatsNode, "m_moneyEarned").ToInt();
		m_moneySpent = CXmlHelper.GetAttributeValue(gameStatsNode, "m_moneySpent").ToInt();
		m_weaponsEarned = CXmlHelper.GetAttributeValue(gameStatsNode, "m_weaponsEarned").ToInt();

		m_enemyKilled = CXmlHelper.GetAttributeValue(gameStatsNode, "m_enemyKilled").ToInt();
		m_enemyTranquillized = CXmlHelper.GetAttributeValue(gameStatsNode, "m_enemyTranquillized").ToInt();
		m_enemyEscaped = CXmlHelper.GetAttributeValue(gameStatsNode, "m_enemyEscaped").ToInt();

		// Optional reads start here, and they continue through m_onBoatHeadshotsCount.
		m_x2MultiplierKills = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_x2MultiplierKills").ToInt();
		m_x3MultiplierKills = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_x3MultiplierKills").ToInt();

		m_medkitsUsed = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_medkitsUsed").ToInt();
		m_coversUsed = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_coversUsed").ToInt();

		m_energyBought = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_energyBought").ToInt();
		m_mapDrags = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_mapDrags").ToInt();

		m_woundedFailBounties = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_woundedFailBounties").ToInt();
		m_noAmmoFailBounties = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_noAmmoFailBounties").ToInt();
		m_bossEscapedFailBounties = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_bossEscapedFailBounties").ToInt();

		m_informantsUnlocked = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_informantsUnlocked").ToInt();
		m_headshotsInRunning = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_headshotsInRunning").ToInt();

		m_bulletsEarned = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_bulletsEarned").ToInt();

		m_killsWithoutMisses = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsWithoutMisses").ToInt();
		m_killsWithoutMissesBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsWithoutMissesBest").ToInt();

		m_pistolHeadshots = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_pistolHeadshots").ToInt();
		m_pacifistMissions = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_pacifistMissions").ToInt();
		m_outOfEnergyTimes = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_outOfEnergyTimes").ToInt();
		m_pistolHitsOnePersonBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_pistolHitsOnePersonBest").ToInt();

		m_killsIn15SecBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsIn15SecBest").ToInt();
		m_killsIn25SecBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsIn25SecBest").ToInt();
		m_killsIn40SecBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsIn40SecBest").ToInt();
		m_killsWithOneShotBest = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_killsWithOneShotBest").ToInt();
		m_allAmmoTypesOpen = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_allAmmoTypesOpen").ToBool();

		m_totalKillsCountByExplosion = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_totalKillsCountByExplosion").ToInt();
		m_maxKillsCountByOneExplosion = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_maxKillsCountByOneExplosion").ToInt();

		m_outOfRangeKillsCount = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_outOfRangeKillsCount").ToInt();

		m_escapingKillsCount = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_escapingKillsCount").ToInt();

		m_pillsUsed = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_pillsUsed").ToInt();

		m_armorConsumeDamage = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_armorConsumeDamage").ToInt();

		m_onBoatHeadshotsCount = CXmlHelper.GetAttributeValueOptional(gameStatsNode, "m_onBoatHeadshotsCount").ToInt();

		XDictionary trophiesNode = gameStatsNode.Dict("trophies");
		if (trophiesNode != null)
		{
			m_trophies.Clear();
		}
	}

	public void AddSuccessBounties(int c)
	{
		m_successBounties += c;
	}
	public void AddTotalBounties(int c)
	{
		m_totalBounties += c;
	}
	public void AddTargetsKilled(int c)
	{
		m_targetsKilled += c;
	}
	public void AddTargetsEscaped(int c)
	{
		m_targetsEscaped += c;
	}
	public void AddCiviliansKilled(int c)
	{
		m_civiliansKilled += c;
	}
	public void AddShotsNumber(int c)
	{
		m_shotsNumber += c;
	}
	public void AddHitsNumber(int c)
	{
		m_hitsNumber += c;
	}
	public void AddHeadshotsNumber(int c)
	{
		m_headshotsNumber += c;
	}
	public void AddLocationsUnlocked(int c)
	{
		m_locationsUnlocked += c;
	}
	public void AddMoneyEarned(int c)
	{
		m_moneyEarned += c;
	}
	public void AddMoneySpent(int c)
	{
		m_moneySpent += c;
	}
	public void AddWeaponsEarned(int c)
	{
		m_weaponsEarned += c;
	}
	public void AddEnemyKilled(int c)
	{
		m_enemyKilled += c;
	}
	public void AddEnemyTranquillized(int c)
	{
		m_enemyTranquillized += c;
	}
	public void AddEnemyEscaped(int c)
	{
		m_enemyEscaped += c;
	}
	public void AddX2MultiplierKills(int c)
	{
		m_x2MultiplierKills += c;
	}
	public void AddX3MultiplierKills(int c)
	{
		m_x3MultiplierKills += c;
	}
	public void AddMedkitsUsed(int c)
	{
		m_medkitsUsed += c;
	}
	public void AddCoversUsed(int c)
	{
		m_coversUsed += c;
	}
	/// <summary>
	/// Per-hunt counter: RegisterHuntStart zeroes it and Save does not write it, so its value
	/// covers only the current hunt.
	/// </summary>
	public void AddInMIssionWeaponChanges(int c)
	{
		m_inMissionWeaponChanges += c;
	}
	public void AddEnergyBought(int c)
	{
		m_energyBought += c;
	}
	public void AddMapDrags(int c)
	{
		m_mapDrags += c;
	}
	public void AddWoundedFailBounties(int c)
	{
		m_woundedFailBounties += c;
	}
	public void AddNoAmmoFailBounties(int c)
	{
		m_noAmmoFailBounties += c;
	}
	public void AddBossEscapedFailBounties(int c)
	{
		m_bossEscapedFailBounties += c;
	}
	public void AddInformantsUnlocked(int c)
	{
		m_informantsUnlocked += c;
	}
	public void AddHeadshotsInRunning(int c)
	{
		m_headshotsInRunning += c;
	}
	public void AddBulletsEarned(int c)
	{
		m_bulletsEarned += c;
	}
	public void AddOutOfEnergyTimes(int c)
	{
		m_outOfEnergyTimes += c;
	}

	public void SetAllAmmoTypesOpen(bool val)
	{
		m_allAmmoTypesOpen = val;
	}
	/// <summary>
	/// Builds a new STrophy from the arguments and appends it. The ref parameters are only read,
	/// and the list keeps insertion order until GetSortedTrophies sorts it.
	/// </summary>
	public void AddTrophy(ref XString targetName, int lvl, int exp, bool isCaptured, bool isPlayer, ref XString factionName)
	{
		STrophy trophy = new STrophy();
		trophy.targetName = targetName;
		trophy.lvl = lvl;
		trophy.exp = exp;
		trophy.isCaptured = isCaptured;
		trophy.isPlayer = isPlayer;
		trophy.factionName = factionName;

		m_trophies.Add(trophy);
	}

	public int GetSuccessBounties()
	{
		return m_successBounties;
	}
	public int GetTotalBounties()
	{
		return m_totalBounties;
	}
	public int GetTargetsKilled()
	{
		return m_targetsKilled;
	}
	public int GetTargetsEscaped()
	{
		return m_targetsEscaped;
	}
	public int GetCiviliansKilled()
	{
		return m_civiliansKilled;
	}
	public int GetShotsNumber()
	{
		return m_shotsNumber;
	}
	public int GetHitsNumber()
	{
		return m_hitsNumber;
	}
	public int GetHeadshotsNumber()
	{
		return m_headshotsNumber;
	}
	public int GetLocationsUnlocked()
	{
		return m_locationsUnlocked;
	}
	public int GetMoneyEarned()
	{
		return m_moneyEarned;
	}
	public int GetMoneySpent()
	{
		return m_moneySpent;
	}
	public int GetWeaponsEarned()
	{
		return m_weaponsEarned;
	}
	public int GetEnemyKilled()
	{
		return m_enemyKilled;
	}
	public int GetEnemyTranquillized()
	{
		return m_enemyTranquillized;
	}
	public int GetEnemyEscaped()
	{
		return m_enemyEscaped;
	}
	public int GetX3MultiplierKills()
	{
		return m_x3MultiplierKills;
	}
	public int GetX2MultiplierKills()
	{
		return m_x2MultiplierKills;
	}
	public int GetMedkitsUsed()
	{
		return m_medkitsUsed;
	}
	public int GetCoversUsed()
	{
		return m_coversUsed;
	}
	public int GetInMIssionWeaponChanges()
	{
		return m_inMissionWeaponChanges;
	}
	public int GetEnergyBought()
	{
		return m_energyBought;
	}
	public int GetMapDrags()
	{
		return m_mapDrags;
	}
	public int GetWoundedFailBounties()
	{
		return m_woundedFailBounties;
	}
	public int GetNoAmmoFailBounties()
	{
		return m_noAmmoFailBounties;
	}
	public int GetBossEscapedFailBounties()
	{
		return m_bossEscapedFailBounties;
	}
	public int GetInformantsUnlocked()
	{
		return m_informantsUnlocked;
	}
	public int GetHeadshotsInRunning()
	{
		return m_headshotsInRunning;
	}
	public int GetBulletsEarned()
	{
		return m_bulletsEarned;
	}
	public int GetKillsWithoutMissesBest()
	{
		return m_killsWithoutMissesBest;
	}
	public int GetPistolHeadshots()
	{
		return m_pistolHeadshots;
	}
	public int GetPacifistMissions()
	{
		return m_pacifistMissions;
	}
	public int GetOutOfEnergyTimes()
	{
		return m_outOfEnergyTimes;
	}
	public int GetPistolHitsOnePersonBest()
	{
		return m_pistolHitsOnePersonBest;
	}
	public int GetKillsIn15SecBest()
	{
		return m_killsIn15SecBest;
	}
	public int GetKillsIn25SecBest()
	{
		return m_killsIn25SecBest;
	}
	public int GetKillsIn40SecBest()
	{
		return m_killsIn40SecBest;
	}
	public int GetKillsWithOneShotBest()
	{
		return m_killsWithOneShotBest;
	}
	public bool IsAllAmmoTypesOpen()
	{
		return m_allAmmoTypesOpen;
	}

	/// <summary>
	/// Call at the start of every hunt. RegisterWarTimerEnd and the 15, 25 and 40 second bests read
	/// state that only this method resets.
	/// </summary>
	public void RegisterHuntStart()
	{
		// Clearing the log keeps the kill windows from spanning two hunts.
		m_killLogs.RemoveAllElements();
		m_inMissionKills = 0;
		m_inMissionWeaponChanges = 0;
		m_pistolHitsOnePerson = 0;
		m_lastHitUnit = null;
	}

	/// <summary>
	/// Updates the no-miss streak and its best, then the time-window bests. For example, with
	/// current 5 and best 5, a kill makes both 6; with current 2 and best 5, the best stays 5.
	/// </summary>
	public void RegisterEnemyKill()
	{
		// The timestamp goes in before UpdateKillLogsStats runs, so the window counts include this
		// kill.
		m_killLogs.AddElement(ICStdUtil.GetUpTimeMS());
		m_inMissionKills++;

		m_killsWithoutMisses++;
		if (m_killsWithoutMisses > m_killsWithoutMissesBest)
		{
			m_killsWithoutMissesBest = m_killsWithoutMisses;
		}

		UpdateKillLogsStats();
	}

	/// <summary>
	/// Ends the current no-miss streak. m_killsWithoutMissesBest keeps its value.
	/// </summary>
	public void RegisterShootMissed()
	{
		m_killsWithoutMisses = 0;
	}

	/// <summary>
	/// Every headshot raises m_headshotsNumber. Only headshots whose active ammo type equals
	/// "pistol" also raise m_pistolHeadshots. pWeapon must not be null, and a null active ammo
	/// counts as non-pistol.
	/// </summary>
	public void RegisterHeadshot(CDH_Weapon pWeapon)
	{
		AddHeadshotsNumber(1);

		if (pWeapon.GetActiveAmmo() != null &&
			pWeapon.GetActiveAmmo().getAmmoType() == new XString("pistol"))
		{
			m_pistolHeadshots++;
		}
	}

	/// <summary>
	/// Counts the hit, and for pistol ammo raises the running pistol-hit count and its best. That
	/// running count restarts at hunt start and on a hit on another unit. Stores the unit that was
	/// hit last.
	/// </summary>
	public void RegisterHit(CUnit unit, CDH_Weapon pWeapon)
	{
		AddHitsNumber(1);

		if (pWeapon.GetActiveAmmo() != null &&
		    pWeapon.GetActiveAmmo().getAmmoType() == new XString("pistol"))
		{
			// A pistol hit on a unit other than the last one hit restarts the streak. For example,
			// pistol hits on A, A, then B give 1, 2, then 1. Pistol on A, any other ammo on B,
			// then pistol on A gives 1 and then 1 again, because the middle hit moved
			// m_lastHitUnit to B.
			if (unit != m_lastHitUnit)
			{
				m_pistolHitsOnePerson = 0;
			}
			m_pistolHitsOnePerson++;
			if (m_pistolHitsOnePerson > m_pistolHitsOnePersonBest)
			{
				m_pistolHitsOnePersonBest = m_pistolHitsOnePerson;
			}
		}

		m_lastHitUnit = unit;
	}

	/// <summary>
	/// Counts a pacifist mission when RegisterEnemyKill was not called since the last
	/// RegisterHuntStart.
	/// </summary>
	public void RegisterWarTimerEnd()
	{
		if (m_inMissionKills == 0)
		{
			m_pacifistMissions++;
		}
	}

	/// <summary>
	/// Keeps only the maximum. For example, with best 2 a call with 3 sets it to 3, and a later
	/// call with 1 leaves it at 3.
	/// </summary>
	public void RegisterMultiKill(int unitCount)
	{
		if (m_killsWithOneShotBest < unitCount)
		{
			m_killsWithOneShotBest = unitCount;
		}
	}

	/// <summary>
	/// Sorts the stored list in place, ascending by exp through STrophy.CompareTo, and returns that
	/// same list rather than a copy, so changes made by the caller change the stored trophies.
	/// List.Sort is not stable, so trophies with equal exp have no fixed order.
	/// </summary>
	public List<STrophy> GetSortedTrophies()
	{
		if (m_trophies.Count > 0)
		{
			m_trophies.Sort();
		}
		return m_trophies;
	}

	/// <summary>
	/// Adds to the total and raises the single-explosion maximum when it is exceeded. For example,
	/// calls with 3 and then 2 leave the total at 5 and the maximum at 3.
	/// </summary>
	public void RegisterKillsByExplosion(int killsCount)
	{
		m_totalKillsCountByExplosion += killsCount;
		if (m_maxKillsCountByOneExplosion < killsCount)
		{
			m_maxKillsCountByOneExplosion = killsCount;
		}
	}

	public int GetTotalKillsCountByExplosion()
	{
		return m_totalKillsCountByExplosion;
	}

	public int GetMaxKillsCountByOneExplosion()
	{
		return m_maxKillsCountByOneExplosion;
	}

	public void RegisterOutOfRangeKill()
	{
		m_outOfRangeKillsCount++;
	}

	public int GetOutOfRangeKillsCount()
	{
		return m_outOfRangeKillsCount;
	}

	public void RegisterEscapingKill()
	{
		m_escapingKillsCount++;
	}

	public int GetEscapingKillsCount()
	{
		return m_escapingKillsCount;
	}

	public void RegisterPillUsage()
	{
		m_pillsUsed++;
	}

	public int GetPillsUsed()
	{
		return m_pillsUsed;
	}

	/// <summary>
	/// Adds damage to a running sum; the value is not checked for sign.
	/// </summary>
	public void RegisterArmorConsumeDamage(int damage)
	{
		m_armorConsumeDamage += damage;
	}

	public int GetArmorConsumeDamage()
	{
		return m_armorConsumeDamage;
	}

	public void RegisterHeadshotsOnBoat(int count)
	{
		m_onBoatHeadshotsCount++;
	}

	public int GetOnBoatHeadshotsCount()
	{
		return m_onBoatHeadshotsCount;
	}

	/// <summary>
	/// Runs after each kill and recomputes all three windows over the whole current-hunt log. Each
	/// best is replaced only when the new count is higher.
	/// </summary>
	private void UpdateKillLogsStats()
	{
		int kills15 = GetKillsInIntervalSec(15);
		if (kills15 > m_killsIn15SecBest)
		{
			m_killsIn15SecBest = kills15;
		}

		int kills25 = GetKillsInIntervalSec(25);
		if (kills25 > m_killsIn25SecBest)
		{
			m_killsIn25SecBest = kills25;
		}

		int kills40 = GetKillsInIntervalSec(40);
		if (kills40 > m_killsIn40SecBest)
		{
			m_killsIn40SecBest = kills40;
		}
	}

	/// <summary>
	/// Returns the most kills whose timestamps fit in a span of at most secs seconds, using a
	/// two-pointer sliding window over m_killLogs. The log must be in time order, as the calls to
	/// RegisterEnemyKill append it. An empty log gives 0.
	/// </summary>
	private int GetKillsInIntervalSec(int secs)
	{
		// Converts the window to milliseconds to match the timestamps, so 15 becomes 15000.
		int interval_ms = secs * 1000;
		int lower = 0;
		int longestSeq = 0;

		for (int i = 0; i < m_killLogs.Size(); i++)
		{
			// Moves the window start forward until the span fits. A span exactly equal to
			// interval_ms still counts, and lower < i keeps at least the current kill in the
			// window. For example, with secs 15 and kills at 0, 10000, 16000 and 20000 ms: at
			// 16000 the start moves past 0, and at 20000 the window 10000 to 20000 holds 3 kills,
			// so the result is 3.
			while (m_killLogs[i] - m_killLogs[lower] > interval_ms && lower < i)
			{
				lower++;
			}

			if (i - lower + 1 > longestSeq)
			{
				longestSeq = i - lower + 1;
			}
		}

		return longestSeq;
	}

	/// <summary>
	/// One trophy record as passed to AddTrophy.
	/// </summary>
	public class STrophy : IComparable<STrophy>
	{
		public XString targetName = new XString();
		public int lvl;
		public int exp;
		public bool isCaptured;
		public bool isPlayer;
		public XString factionName = new XString();

		#region IComparable<STrophy> Members

		/// <summary>
		/// Orders trophies by exp alone. lvl, the names and the flags have no effect on sort order.
		/// </summary>
		public int CompareTo(STrophy b)
		{
			return exp.CompareTo(b.exp);
		}

		#endregion
	}
}
