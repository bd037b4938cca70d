/*
 * Keeps the player's profile as one shared object: money, credits, energy, HP, XP and level, ammo,
 * medkits, speed-mode pills, armor, faction reputation, completed missions and social bookkeeping,
 * all persisted through the save manager. GetInstance builds it on first use. The constructor sets
 * defaults, publishes the instance and calls Init, which sizes energy and HP, seeds reputations
 * and ammo slots, then lets Load overwrite them from the saved "player" dictionary or, when none
 * exists, apply start values from game config. Many mutators end in Save, which does nothing until
 * Init has finished and otherwise rebuilds the whole player dictionary. Gameplay drives Update for
 * energy regeneration, GamePlayTick for the speed-mode timer, StartCover/EndCover for cover state
 * and TryShotPlayer for enemy hits.
 */
using System;

using com.zenmetor.shared;

public class DRADARIA_Player
{
	public const int MAX_FIVE_DAYS_BONUS = 5;	// bonus days 0..4
	/// <summary>
	/// Assigned inside the constructor before Init runs, so any GetInstance call reached from Init
	/// or Load gets this partly built object instead of starting a second construction.
	/// </summary>
	private static DRADARIA_Player m_instance = null;

	/// <summary>
	/// The first call runs the full constructor, which includes loading the saved profile. Later
	/// calls return the same object.
	/// </summary>
	public static DRADARIA_Player GetInstance()
	{
		// The constructor has already stored itself in m_instance, so this assignment stores the
		// same object again.
		return m_instance != null ? m_instance : (m_instance = new DRADARIA_Player());
	}

	public static uint ClassId_DRADARIA_Player = 3664404820;

	public const int ASSET_ID_MONEY_BASIC = 0;
	public const int ASSET_ID_MONEY_ADVANCED = 1;
	public const int ENERGY_PER_MINUTE = 1;
	public const int DAILY_UPDATE_COOLDOWN_MS = 86400;
	public const string DEFAULT_VALUES_CONFIG = "res/common/configs/default_values.xml";
	public const string DEFAULT_VALUES_NODE_NAME = "default_values";

	private DRADARIA_Player()
	{
		m_money = 0;
		m_huntCeditsInitial = 0;
		m_huntCredits = 0;
		m_xp = 0;
		m_level = 1;

		// Only a placeholder. Init replaces it with GetMaxEnergy for the current level, and Load
		// may replace it again.
		m_energy = (int)BASE_MAX_ENERGY;
		m_medkits = 3;
		m_hp = 100;
		
		m_tutorialState = 0;
		// Baseline for energy regeneration in Update. A saved profile overwrites it with the
		// stored time.
		m_lastEnergyUpdateTime = App.GetTime();

		m_pAvatar = null;

		m_progressType = EProgressType.PROGRESS_TYPE_NONE;
		m_stateType = EStateType.STATE_TYPE_UNHIDE;

		m_lastHuntRes = EHuntResult.RESULT_FAIL;
		m_lastHuntCameraId = -1;
		m_lastDailyBonusTimestamp = 0;
		m_dailyBonusRow = 0;
		m_lastFiveDaysBonusTimestamp = 0;
		m_activeFiveDaysBonusDay = 0;
		m_fiveDayBonusTeaserLastDay = 0;
		m_currentFriendGatedMissionID = 0;
		m_lastTimestampFromServer = UInt32.MaxValue;

		m_thisGameSessionBounties = 0;
		m_appRated = false;
		// A fresh profile records the current version, so IsGameVersionNew is false for it. Only
		// loaded profiles can report a newer version.
		m_lastGameVersionPlayed = GAME_VERSION;
		m_isFirstGameStart = true;

		m_speedModeTimeMS = 0;
		m_lastSpeedModeState = false;
		m_speedModeAvailableTimeMS = 0;

		m_armorID = 0;
		m_armorDamageProof = 0;
		m_armorDamageProofMax = 0;

		m_pEstimatedWeapon = null;
		m_estimatedWeaponAmmoCount = 0;

		m_pChallengeStats = null;

		// Both bonus timestamps start at the current time, overriding the zeros set above. A fresh
		// profile therefore counts today as already handled, and TryMakeFiveDaysBonus returns
		// false until the day changes.
		m_lastDailyBonusTimestamp = ICStdUtil.GetTimeSeconds();
		m_lastFiveDaysBonusTimestamp = m_lastDailyBonusTimestamp;

		CStrWChar playerName = new CStrWChar("player"); 
				
		m_PlayerNameReceived = false;
		m_AuthenticationSubmitted = false;
		m_wasShotAt = false;

		m_PlayerNameReceived = true;
		m_AuthenticationSubmitted = true;

		// The wide-character name is converted to a narrow string, then upper-cased on the next
		// line.
		m_PlayerName = ((CStrChar)playerName).ToString();

		m_PlayerName = m_PlayerName.Upper();
		// Created before Init because both Load and Save call GetChallengeStats() and use its
		// result directly.
		m_pChallengeStats = new CChallengeStats();
		// Init loads the saved profile, so values set above are only defaults for a fresh profile.
		// The instance is set first: what Init reaches (e.g. CDH_Weapon.setAvailable) calls GetInstance.
		m_instance = this;
		Init();
	}
	
	/// <summary>
	/// Save must not run after this, because Save calls GetChallengeStats().Save on the object
	/// cleared here.
	/// </summary>
	public void Dispose()
	{
		m_ammo.Clear();
		m_pChallengeStats = null;
	}


	/// <summary>
	/// Counts active speed-mode time down by the frame time and clamps it at zero. It plays the
	/// slow-end sound once, on the tick where speed mode turns off. Example: 5 ms left and a 16 ms
	/// tick gives -11, which is clamped to 0; the previous state was on, so the sound plays.
	/// </summary>
	public void GamePlayTick(int timeMS)
	{
		m_speedModeTimeMS -= timeMS;
		if (m_speedModeTimeMS < 0)
		{
			m_speedModeTimeMS = 0;
		}

		bool currentSpeedModeState = IsSpeedMode();

		if (m_lastSpeedModeState && !currentSpeedModeState)
		{
			App.SoundManager().PlaySound("IDM_SLOW_END", false, false);
		}

		// Remembers this tick's state so the next tick can detect the on-to-off transition.
		m_lastSpeedModeState = currentSpeedModeState;
	}



	/// <summary>
	/// Negative ids and ids already present are ignored, but Save still runs in every case.
	/// </summary>
	public void UnlockInstantInformant(int typeId)
	{
		if(!IsInstantInformantUnlocked(typeId) && typeId >= 0)
		{
			m_unlockedInformants.AddElement(typeId);
		}
		Save();
	}

	public bool IsInstantInformantUnlocked(int typeId)
	{
		return m_unlockedInformants.Contains(typeId);
	}

	/// <summary>
	/// The current value is read before the key check. A faction name that InitFactionAttitude did
	/// not register is rejected and nothing changes. The result is clamped to plus or minus
	/// REPUTATION_LIMIT, e.g. with a limit of 100, a value of 90 plus 30 becomes 100. No Save
	/// happens here.
	/// </summary>
	public void ChangeReputation(XString factionType, int delta)
	{
		int value = m_reputation.Get(factionType);
		if(!GlobalFunctions.CHECK(m_reputation.ContainsKey(factionType), "Ivalid reputation pointer"))
		{
			return;
		}

		int limit = App.DGH().GetGameConfig().GetIntegerValueByToken("REPUTATION_LIMIT", true);

		int result = value + delta;

		if(result > limit)
		{
			result = limit;
		}

		if(result < -limit)
		{
			result = -limit;
		}

		m_reputation.Set(factionType, result);
	}

	/// <summary>
	/// Returns the stored value. The zero branch gives the same result as the final return.
	/// </summary>
	public int GetReputation(XString factionType)
	{
		int val = m_reputation.Get(factionType);
		if(val == 0)
		{
			return 0;
		}
		return val;
	}

	public int GetReputationLimit()
	{
		return App.DGH().GetGameConfig().GetIntegerValueByToken("REPUTATION_LIMIT", true);
	}

	public bool GetAppRated()
	{
		return m_appRated;
	}

	public void OnRateMeAccepted()
	{
		m_appRated = true;
		Save();
	}

	/// <summary>
	/// m_initialized stays false until the end, so every Save reached from Load or
	/// SetPlayerStartParams returns early and writes nothing partial.
	/// </summary>
	public void Init()
	{
		m_initialized = false;
		m_lastBeforeHuntInfo.extraImage = null;
		m_lastBeforeHuntInfo.extraImageId = null;
		// Uses the level still set by the constructor, i.e. 1 on first construction. A loaded
		// profile later overwrites energy and HP with its saved values.
		m_energy = GetMaxEnergy();
		m_hp = GetMaxHp();
		m_oneEnergyRestoreTimeSec = App.DGH().GetGameConfig().GetIntegerValueByToken("ONE_ENERGY_RESTORE_SEC", true);
		// Update divides elapsed time by this interval, so it must be positive.
		GlobalFunctions.ASSERT(m_oneEnergyRestoreTimeSec > 0, "Energy restore config param failed"); 

		// Must run before Load: LoadReputation feeds saved values through ChangeReputation, which
		// rejects faction names that have no entry yet.
		InitFactionAttitude();

		// Gives every ammo type a zero entry, so SaveAmmo writes every type and LoadAmmo only
		// needs to overwrite types that appear in the save.
		for(CAmmo pAmmo = (CAmmo)App.AmmoManager().firstItem();pAmmo != null;pAmmo = (CAmmo)App.AmmoManager().nextItem())
		{
			m_ammo.Set(pAmmo, 0);
		}

		// Avatar 0 is the default. LoadAvatar replaces it when a save exists.
		m_pAvatar = App.AvatarManager().GetAvatar(0);
		Load();
		m_initialized = true;
	}

	public void ReleaseResources()
	{
		App.SurfaceManager().ReleaseSurface("IDB_USER_PIC");
	}

	/// <summary>
	/// Regenerates energy from time elapsed since the last grant. If the clock reads earlier than
	/// the baseline, the baseline is reset to now and nothing is granted. Example: interval 300 and
	/// 750 elapsed gives 2 energy, and the baseline moves to now, so the leftover 150 is dropped.
	/// With exactly 300 elapsed the else branch runs and the time left becomes 0.
	/// </summary>
	public void Update()
	{
		ulong curTime = App.GetTime();
		uint timeDiff = 0;
		if(curTime > m_lastEnergyUpdateTime)
		{
			timeDiff = (uint)(curTime - m_lastEnergyUpdateTime);
		}else
		{
			m_lastEnergyUpdateTime = curTime;
		}
		
		if(timeDiff > m_oneEnergyRestoreTimeSec)
		{
			int cnt = (int)(timeDiff / m_oneEnergyRestoreTimeSec);
			
			this.AddEnergy(cnt);
			m_lastEnergyUpdateTime = curTime;

			Save();
		}else
		{
			// Only refreshed here. After a grant the previous value stays until the next call that
			// takes this branch.
			m_oneEnergyRestoreTimeLeft = (int)(m_oneEnergyRestoreTimeSec - timeDiff);
		} 
	}

	public int GetMoney()
	{
		return m_money;
	}

	/// <summary>
	/// Nothing restricts count's sign. Game stats record it as earned, and the tunnel event carries
	/// the signed delta.
	/// </summary>
	public void AddMoney(int count)
	{
		m_money += count;
		GetGameStats().AddMoneyEarned(count);
		WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CashMoneyChanged, count, null, null);
		Save();
	}

	/// <summary>
	/// Nothing here stops m_money going below zero. RichEnough is the available check.
	/// </summary>
	public void ReduceMoney(int count)
	{
		m_money -= count;
		GetGameStats().AddMoneySpent(count);
		WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CashMoneyChanged, -count, null, null);
		Save();
	}

	public bool RichEnough(int money, int credits)
	{
		// Credits count as the starting credits plus the purchased balance, the same total
		// GetCredits returns and ReduceCredits spends.
		return (m_money >= money) && (m_huntCeditsInitial + m_huntCredits >= credits);
	}

	public int GetEnergy()
	{
		return m_energy;
	}

	public int GetMaxEnergy()
	{
		return App.ProgressSystem().GetMaxEnergyForLevel(m_level);
	}

	public int GetMaxEnergyForLevel(int level)
	{
		if(!GlobalFunctions.CHECK(App.ProgressSystem() != null, "Invalid App::ProgressSystem pointer"))
		{
			return 0;
		}	
		return App.ProgressSystem().GetMaxEnergyForLevel(level);
	}

	/// <summary>
	/// Without force, energy grows only while it is at or below the maximum, and it is capped
	/// there. Example with a maximum of 100: 95 plus 10 gives 100, while 120 (reached by an earlier
	/// forced add) plus 10 stays 120. With force the count is added uncapped.
	/// </summary>
	public void AddEnergy(int count, bool forceMaxValue = false)
	{
		if(!forceMaxValue)
		{
			if(m_energy <= GetMaxEnergy())
			{
				if(m_energy + count > GetMaxEnergy())
				{
					m_energy = GetMaxEnergy();
				}else
				{
					m_energy += count;
				}
			}
		}else
		{
			m_energy += count;
		}
		Save();
	}

	public void ReduceEnergy(int count)
	{
		m_energy -= count;
		if(m_energy < 0)
		{
			m_energy = 0;
		}
		Save();
	}

	/// <summary>
	/// Time to refill completely, computed as missing units times the per-unit interval, ignoring
	/// progress on the current unit. Example: maximum 100, energy 97 and interval 300 give 900. A
	/// full or over-full bar gives 0.
	/// </summary>
	public uint GetEnergyCooldownTimeLeft()
	{
		int timeLeft = (GetMaxEnergy() - GetEnergy())*m_oneEnergyRestoreTimeSec;
		if(timeLeft > 0)
		{
			return (uint)timeLeft;
		}
		return 0;
	}

	public uint GetOneEnergyCooldownTimeLeft()
	{
		return (uint)m_oneEnergyRestoreTimeLeft;
	}

	public int GetCredits()
	{
		return m_huntCredits + m_huntCeditsInitial;
	}

	/// <summary>
	/// Applies an asset quantity reported for the given id. Ids other than the two constants are
	/// ignored.
	/// </summary>
	public void UpdateAsset(int id, int quantity)
	{
		switch (id)
		{
			case ASSET_ID_MONEY_BASIC:
				if (quantity > 0)
				{
					// A positive basic-money quantity is queued for consumption with the DLC
					// manager and added as money. AddMoney already saves, so the following Save
					// writes again.
					DLCFramework.DLCManager.Instance.QueueAssetConsume(new Microsoft.Phone.Marketplace.Asset(2000, quantity));
					AddMoney(quantity);
					Save();
				}
				break;

			case ASSET_ID_MONEY_ADVANCED:
				if (quantity >= 0)
				{		
					//DO NOT add, set
					if(this.m_huntCredits != quantity)
					{
						// Replaces the purchased balance and leaves the starting credits
						// untouched. The call is skipped when the value is already equal.
						SetCredits(quantity);		
					}
				}
				break;
		}
	}

	public void SetCredits(int count)
	{
		m_huntCredits = count;
		Save();
	}

	public void AddCredits(int count)
	{
		m_huntCredits += count;
		if(m_huntCredits < 0)
		{
			m_huntCredits = 0;
		}
		Save();
	}

	/// <summary>
	/// Starting credits are spent first, and only the remainder comes from the purchased balance
	/// and is queued for DLC consumption. Example: 5 starting and 20 purchased, cost 8, leaves 0
	/// starting and 17 purchased, with 3 queued. A cost of 3 leaves 2 starting and queues nothing.
	/// </summary>
	public void ReduceCredits(int count)
	{
		if(m_huntCeditsInitial > 0)
		{
			if(count >= m_huntCeditsInitial)
			{
				count -= m_huntCeditsInitial;
				m_huntCeditsInitial = 0;
			}else
			{
				m_huntCeditsInitial -= count;
				count = 0;
			}
		}

		if(count != 0)
		{
			m_huntCredits -= count;
			DLCFramework.DLCManager.Instance.QueueAssetConsume(new Microsoft.Phone.Marketplace.Asset(1000, count));
		}

		// The purchased balance never stays negative, even when the queued consumption exceeded
		// it.
		if(m_huntCredits < 0)
		{
			m_huntCredits = 0;
		}

		Save();
	}

	public void SetAvatar(CAvatar avatar)
	{
		m_pAvatar = avatar;
		Save();
	}
	

	/// <summary>
	/// Adds whole packs: bullets equal the per-pack count times packCount, e.g. 30 per pack and 2
	/// packs add 60. A null ammo returns silently, while a non-positive pack count fails the CHECK.
	/// </summary>
	public void IncAmmo(CAmmo pAmmo, int packCount)
	{
		if(pAmmo == null)
		{
			return;
		}
		if(!GlobalFunctions.CHECK(packCount > 0, "wrong pack count"))
		{
			return;
		}
		int bullets = pAmmo.getCountInPack() * packCount;

		int val = m_ammo.GetValue(pAmmo);
		val += bullets;
		m_ammo.Set(pAmmo, val);
		GetGameStats().AddBulletsEarned(bullets);

		Save();
	}

	public void IncAmmoByBulletsCount(CAmmo pAmmo, int bullets)
	{
		if(pAmmo == null)
		{
			return;
		}
		if(!GlobalFunctions.CHECK(bullets > 0, "wrong bullets count"))
		{
			return;
		}
		
		int val = m_ammo.GetValue(pAmmo);
		val += bullets;
		m_ammo.Set(pAmmo, val);
		GetGameStats().AddBulletsEarned(bullets);

		Save();
	}

	/// <summary>
	/// Replaces the stored count with packCount packs instead of adding to it.
	/// </summary>
	public void SetAmmoPack(CAmmo pAmmo, int packCount)
	{
		if(!GlobalFunctions.CHECK(pAmmo != null, "Invalid ammo pointer"))
		{
			return;
		}
		if(!GlobalFunctions.CHECK(packCount > 0, "wrong pack count"))
		{
			return;
		}
		int bullets = pAmmo.getCountInPack() * packCount;
		SetAmmoCount(pAmmo, bullets);
	}
	
	public void SetAmmoCount(CAmmo pAmmo, int count)
	{
		if(!GlobalFunctions.CHECK(pAmmo != null, "Invalid ammo pointer"))
		{
			return;
		}

		m_ammo.Set(pAmmo, count);

		Save();
	}

	/// <summary>
	/// Expects weaponId to resolve to a weapon, because the result is dereferenced directly. The
	/// weapon's active ammo is mapped back to the manager's ammo object of the same type, so the
	/// count lands under the key that m_ammo uses.
	/// </summary>
	public void SetAmmoForWeaponId(int weaponId, int packCount)
	{
		CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weaponId);
		CAmmo pCurrentAmmo = pWeapon.GetActiveAmmo();
		if(pCurrentAmmo == null)
		{
			return;
		}
		XString ammoType = pCurrentAmmo.getAmmoType();

		CAmmo pMainAmmo = App.AmmoManager().GetAmmoByType(ammoType);
		if(!GlobalFunctions.CHECK(pMainAmmo != null, "Can't find  ammo"))
		{
			return;
		}

		SetAmmoPack(pMainAmmo, packCount);
	}
	
	/// <summary>
	/// A null ammo reports CAmmo.INFINITE_AMMO_COUNT. While an estimated weapon is set, its
	/// separate counter is returned for every ammo type.
	/// </summary>
	public int GetAvailableAmmo(CAmmo pAmmo)
	{
		// for demo build:
		if(m_pEstimatedWeapon != null)
		{
			return m_estimatedWeaponAmmoCount;
		}
		if(pAmmo == null)
		{
			return CAmmo.INFINITE_AMMO_COUNT;
		}
		
		return m_ammo.GetValue(pAmmo);
	}
	
	/// <summary>
	/// Spends one bullet with a floor of zero. The estimated-weapon path neither touches m_ammo nor
	/// saves.
	/// </summary>
	public void UseAmmo(CAmmo pAmmo)
	{
		if(!GlobalFunctions.CHECK(pAmmo != null, "Invalid ammo pointer"))
		{
			return;
		}

		// for demo build:
		if(m_pEstimatedWeapon != null)
		{
			m_estimatedWeaponAmmoCount--;
			
			if(m_estimatedWeaponAmmoCount < 0)
			{
				m_estimatedWeaponAmmoCount = 0;
			}
			
			return;
		}
		
		int val = m_ammo.GetValue(pAmmo);
		val--;
		
		if(val < 0)
		{
			val = 0;
		}
		
		m_ammo.Set(pAmmo, val);

		Save();
	}

	/// <summary>
	/// True when either equipped slot's active ammo has bullets. Going through GetAvailableAmmo
	/// means the estimated-weapon override applies here too.
	/// </summary>
	public bool HasAnyAmmo()
	{
		bool bResult = (GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo()) > 0);

		bResult |= (GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo()) > 0);

		return bResult;
	}

	public bool HasAmmoInBothWeapons()
	{
		bool bResult = (GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo()) > 0);

		bResult &= (GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo()) > 0);

		return bResult;
	}

	/// <summary>
	/// Scans every available weapon in the manager, equipped or not. HasTranqWeaponWithin looks
	/// only at the two equipped slots.
	/// </summary>
	public bool HasTranqWeapon()
	{
		for(CDH_Weapon pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if(pWeapon.isAvailable() && pWeapon.isTranquillize())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasTranqWeaponWithin()
	{
		if(App.DGH().GetGamePlayManager().GetWeapon01().isTranquillize())
		{
			return true;
		}
		if(App.DGH().GetGamePlayManager().GetWeapon02().isTranquillize())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A slot counts only when its weapon tranquillizes and its own active ammo has bullets left.
	/// </summary>
	public bool HasAmmoForTranqWeaponWithin()
	{
		if(App.DGH().GetGamePlayManager().GetWeapon01().isTranquillize() &&
		   this.GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo()) > 0)
		{
			return true;
		}
		if(App.DGH().GetGamePlayManager().GetWeapon02().isTranquillize() &&
		   this.GetAvailableAmmo(App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo()) > 0)
		{
			return true;
		}
		return false;
	}

	public bool HasWeaponWithRange(float minimalEffectiveRange)
	{
		for(CDH_Weapon pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if(pWeapon.isAvailable() && pWeapon.effectiveRange() >= minimalEffectiveRange)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only the two equipped slots, and either slot may be null.
	/// </summary>
	public bool HasWeaponWithRangeInHands(float minimalEffectiveRange)
	{
		CDH_Weapon w1 = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon w2 = App.DGH().GetGamePlayManager().GetWeapon02();
		if( (w1 != null && w1.effectiveRange() >= minimalEffectiveRange) || 
		    (w2 != null && w2.effectiveRange() >= minimalEffectiveRange) )
		{
			return true;
		}
		return false;
	}
	
	public bool HasWeaponWithID(int id)
	{
		for(CDH_Weapon pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if(pWeapon.isAvailable() && pWeapon.getId() == id)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasWeaponWithCategory(CDH_Weapon.EWeaponCategory category)
	{
		for(CDH_Weapon pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if(pWeapon.isAvailable() && pWeapon.GetCategory() == (int)category)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts available weapons of the category, whereas HasWeaponWithCategory stops at the first
	/// match.
	/// </summary>
	public uint WeaponsWithCategoryCount(CDH_Weapon.EWeaponCategory category)
	{
		uint iWeaponCount = 0;
		for(CDH_Weapon pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if(pWeapon.isAvailable() && pWeapon.GetCategory() == (int)category)
			{
				++iWeaponCount;
			}
		}
		return iWeaponCount;
	}



	public void AddMedkits(int count)
	{
		m_medkits += count;
		Save();
	}

	public int GetMedkitsCount()
	{
		return m_medkits;
	}

	public bool CanRestoreHealth()
	{
		return m_medkits > 0;
	}

	/// <summary>
	/// Does nothing without a medkit. Otherwise it heals by the configured amount (AddHp caps at
	/// max HP and saves), spends one medkit, logs, plays the sound and sends a tunnel event
	/// carrying the heal amount.
	/// </summary>
	public void RestoreHealth()
	{
		if(m_medkits <= 0)
		{
			return;
		}

		int restore = App.DGH().GetGameConfig().GetIntegerValueByToken("MEDKIT_HP_RESTORE", true);
		
		AddHp(restore);
		--m_medkits;
		
		CGameAnalytics.logItemUsed("00_medkit");
		
		GetGameStats().AddMedkitsUsed(1);
		App.SoundManager().PlaySound("IDM_SPECIAL_AP_MEDKIT", false, false);
		WindowApp.HandleTunnelCommand(1218576153u, restore, null, null);
		Save();
	}

	/// <summary>
	/// The pill reserve is stored as milliseconds, so the count uses integer division by the dose.
	/// Example: 25000 ms gives 2 pills, and the extra 5000 ms is still given out by ConsumeGoPill
	/// when the reserve runs low.
	/// </summary>
	public int GetPillsCount()
	{
		return m_speedModeAvailableTimeMS / PILLS_DOSE_MS;
	}
	
	public void AddGoPills(int pillsCount)
	{
		if(!GlobalFunctions.CHECK(pillsCount > 0, "Wrong pill's count. It has to be more than zero"))
		{
			return;
		}
		m_speedModeAvailableTimeMS += pillsCount * PILLS_DOSE_MS;
		Save();
	}

	public bool IsSpeedModeAvailable()
	{
		return m_speedModeAvailableTimeMS > 0;
	}

	public int GetRemainingPillCount()
	{
		return m_speedModeAvailableTimeMS / PILLS_DOSE_MS;
	}

	public bool IsSpeedMode()
	{
		return m_speedModeTimeMS > 0;
	}

	public int GetSpeedTimeMS()
	{
		return m_speedModeTimeMS;
	}

	/// <summary>
	/// The start sound plays only when speed mode is not already running. One dose moves from the
	/// reserve to the active timer, or the whole reserve if less than a dose is left. Example:
	/// reserve 25000 and active 3000 become 15000 and 13000. Usage is recorded even when the
	/// reserve was empty.
	/// </summary>
	public void ConsumeGoPill()
	{
		if(m_speedModeTimeMS <= 0)
		{
			App.SoundManager().PlaySound("IDM_SLOW_START", false, false);
		}

		if(PILLS_DOSE_MS <= m_speedModeAvailableTimeMS)
		{
			m_speedModeTimeMS += PILLS_DOSE_MS;
			m_speedModeAvailableTimeMS -= PILLS_DOSE_MS;
		}else
		{
			m_speedModeTimeMS += m_speedModeAvailableTimeMS;
			m_speedModeAvailableTimeMS = 0;
		}

		GetGameStats().RegisterPillUsage();
		Save();
		
		CGameAnalytics.logReactixUsed(App.HuntingInfo().GetMissionId(), GetLvl());
	}

	public bool IsArmorAvailable()
	{
		return m_armorDamageProof > 0;
	}

	public int GetArmorDamageProofMax()
	{
		return m_armorDamageProofMax;
	}

	public int GetArmorDamageProofCount()
	{
		return m_armorDamageProof;
	}

	public int GetArmorID()
	{
		return m_armorID;
	}

	/// <summary>
	/// The armor value is stored scaled by 1000 (5 becomes 5000) and refilled to that maximum.
	/// TryShotPlayer subtracts unscaled injury from it. No Save happens here.
	/// </summary>
	public void SetArmor(int id, int damageProof)
	{
		int resolution = 1000;

		m_armorID = id;
		m_armorDamageProof = damageProof * resolution;
		m_armorDamageProofMax = m_armorDamageProof;
	}

	public bool IsPlayerLevelMax()
	{
		return m_level == App.ProgressSystem().GetMaxLevel();
	}

	/// <summary>
	/// At the maximum level this returns the current level's threshold, because there is no next
	/// level.
	/// </summary>
	public int GetXpForNextLvl()
	{
		if(m_level == App.ProgressSystem().GetMaxLevel()) // max level
		{
			return App.ProgressSystem().GetMaxXPForLevel(m_level);
		}
		
		return App.ProgressSystem().GetMaxXPForLevel(m_level+1);
	}

	public int GetXpForCurrentLvl()
	{
		return App.ProgressSystem().GetMaxXPForLevel(m_level);
	}

	public int GetXp()
	{
		return m_xp;
	}

	/// <summary>
	/// Negative XP fails the CHECK, while zero passes. The level is recomputed from the total XP
	/// and can only rise; a rise refills energy and HP to the new level's maximum. XP is capped at
	/// the global maximum only after the level is computed.
	/// </summary>
	public void AddXp(int xp)
	{
		if(!GlobalFunctions.CHECK(xp >= 0, "XP amount has to be more than zero"))
		{
			return;
		}
		m_xp += xp;
	
		int level = App.ProgressSystem().GetLevel(m_xp);
		int maxXp = App.ProgressSystem().GetMaxXP();

		if(level > m_level)
		{
			m_level = level;
			m_energy = GetMaxEnergy();
			m_hp = GetMaxHp();
			CGameAnalytics.logLevelGained(level, m_money, m_huntCredits);
		}
		
		CGameAnalytics.logXPGain(xp, App.ProgressSystem().GetMaxXPForLevel(level) - m_xp);

		if(m_xp > maxXp)
		{
			m_xp = maxXp;
		}
		Save();
	}

	/// <summary>
	/// Floors XP at zero and leaves the level unchanged.
	/// </summary>
	public void ReduceXp(int xp)
	{
		if(m_xp - xp >= 0)
		{
			m_xp -= xp;
		}else
		{
			m_xp = 0;
		}
		Save();
	}

	public int GetLvl()
	{
		return m_level;
	}

	/// <summary>
	/// Raises the level directly without refilling energy or HP and without checking XP.
	/// </summary>
	public void IncreaseLvl(int count = 1)
	{
		m_level += count;
		Save();
	}

	public int GetTutorialState()
	{
		return m_tutorialState;
	}

	public void SetTutorialState(int state)
	{
		m_tutorialState = state;
		Save();
	}

	/// <summary>
	/// Returns true only when a five-day bonus was granted. The tutorial and an unavailable local
	/// clock return before pNewDay is touched, so the caller's value survives those cases. Network
	/// time replaces the local time when it is available.
	/// </summary>
	public bool TryMakeFiveDaysBonus(ref bool pNewDay)
	{
		if (App.TutorialManager().IsPlayerInTutorial())
		{
			return false;
		}
		
		uint curTimestamp = ICStdUtil.GetTimeSeconds();
		if(UInt32.MaxValue == curTimestamp)
		{
			return false;
		}

		pNewDay = false;
		bool bNetworkTimeUsed = false;

		CNGSSession session = CNGS.GetInstance().GetLocalUser().GetSession();
		bool netTimeAvailable = App.IsNetTimeAvailable();
		if (netTimeAvailable)
		{
			bNetworkTimeUsed = true;
			
			curTimestamp = (uint)session.getNetworkCurrentTimeSeconds();
		}
		
		if( !GlobalFunctions.CHECK(curTimestamp - m_lastFiveDaysBonusTimestamp >= 0, "Inconsistent behaviour: time's going back"))
		{
			return false;
		}
		
		// Bonus decisions compare calendar day numbers, not elapsed seconds, so one second past
		// the day boundary already counts as a new day.
		int curDay = DGHelper.GetDaysFromTimestamp(curTimestamp);
		int lastDay = DGHelper.GetDaysFromTimestamp(m_lastFiveDaysBonusTimestamp);
		if(curDay == lastDay)
		{
			return false;
		}
		

		// A new day is reported even when no bonus is granted, because bonuses require network
		// time.
		pNewDay = true;
		if(!bNetworkTimeUsed)
		{
			return false;
		}
		

		// Missing a day restarts the streak at day 0. A negative day difference only moves the
		// stored timestamp to now and grants nothing.
		if((curDay - lastDay) > 1)
		{
			m_activeFiveDaysBonusDay = 0;
		}else if((curDay - lastDay) < 0)
		{
			m_lastFiveDaysBonusTimestamp = curTimestamp;
			Save();
			return false;
		}
		
		// Grants the current streak day, then advances it from 0 to 4 with wraparound. Example:
		// last grant on day 100 with streak 2 and today day 101 grants bonus 2 and sets the streak
		// to 3. Today day 103 resets the streak, grants 0 and sets it to 1.
		App.FiveDaysBonus().GiveBonus(m_activeFiveDaysBonusDay);
		m_lastFiveDaysBonusTimestamp = curTimestamp;
		
		++m_activeFiveDaysBonusDay;
		if(m_activeFiveDaysBonusDay > 4)
		{
			m_activeFiveDaysBonusDay = 0;
		}

			Save();
		
		return true;
	}

	public int GetDailyBonusRow()
	{
		return m_dailyBonusRow;
	}
	
	public void SetFiveDailyBonusTeaserLastDay(int day)
	{
		m_fiveDayBonusTeaserLastDay = day;
	}
	
	public int GetFiveDailyBonusTeaserLastDay()
	{
		return m_fiveDayBonusTeaserLastDay;
	}

	/// <summary>
	/// A loaded save without the version key defaults to 100, so with GAME_VERSION 130 such a
	/// profile reports a new version until OnWhatsNewShown records the current one.
	/// </summary>
	public bool IsGameVersionNew()
	{
		return GAME_VERSION > m_lastGameVersionPlayed;
	}

	public void OnWhatsNewShown()
	{
		m_isFirstGameStart = false;
		m_lastGameVersionPlayed = GAME_VERSION;
		Save();
	}

	public bool IsFirstGameStart()
	{
		return m_isFirstGameStart;
	}

	public void SetLastHuntResult(EHuntResult res)
	{
		m_lastHuntRes = res;
		Save();
	}
	
	public EHuntResult GetLastHuntResult()
	{
		return m_lastHuntRes;
	}

	public void SetLastHuntCameraId(int num)
	{
		m_lastHuntCameraId = num;
		Save();
	}

	public int GetLastHuntCameraId()
	{
		return m_lastHuntCameraId;
	}

	public int GetHp()
	{
		return m_hp;
	}
	
	public int GetMaxHp()
	{
		return GetMaxHpForLevel(GetLvl());
	}

	/// <summary>
	/// Computes base HP plus growth times (level - 1), with levels below 1 treated as 1. Example:
	/// base 100, growth 10 and level 5 give 140.
	/// </summary>
	public int GetMaxHpForLevel(int level)
	{
		int base_value = App.DGH().GetGameConfig().GetIntegerValueByToken("BASE_PLAYER_HP", true);
		int per_level = App.DGH().GetGameConfig().GetIntegerValueByToken("PLAYER_HP_PER_LEVEL_GROWTH", true);
		int lev = level - 1;
		
		if(lev < 0)
		{
			lev = 0;
		}
		
		return base_value + per_level*lev;
	}
	
	public void ReduceHp(int count)
	{
		m_hp -= count;
		if(m_hp < 0)
		{
			m_hp = 0;
		}
		
		Save();
	}
	
	public void AddHp(int count)
	{
		m_hp += count;

		if(m_hp > GetMaxHp())
		{
			m_hp = GetMaxHp();
		}
		
		Save();
	}

	public void ResetWasShotAt()
	{
		m_wasShotAt = false;
	}

	public bool WasShotAt()
	{
		return m_wasShotAt;
	}

	/// <summary>
	/// A mission id already in the list fails the CHECK, and the method returns without adding or
	/// saving. New entries are always recorded as not tranquillized.
	/// </summary>
	public void OnMissionFinished(int missionId)
	{
		CMission pMission = App.MissionManager().GetMissionById(missionId);
		
		for(int i = 0; i < m_completedMissions.Size(); ++i)
		{
			if(!GlobalFunctions.CHECK(m_completedMissions[i].id != missionId, "You already completed this mission. This is strange."))
			{
				return;
			}
		}
		m_completedMissions.AddElement(new SCompletedMissionInfo(missionId, false));
		Save();
	}

	public bool IsMissionCompleted(int missionId)
	{
		for(int i = 0; i < m_completedMissions.Size(); ++i)
		{
			if(m_completedMissions[i].id == missionId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a fresh profile from config when no save exists. Money and starting credits are
	/// assigned, while the purchased balance is left as is. Every weapon loses its upgrades and
	/// availability, and every ammo count goes to zero. The starting weapon is then made available,
	/// placed in both slots and given its configured ammo packs.
	/// </summary>
	public void SetPlayerStartParams()
	{
		m_money = App.DGH().GetGameConfig().GetIntegerValueByToken("PLAYER_START_MONEY", true);
		m_huntCeditsInitial = App.DGH().GetGameConfig().GetIntegerValueByToken("PLAYER_START_CREDITS", true);
		CDH_Weapon pWeapon;
		for(pWeapon = (CDH_Weapon)App.WeaponsManager().firstItem();pWeapon != null;pWeapon = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			pWeapon.FlushAllUpgrades();
			pWeapon.setAvailable(false);
		}

		for(CAmmo pAmmo = (CAmmo)App.AmmoManager().firstItem();pAmmo != null;pAmmo = (CAmmo)App.AmmoManager().nextItem())
		{
			m_ammo.Set(pAmmo, 0);
		}


		int startWeaponID_1 = App.DGH().GetGameConfig().GetIntegerValueByToken("PLAYER_START_WEAPON_1_WID", true);
		int startWeaponAmmoPacks_1 = App.DGH().GetGameConfig().GetIntegerValueByToken("PLAYER_START_WEAPON_1_AMMO_PACKS", true);
		
		App.WeaponsManager().getWeaponById(startWeaponID_1).setAvailable(true);
		
		App.DGH().GetGamePlayManager().SetWeapon01(App.WeaponsManager().getWeaponById(startWeaponID_1).getId());
		App.DGH().GetGamePlayManager().SetWeapon02(App.WeaponsManager().getWeaponById(startWeaponID_1).getId());
		
		SetAmmoForWeaponId(startWeaponID_1, startWeaponAmmoPacks_1);

	}

	public CPlayerGameStats GetGameStats()
	{
		return m_playerGameStats;
	}

	public CChallengeStats GetChallengeStats()
	{
		return m_pChallengeStats;
	}

	public void OnEnemyKilled()
	{
		App.HuntingInfo().OnEnemyKilled();

		// Only multipliers of exactly 2 and 3 are counted. Any other multiplier adds nothing to
		// these stats.
		if(App.DGH().getCSwerveGame().GetXpMultiplier() == 3)
		{
			GetGameStats().AddX3MultiplierKills(1);
		}
		if(App.DGH().getCSwerveGame().GetXpMultiplier() == 2)
		{
			GetGameStats().AddX2MultiplierKills(1);
		}

	}

	public void OnEnemyTranquillized()
	{
		App.HuntingInfo().OnEnemyTranqullized();

		if(App.DGH().getCSwerveGame().GetXpMultiplier() == 3)
		{
			GetGameStats().AddX3MultiplierKills(1);
		}
		if(App.DGH().getCSwerveGame().GetXpMultiplier() == 2)
		{
			GetGameStats().AddX2MultiplierKills(1);
		}

	}

	public void OnEnemyEscaped()
	{
		App.HuntingInfo().OnEnemyEscaped();
	}

	public XString GetName()
	{
		return m_PlayerName;
	}

	/// <summary>
	/// Slot 1 is locked only during the tutorial while both slots hold the same weapon, which is
	/// how SetPlayerStartParams leaves a new profile.
	/// </summary>
	public bool IsWeaponSlotLocked(int slotId)
	{
		if(slotId == 1 &&
			(App.DGH().GetGamePlayManager().GetWeapon01() == App.DGH().GetGamePlayManager().GetWeapon02()) &&
			App.TutorialManager().IsPlayerInTutorial())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The slot id is ignored and the unlock level is fixed. The two gear-slot methods below ignore
	/// their slot id too.
	/// </summary>
	public int GetWeaponSlotUnlockLvl(int slotId)
	{
		return 10;
	}

	public bool IsGearSlotLocked(int slotId)
	{
		return true;
	}

	public int GetGearSlotUnlockLvl(int slotId)
	{
		return 10;
	}

	public CAvatar GetAvatar()
	{
		return m_pAvatar;
	}

	/// <summary>
	/// Resolves one enemy shot. Nothing happens in slow mode. Hit chance is accuracy times 100
	/// percent, reduced by a config factor beyond the weapon's effective range and clamped to
	/// 0..100. A miss only plays the near-miss sound. A hit hurts only while IsNeedHide is true,
	/// i.e. the player is exposed.
	/// </summary>
	public void TryShotPlayer(CUnit pUnit)
	{
		if(!GlobalFunctions.CHECK(pUnit != null, "Invalid DRADARIA_PersonTypet pointer"))
		{
			return;
		}

		if(App.DGH().getCSwerveGame().IsSlowMode())
		{
			return;
		}

		int distance = (int)App.DGH().getCSwerveGame().GetDistanceToUnit(pUnit);
		
		DRADARIA_PersonType pPersonType = pUnit.GetBody().GetPersonType();



		CEnemyWeaponType pWeaponType = pPersonType.GetWeapon();
		if(!GlobalFunctions.CHECK(pWeaponType != null, "Unit doesn't have any weapon"))
		{
			return;
		}
		float enemyAccuracy = pPersonType.GetBaseAccuracy();

		int damager = pWeaponType.GetDamage();
		float coef = App.ProgressSystem().GetDmgCoeff();
		// The same object as this, since the class is a singleton.
		int level = GetInstance().GetLvl();
		
		int probability = (int)(100.0f*enemyAccuracy);
		
		if(distance > pWeaponType.GetEffectiveRange())
		{
			probability = (int)(probability*App.DGH().GetGameConfig().GetFloatValueByToken("ACCURACY_OUT_OF_EFFECTIVE_RANGE_DECREASE", true));
		}
		
		probability = MathLib.Clamp(probability, 0, 100);

		if(!DRADARIA_Math.GetProbabiliyOutcome(probability))
		{
			App.SoundManager().PlaySound("IDM_CHARACTER_BULLET_CLOSE", false, false);
			return;
		}

		if(GetInstance().IsNeedHide())
		{
			m_wasShotAt = true;
			
			// Injury is damage divided by player level and the progress coefficient, then
			// truncated. Example: damage 60, level 3 and coefficient 2 give 10.
			int injury = (int)((float)damager / (float)level / coef );

			m_lastHarmfullUnitGUID = pUnit.GetGUID();
			
			if(IsArmorAvailable())
			{
				App.SoundManager().PlaySound("IDM_ARMOR_HIT", false, false);

				// Armor absorbs first. With 4990 left after a 10 injury, nothing reaches HP. With
				// 4 left, armor goes to -6, stats record 4 absorbed, and the remaining 6 becomes
				// the injury while armor is set to 0.
				m_armorDamageProof -= injury;

		
				if(m_armorDamageProof >= 0) // just total consume injury
				{
					App.DGH().getCSwerveGame().PlayInjureEffect(pUnit, true);
					
					GetGameStats().RegisterArmorConsumeDamage(injury);
					return;
				}else
				{
					GetGameStats().RegisterArmorConsumeDamage(injury+m_armorDamageProof);

					injury = (-m_armorDamageProof); // consume injury
					m_armorDamageProof = 0;
				}
			}


			ReduceHp(injury);
			
			App.DGH().getCSwerveGame().PlayInjureEffect(pUnit, false);
			App.SoundManager().PlaySound("IDM_CHARACTER_ENEMY_WOUND_MAN_01", false, false);
		}
	}

	public int GetLastHarmfullUnitGUID()
	{
		return m_lastHarmfullUnitGUID;
	}

	public int GetThisGameSessionBounties()
	{
		return m_thisGameSessionBounties;
	}

	public void IncThisGameSessionBounties()
	{
		m_thisGameSessionBounties++;
	}
	
	public int GetNumCompletedMissions()
	{
		return m_completedMissions.Size();
	}
	
	/// <summary>
	/// Points are stored per device id. A stored zero cannot be told apart from no entry, and both
	/// give -1.
	/// </summary>
	public int GetTjPointsTotal()
	{
		XString deviceId = ICCore.GetDeviceIdentifier();
		int points = m_tjPointsTotal.Get(deviceId);
		if(points != 0)
		{
			return points;
		}
		return -1;
	}

	public void SetTjPointsTotal(int points)
	{
		XString deviceId = ICCore.GetDeviceIdentifier();
		m_tjPointsTotal.Set(deviceId, points);
		Save();
	}

	/// <summary>
	/// A stored day of zero is treated as no gift and gives -1.
	/// </summary>
	public int GetFriendGiftLastDay(int cliendId)
	{
		int lastDay = m_friendGiftLastDay.Get(cliendId);
		if(lastDay == 0)
		{
			return -1;
		}
		return lastDay;
	}

	public void SetFriendGiftLastDay(int cliendId, int lastDay)
	{
		m_friendGiftLastDay.Set(cliendId, lastDay);
		Save();
	}

	/// <summary>
	/// The assert flags a repeated invite, and the Contains guard keeps the list free of duplicates
	/// either way.
	/// </summary>
	public void FriendsInvitedToGuild(int clientId)
	{
		GlobalFunctions.ASSERT(!IsFriendInvitedToGuild(clientId), "Invite to guild already sent for this userId!");
		if(!m_friendsGuildInvite.Contains(clientId))
		{
			m_friendsGuildInvite.AddElement(clientId);
			Save();
		}
	}

	public void CancelFriendInvitation(int clientId)
	{
		int ind = m_friendsGuildInvite.IndexOf(clientId);
		if(ind >= 0)
		{
			m_friendsGuildInvite.RemoveElementAt(ind);
			Save();
		}
	}

	public bool IsFriendInvitedToGuild(int clientId)
	{
		return m_friendsGuildInvite.Contains(clientId);
	}

	public int GetCurrentFriendGatedMissionID()
	{
		return m_currentFriendGatedMissionID;
	}

	/// <summary>
	/// Cycles through 0..count-1. Example: count 3 and current 2 give 0. The new id is only written
	/// on the next Save.
	/// </summary>
	public void SetNextFriendGatedMissionID()
	{
		int count = App.FriendGatedMissionManager().MissionCount();
		if(!GlobalFunctions.CHECK(count > 0, "You should set friend gated mission in the configs"))
		{
			return;
		}
		m_currentFriendGatedMissionID++;
		m_currentFriendGatedMissionID %= count;
	}

	public int GetEstimatedWeaponAmmonCount()
	{
		return m_estimatedWeaponAmmoCount;
	}

	public CDH_Weapon GetEstimatedWeapon()
	{
		return m_pEstimatedWeapon;
	}

	/// <summary>
	/// While a weapon is set, GetAvailableAmmo and UseAmmo work only on ammoCount. Passing null
	/// switches them back to the saved ammo table.
	/// </summary>
	public void SetEstimatedWeapon(CDH_Weapon pWeapon, int ammoCount)
	{
		m_pEstimatedWeapon = pWeapon;
		m_estimatedWeaponAmmoCount = ammoCount;
	}

	/// <summary>
	/// Leaves the player exposed with no cover transition. Clearing m_lastSpeedModeState together
	/// with the timer stops the next GamePlayTick from playing the slow-end sound. The pill reserve
	/// is kept.
	/// </summary>
	public void ResetBeforeHunting()
	{
		m_progressType = EProgressType.PROGRESS_TYPE_NONE;
		m_stateType = EStateType.STATE_TYPE_UNHIDE;
		
		m_speedModeTimeMS = 0;
		m_lastSpeedModeState = false;
		
		m_lastHarmfullUnitGUID = -1;
	}

	/// <summary>
	/// Starts a cover toggle: from hidden it begins unhiding, and otherwise it begins hiding, which
	/// also records a take-cover challenge stat. EndCover must complete the transition. SaveStats
	/// does not write the cover fields.
	/// </summary>
	public void StartCover()
	{
		
		if(EStateType.STATE_TYPE_HIDE == m_stateType)
		{
			m_progressType = EProgressType.PROGRESS_TYPE_UNHIDING;
		}else
		{
			m_progressType = EProgressType.PROGRESS_TYPE_HIDING;
			
			GetChallengeStats().RegisterPlayerTakeCover();
		}
        
        App.SoundManager().PlaySound("IDM_SPECIAL_DUCK", false, false);
		
		Save();
	}

	/// <summary>
	/// Completes the transition. Only a hiding progress ends hidden; unhiding or no progress ends
	/// unhidden, and unhidden resets the active weapon's scope routine.
	/// </summary>
	public void EndCover()
	{
		
		
		if(EProgressType.PROGRESS_TYPE_HIDING == m_progressType)
		{
			m_stateType = EStateType.STATE_TYPE_HIDE;

		}else
		{
			m_stateType = EStateType.STATE_TYPE_UNHIDE;

		}
		
		m_progressType = EProgressType.PROGRESS_TYPE_NONE;

		
		if(EStateType.STATE_TYPE_UNHIDE == m_stateType)
		{
			App.DGH().GetGamePlayManager().GetActiveWeapon().ResetInScropeRoutine();
		}
	}
	
	/// <summary>
	/// Skipped while saving is paused or before Init completes. Each call builds a new dictionary
	/// from every part and replaces the "player" entry, so nothing from an earlier save is carried
	/// over. The actual write is scheduled for the save manager's next update.
	/// </summary>
	public void Save()
	{
		if(App.SaveManager().IsSavePaused() || (!m_initialized))
		{
			return;
		}
		
		XDictionary pRoot = App.SaveManager().GetRootElement(CSaveManager.RootType.Player, true);
		XDictionary root = new XDictionary();
		SaveStats(root);
		SaveReputation(root);
		SaveUnlockedInstantInformants(root);
		SaveMissionInfo(root);
		SaveAmmo(root);
		SaveAvatar(root);
		SaveTjPoints(root);
		SaveFriendGiftLasDay(root);
		GetGameStats().Save(root);
		App.AchievementManager().Save(root);
		GetChallengeStats().Save(root);
		
		pRoot["player"] = root;
		App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.Player, false);
	}

	/// <summary>
	/// A missing "player" entry means a new profile, and start parameters are applied. Otherwise
	/// every part is loaded and the first-start flag is cleared.
	/// </summary>
	public void Load()
	{
		XDictionary pRoot = App.SaveManager().GetRootElement(CSaveManager.RootType.Player, false);
		XDictionary root = pRoot.Dict("player");
		if(root != null)
		{
			m_isFirstGameStart = false;
			LoadStats(root);
			LoadReputation(root);
			LoadUnlockedInstantInformants(root);
			LoadMissionInfo(root);
			LoadAmmo(root);
			LoadAvatar(root);
			LoadTjPoints(root);
			LoadFriendGiftLasDay(root);
			GetGameStats().Load(root);
			GetChallengeStats().Load(root);
			App.AchievementManager().Load(root);
		}else
		{
			SetPlayerStartParams();
		}
	}
	
	/// <summary>
	/// Registers each faction name at zero, which ChangeReputation requires before it accepts a
	/// value.
	/// </summary>
	public void InitFactionAttitude()
	{
		for(int i = 0;i < App.FactionTypeManager().GetFactionCount();i++)
		{
			CFactionType pFactionType = App.FactionTypeManager().GetFactionAtIndex(i);
			if(GlobalFunctions.CHECK(pFactionType != null, "Invalid faction pointer"))
			{
				m_reputation.Add(pFactionType.GetName(), 0);
			}
		}
	}

	/// <summary>
	/// True when exposed or in the middle of unhiding. During any cover transition both this and
	/// IsInHide are true, because one checks the state and the other checks the progress.
	/// </summary>
	public bool IsNeedHide()
	{
		return 
				EStateType.STATE_TYPE_UNHIDE == m_stateType
			||
				EProgressType.PROGRESS_TYPE_UNHIDING == m_progressType;
	}
	
	public bool IsInHide()
	{
		return 
					EStateType.STATE_TYPE_HIDE == m_stateType 
				|| 
					EProgressType.PROGRESS_TYPE_HIDING == m_progressType;
	}
	
	public bool IsInProgress()
	{
		return !(m_progressType == EProgressType.PROGRESS_TYPE_NONE);
	}
	
	public SLastBeforeHuntInfo LastBeforeHuntInfo()
	{
		return m_lastBeforeHuntInfo;
	}
	
	public enum SID : int
	{
		SID_CREDITS = 0,
		SID_POINTS,
		SID_XP,
		SID_SCANS,
		SID_ENERGY,
		SID_LEVEL,
		
		SAVES_COUNT
	}
	private enum EMissionState : int
	{
		STATE_STARTED				= 0,
		STATE_SEEK               	= 1,
		STATE_FOUND              	= 2,
		STATE_FINAL              	= 3
	}
	
	/// <summary>
	/// The COUNT members only mark the number of real values. They are never assigned as a state.
	/// </summary>
	private enum EStateType : int
	{
		STATE_TYPE_HIDE = 0,
		STATE_TYPE_UNHIDE,
		STATE_TYPE_COUNT
	}
	
	private enum EProgressType : int
	{
		PROGRESS_TYPE_NONE = 0,
		PROGRESS_TYPE_HIDING,
		PROGRESS_TYPE_UNHIDING,
		PROGRESS_TYPE_COUNT
	}
	
	/// <summary>
	/// Each id becomes its own "type" list item holding an "id" attribute.
	/// </summary>
	private void SaveUnlockedInstantInformants(XDictionary parent)
	{
		
		XDictionary xd_bh_info_wrapper = CXmlHelper.ObtainElement(parent, (XString)"unlocked_instant_informants");
		for(int i = 0; i < m_unlockedInformants.Size(); i++)
		{
			XDictionary x_info = new XDictionary();
			x_info.AddInt("id", m_unlockedInformants.ElementAt(i));
			
			xd_bh_info_wrapper.AddListItem("type", x_info);
		}
	}
	
	/// <summary>
	/// A missing node is allowed. Ids are appended to the current list without clearing it.
	/// </summary>
	private void LoadUnlockedInstantInformants(XDictionary root)
	{
		XDictionary pInformantsRoot = root.Dict("unlocked_instant_informants");
		if(pInformantsRoot == null)
		{
			return;
		}
		int count = pInformantsRoot.ItemCount("type");
		for(int i = 0; i < count; i++)
		{
			XDictionary pInformantRoot = pInformantsRoot.GetListItem("type", i);
			int id = CXmlHelper.GetAttributeValue(pInformantRoot, "id").ToInt();
			m_unlockedInformants.AddElement(id);
		}
	}
	
	/// <summary>
	/// m_pAvatar must be non-null here, because its id is read directly.
	/// </summary>
	private void SaveAvatar(XDictionary parent)
	{
		parent.AddInt("avatar_id", m_pAvatar.GetId());
	}

	private void LoadAvatar(XDictionary root)
	{
		int avatarId = CXmlHelper.GetAttributeValue(root, "avatar_id").ToInt();
		m_pAvatar = App.AvatarManager().GetAvatar(avatarId);
	}

	/// <summary>
	/// Bonus timestamps are written as int casts of their uint values. Weapon slots are written
	/// only when the slot holds a weapon.
	/// </summary>
	private void SaveStats(XDictionary parent)
	{
		parent.AddInt("hp", m_hp);
		parent.AddInt("energy", m_energy);
		parent.AddInt("medkits", m_medkits);
		parent.AddInt("hunt_credits_initial", m_huntCeditsInitial); 
		parent.AddInt("hunt_credits", m_huntCredits);
		parent.AddInt("xp", m_xp);
		parent.AddInt("points", m_money);
		parent.AddInt("level", m_level);
		parent.AddInt("tutorial_state", m_tutorialState);
		parent.AddInt("last_daily_bonus_time", (int)m_lastDailyBonusTimestamp);
		parent.AddInt("daily_bonus_row", m_dailyBonusRow);
		parent.AddInt("last_five_days_bonus_time", (int)m_lastFiveDaysBonusTimestamp);
		parent.AddInt("active_five_days_bonus_day", m_activeFiveDaysBonusDay);
		parent.AddInt("current_friend_gated_mission_id", m_currentFriendGatedMissionID);
		parent.AddInt("speedModeAvailableTimeMS", m_speedModeAvailableTimeMS);
		parent.AddInt("armorID", m_armorID);
		parent.AddInt("armorDamageProof", m_armorDamageProof);
		parent.AddInt("armorDamageProofMax", m_armorDamageProofMax);

		parent.AddInt("last_hunt_item", m_lastHuntCameraId);
		parent.AddInt("last_hunt_result", (int)m_lastHuntRes);
		
		parent.AddBool("app_rated", m_appRated);
		
		// The 64-bit regeneration time is split into two ints. Example: 0x100000005 is stored as 1
		// and 5.
		parent.AddInt("last_energy_update_time1", (int)(m_lastEnergyUpdateTime >> 32));
		parent.AddInt("last_energy_update_time2", (int)(m_lastEnergyUpdateTime));

		parent.AddInt("last_game_version_played", m_lastGameVersionPlayed);
		
		CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetWeapon01();
		if(pWeapon != null)
		{
			int activeWeaponId = pWeapon != null ? pWeapon.getId() : -1;
			parent.AddInt("weapon_slot1", activeWeaponId);
		}
		
		pWeapon = App.DGH().GetGamePlayManager().GetWeapon02();
		if(pWeapon != null)
		{
			int activeWeaponId = pWeapon != null ? pWeapon.getId() : -1;
			parent.AddInt("weapon_slot2", activeWeaponId);
		}
	}
	
	private void LoadStats(XDictionary root)
	{
		m_hp = CXmlHelper.GetAttributeValue(root, "hp").ToInt();
		m_energy = CXmlHelper.GetAttributeValue(root, "energy").ToInt();
		m_medkits = CXmlHelper.GetAttributeValue(root, "medkits").ToInt();
		// Money and starting credits are added to the current values, which are zero on first
		// construction, rather than assigned.
		m_money += CXmlHelper.GetAttributeValue(root, "points").ToInt();
		m_huntCeditsInitial += CXmlHelper.GetAttributeValue(root, "hunt_credits_initial").ToInt();


		// A non-negative balance from the DLC manager takes precedence over the saved purchased
		// balance. Only a negative balance falls back to the save.
		int nCredits = DLCFramework.DLCManager.Instance.GetAssetBalance(1000);
		if(nCredits < 0)
		{
			m_huntCredits += CXmlHelper.GetAttributeValue(root, "hunt_credits").ToInt();
		}else
		{
			m_huntCredits = nCredits;
		}

		m_xp = CXmlHelper.GetAttributeValue(root, "xp").ToInt();
		m_level = CXmlHelper.GetAttributeValue(root, "level").ToInt();
		m_tutorialState = CXmlHelper.GetAttributeValue(root, "tutorial_state").ToInt();
		
		m_lastDailyBonusTimestamp = (uint)CXmlHelper.GetAttributeValue(root, "last_daily_bonus_time").ToInt();
		m_dailyBonusRow = CXmlHelper.GetAttributeValue(root, "daily_bonus_row").ToInt();
		
		m_lastHuntCameraId = CXmlHelper.GetAttributeValue(root, "last_hunt_item").ToInt();

		m_lastHuntRes = (EHuntResult)CXmlHelper.GetAttributeValue(root, "last_hunt_result").ToInt();

		m_appRated = CXmlHelper.GetAttributeValue(root, "app_rated").ToBool();
		
		// The low half goes through uint so that a value stored as a negative int restores its
		// bits without sign-extending into the high half.
		m_lastEnergyUpdateTime = (ulong)CXmlHelper.GetAttributeValue(root, "last_energy_update_time1").ToInt() << 32; // Top half of it.
        m_lastEnergyUpdateTime |= (uint)CXmlHelper.GetAttributeValue(root, "last_energy_update_time2").ToInt();   // Bottom half
		
		// Keys read with defaults may be missing from saves that lack them, and the defaults then
		// apply.
		m_lastGameVersionPlayed = CXmlHelper.GetAttributeValueOrUseDefault(root, "last_game_version_played", "100").ToInt();
		
		m_lastFiveDaysBonusTimestamp = (uint)CXmlHelper.GetAttributeValueOrUseDefault(root, "last_five_days_bonus_time", "0").ToInt();
		m_activeFiveDaysBonusDay = CXmlHelper.GetAttributeValueOrUseDefault(root, "active_five_days_bonus_day", "0").ToInt();

		m_speedModeAvailableTimeMS = CXmlHelper.GetAttributeValueOrUseDefault(root, "speedModeAvailableTimeMS", "0").ToInt();

		m_armorID = CXmlHelper.GetAttributeValueOrUseDefault(root, "armorID", "0").ToInt();
		m_armorDamageProof = CXmlHelper.GetAttributeValueOrUseDefault(root, "armorDamageProof", "0").ToInt();
		m_armorDamageProofMax = CXmlHelper.GetAttributeValueOrUseDefault(root, "armorDamageProofMax", "0").ToInt();
		
		// A saved slot applies only if its id resolves to a weapon. Otherwise the slot keeps its
		// current weapon.
		int activeWeaponId = CXmlHelper.GetAttributeValue(root, "weapon_slot1").ToInt();
		CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(activeWeaponId);
		if(pWeapon != null)
		{
			App.DGH().GetGamePlayManager().SetWeapon01(pWeapon.getId());
		}
		
		activeWeaponId = CXmlHelper.GetAttributeValue(root, "weapon_slot2").ToInt();
		pWeapon = App.WeaponsManager().getWeaponById(activeWeaponId);
		if(pWeapon != null)
		{
			App.DGH().GetGamePlayManager().SetWeapon02(pWeapon.getId());
		}
		
		if(m_huntCredits < 0)
		{
			m_huntCredits = 0;
		}
		
		m_currentFriendGatedMissionID = CXmlHelper.GetAttributeValueOrUseDefault(root, "current_friend_gated_mission_id", "0").ToInt();
	}
	
	private void SaveReputation(XDictionary parent)
	{
		//Clear existing XML for reputation
		XDictionary reput = CXmlHelper.ObtainElement(parent, "reputation");
		reput.data.Clear();

		for(int i = 0; i < m_reputation.Count(); ++i)
		{
			XDictionary fraction = new XDictionary();

			String key;
			// GetAt returns the value for the entry at index i and hands back the faction name
			// through key.
			int value = m_reputation.GetAt(i, out key);
			fraction.Add("name", key);
			fraction.AddInt("reputation", value);
			reput.AddListItem("fraction", fraction);
			fraction = null;
		}
	}

	/// <summary>
	/// Saved values go through ChangeReputation on top of the zeros from InitFactionAttitude. They
	/// are therefore clamped to the current limit, and names of factions no longer registered are
	/// dropped. Example: limit 100 and saved 150 give 100.
	/// </summary>
	private void LoadReputation(XDictionary root)
	{

		XDictionary pReputationRoot = root.Dict("reputation");
		if(!GlobalFunctions.CHECK(pReputationRoot != null, "Can't find reputation node in save xml"))
		{
			return;
		}

		int coll_size = pReputationRoot.ItemCount("fraction");
		for(int i = 0; i < coll_size; i++)
		{
			XDictionary pFractionRoot = pReputationRoot.GetListItem("fraction", i);
			XString type = CXmlHelper.GetAttributeValue(pFractionRoot, "name");
			int reputation = CXmlHelper.GetAttributeValue(pFractionRoot, "reputation").ToInt();
			ChangeReputation(type, reputation);
		}
	}

	private void SaveMissionInfo(XDictionary parent)
	{
		XDictionary mission = CXmlHelper.ObtainElement(parent, "completed_missions");

		for(int i = 0; i < m_completedMissions.Size(); ++i)
		{	
			int mission_id = m_completedMissions.ElementAt(i).id;
			XDictionary x_completed_mission = new XDictionary();
			x_completed_mission.AddInt("id", mission_id);
			// The flag is stored as 1 or 0, and LoadMissionInfo reads it back with ToBool.
			int tranq = m_completedMissions.ElementAt(i).tranquillized ? 1: 0;
			x_completed_mission.AddInt("tranq",  tranq);
			mission.AddListItem("completed_mission", x_completed_mission);
			x_completed_mission = null;
		}
	}
	
	private void LoadMissionInfo(XDictionary root)
	{
		XDictionary pMissionInfosRoot = root.Dict("completed_missions");
		if(!GlobalFunctions.CHECK(pMissionInfosRoot != null, "Can't find completed mission info in save xml"))
		{
			return;
		}
		
		// The list is cleared before loading, so reloading does not duplicate missions.
		m_completedMissions.RemoveAllElements();
		int count = pMissionInfosRoot.ItemCount("completed_mission");
		for(int i = 0; i < count; i++)
		{
			XDictionary pMissionInfoRoot = pMissionInfosRoot.GetListItem("completed_mission", i);
			int id = CXmlHelper.GetAttributeValue(pMissionInfoRoot, "id").ToInt();
			bool tranq = CXmlHelper.GetAttributeValue(pMissionInfoRoot, "tranq").ToBool();
			m_completedMissions.AddElement(new SCompletedMissionInfo(id, tranq));
		}
	}


	/// <summary>
	/// Each entry is keyed by its ammo type string, since CAmmo objects cannot be stored. LoadAmmo
	/// maps the type back through the ammo manager.
	/// </summary>
	private void SaveAmmo(XDictionary parent)
	{
		XDictionary ammosRoot = new XDictionary();
		for(int i = 0;i < m_ammo.Count();i++)
		{
			XDictionary ammoRoot = new XDictionary();
			CAmmo pAmmFirstKey;
			m_ammo.GetAt(i, out pAmmFirstKey);
			GlobalFunctions.ASSERT(pAmmFirstKey != null, "No ammoKey");
			CAmmo pAmmo = (CAmmo)pAmmFirstKey;
			
			XString ammoType = pAmmo.getAmmoType();
			ammoRoot.Add("type", ammoType.ToChar());
			
			ammoRoot.AddInt("count", m_ammo.GetValue(pAmmo));
			ammosRoot.AddListItem("ammo", ammoRoot);
		}
		parent["ammo_info"] = ammosRoot;
	}

	private void LoadAmmo(XDictionary root)
	{
		XDictionary pAmmosRoot = root.Dict("ammo_info");
		if(!GlobalFunctions.CHECK(pAmmosRoot != null, "Can't find ammo info node in save xml"))
		{
			return;
		}
		// Only types present in the save are overwritten. All others keep the zero Init gave them.
		int count = pAmmosRoot.ItemCount("ammo");
		for(int i = 0;i < count;i++)
		{
			XDictionary pAmmoRoot = pAmmosRoot.GetListItem("ammo", i);
			XString type = CXmlHelper.GetAttributeValue(pAmmoRoot, "type");
			int numCount = CXmlHelper.GetAttributeValue(pAmmoRoot, "count").ToInt();
			CAmmo pAmmo = App.AmmoManager().GetAmmoByType(type);
			m_ammo.Set(pAmmo, numCount);
		}
	}

	private void SaveTjPoints(XDictionary parent)
	{
		XDictionary tjRoot = CXmlHelper.ObtainElement(parent, "tapjoy_info");
		for(int i = 0; i < m_tjPointsTotal.Count(); i++)
		{
			XDictionary pointsRoot = new XDictionary();
			String devId;
			int points = m_tjPointsTotal.GetAt(i, out devId);
			pointsRoot.Add("devId", devId);
			pointsRoot.AddInt("points", points);
			tjRoot.AddListItem("tapjoy_points", pointsRoot);
		}
	}

	private void LoadTjPoints(XDictionary root)
	{
		XDictionary pTjRoot = root.Dict("tapjoy_info");
		if(pTjRoot == null)
		{
			return;
		}
		int count = pTjRoot.ItemCount("tapjoy_points");
		for(int i = 0; i < count; i++)
		{
			XDictionary pPointsRoot = pTjRoot.GetListItem("tapjoy_points", i);
			XString devId = CXmlHelper.GetAttributeValue(pPointsRoot, "devId");
			int points = CXmlHelper.GetAttributeValue(pPointsRoot, "points").ToInt();
			m_tjPointsTotal.Set(devId, points);
		}
	}

	private void SaveFriendGiftLasDay(XDictionary pParent)
	{
		if(!GlobalFunctions.CHECK(pParent != null, "Invalid XDictionary pointer"))
		{
			return;
		}
		XDictionary giftsRoot = CXmlHelper.ObtainElement(pParent, "friendGiftsInfo");
		for(int i = 0; i < m_friendGiftLastDay.Count(); i++)
		{
			XDictionary giftRoot = new XDictionary();
			int socialId;
			int lastDay = m_friendGiftLastDay.GetAt(i, out socialId);
			// Friends are written with their numeric client id under "socialID".
			giftRoot.AddInt("socialID", socialId);
			giftRoot.AddInt("lastDay", lastDay);
			giftsRoot.AddListItem("friendGift", giftRoot);
		}
	}

	private void LoadFriendGiftLasDay(XDictionary pRoot)
	{
		if(!GlobalFunctions.CHECK(pRoot != null, "Invalid XDictionary pointer"))
		{
			return;
		}
		XDictionary pGiftsRoot = pRoot.Dict("friendGiftsInfo");
		if(pGiftsRoot == null)
		{
			return;
		}
		int count = pGiftsRoot.ItemCount("friendGift");
		for(int i = 0; i < count; i++)
		{
			XDictionary pGiftRoot = pGiftsRoot.GetListItem("friendGift", i);
			// Entries that carry socialUserGUID are resolved by matching it against the
			// social-network ids in the local user's friend list, with a later match replacing an
			// earlier one. Entries without it use the numeric "socialID". An entry that resolves
			// to no client id is dropped.
			string socialUserGUID = (string)CXmlHelper.GetAttributeValueOrUseDefault(pGiftRoot, "socialUserGUID", "");
			int lastDay = CXmlHelper.GetAttributeValue(pGiftRoot, "lastDay").ToInt();
			int clientId = -1;
			if(socialUserGUID.Length > 0)
			{
				CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
				for(int j = 0; j < friends.size(); j++)
				{
					CNGSRemoteUser pFriend = friends.getElementAt(j);
					if(GlobalFunctions.CHECK(pFriend != null, ""))
					{
						string friendSocialId = ((CStrChar)pFriend.GetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK)).ToString();
						if(friendSocialId == socialUserGUID)
						{
							clientId = pFriend.GetClientID();
						}
					}
				}
			}else
			{
				clientId = pGiftRoot.Int("socialID", -1);
			}

			if(clientId != -1)
			{
				m_friendGiftLastDay.Set(clientId, lastDay);
			}
		}
	}
	
	/// <summary>
	/// Compared with the saved last played version by IsGameVersionNew.
	/// </summary>
	internal static int GAME_VERSION = 130;
	internal static float BASE_MAX_HP = 110;
	internal static float BASE_MAX_ENERGY = 100;
	/// <summary>
	/// Length of one pill's speed mode in milliseconds. Pill counts are the reserve divided by
	/// this.
	/// </summary>
	private static int PILLS_DOSE_MS = 10000;
	
	private int 		m_energy;
	private int 		m_money;
	/// <summary>
	/// Purchased credits, kept in step with the DLC manager's balance. ReduceCredits spends them
	/// only after the starting credits run out.
	/// </summary>
	private int 		m_huntCredits;
	/// <summary>
	/// Starting credits from config. They are spent first and never queued for DLC consumption.
	/// </summary>
	private int         m_huntCeditsInitial;
	private int 		m_xp;
	private int 		m_level;
	private int 		m_hp;
	private int 		m_medkits;
	private int         m_tutorialState;

	/// <summary>
	/// 64-bit time of the last energy grant, saved as two 32-bit halves.
	/// </summary>
	private ulong        m_lastEnergyUpdateTime;

	private int         m_lastHuntCameraId;
	private EHuntResult m_lastHuntRes;

	private uint        m_lastDailyBonusTimestamp;
	private int         m_dailyBonusRow;

	private uint        m_lastFiveDaysBonusTimestamp;
	/// <summary>
	/// Index of the next five-day bonus to grant, from 0 to 4.
	/// </summary>
	private int         m_activeFiveDaysBonusDay;
	private int         m_fiveDayBonusTeaserLastDay;

	private bool        m_appRated;

	private int 		m_lastGameVersionPlayed;
	private bool        m_isFirstGameStart;

	private int         m_currentFriendGatedMissionID;

	private uint        m_lastTimestampFromServer;
	
	private CAvatar 	m_pAvatar;

	private bool          m_AuthenticationSubmitted;
	private bool          m_PlayerNameReceived;

	private int m_thisGameSessionBounties;

	/// <summary>
	/// Time per energy unit from config, and the divisor in Update.
	/// </summary>
	int m_oneEnergyRestoreTimeSec;
	/// <summary>
	/// Time until the next energy unit, as last computed by Update.
	/// </summary>
	int m_oneEnergyRestoreTimeLeft;
	
	bool m_wasShotAt;
	
	CPlayerGameStats m_playerGameStats = new CPlayerGameStats();
	CChallengeStats m_pChallengeStats;
	
	/// <summary>
	/// Gate for Save. It is false while Init and Load run.
	/// </summary>
	bool m_initialized;
	
	
	/// <summary>
	/// Cover is a settled state plus an in-progress transition. StartCover sets the transition and
	/// EndCover settles it.
	/// </summary>
	EProgressType 	m_progressType;
	EStateType 		m_stateType;

	/// <summary>
	/// Active speed-mode time and the pill reserve, both in milliseconds.
	/// </summary>
	int m_speedModeTimeMS;
	int m_speedModeAvailableTimeMS;
	bool m_lastSpeedModeState;

	int m_armorID;
	/// <summary>
	/// Armor value scaled by 1000 by SetArmor, along with its refill maximum.
	/// </summary>
	int m_armorDamageProof;
	int m_armorDamageProofMax;

	SLastBeforeHuntInfo m_lastBeforeHuntInfo = new SLastBeforeHuntInfo();
	
	/// <summary>
	/// Data shown before a hunt. In this class only Init touches it, clearing the two image fields.
	/// </summary>
	public class SLastBeforeHuntInfo
	{
		public ICRenderSurface extraImage;
		public string extraImageId;
		public int energy;
		public int xp;
		public int money;
		public XString titleText = new XString();
		public XString message = new XString();
		
		public int targetUserId;
		public CStrWChar targetFBUserId = new CStrWChar();
		
		public bool hasBonus;
		
		public SLastBeforeHuntInfo()
		{
			targetUserId = -1;
		}
	};
	
	/// <summary>
	/// Bullet counts keyed by ammo object. SetAmmoForWeaponId and LoadAmmo look the key up through
	/// the ammo manager by type.
	/// </summary>
	HashTable<CAmmo, int> 			 	m_ammo = new HashTable<CAmmo, int>();

	CVector<CMedicant>  m_medicant = new CVector<CMedicant>();

	int 				m_lastHarmfullUnitGUID;

	/// <summary>
	/// When set, this weapon and its counter override all ammo lookups.
	/// </summary>
	CDH_Weapon m_pEstimatedWeapon;
	int m_estimatedWeaponAmmoCount;

	/// <summary>
	/// OnMissionFinished always stores tranquillized as false. Only LoadMissionInfo can set it true
	/// from a save.
	/// </summary>
	private class SCompletedMissionInfo
	{
		public SCompletedMissionInfo(int i, bool t)
		{
			id = i;
			tranquillized = t;
		}
	    public int  id;
	    public bool tranquillized;
	};
	
	CVector<SCompletedMissionInfo> m_completedMissions = new CVector<SCompletedMissionInfo>();
	
	CVector<int>  					m_unlockedInformants = new CVector<int>();

	/// <summary>
	/// Reputation per faction name, seeded by InitFactionAttitude and clamped by ChangeReputation.
	/// </summary>
	HashTable<string, int> 		    m_reputation = new HashTable<string, int>();
	
	private XString m_PlayerName = new XString();

	CVector<int> m_friendsGuildInvite = new CVector<int>();
	/// <summary>
	/// Points per device id. Only the current device's entry is read or written, but every entry is
	/// saved.
	/// </summary>
	HashTable<string, int> 		    m_tjPointsTotal = new HashTable<string, int>();
	/// <summary>
	/// Last gift day per friend client id. A stored zero reads back as -1.
	/// </summary>
	HashTable<int, int>				m_friendGiftLastDay = new HashTable<int, int>();
}
