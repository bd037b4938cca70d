/*
 * Represents one person on the map, pairing a CUnitBody with a CUnitMind and forwarding ticks to
 * both while the unit is still handled. HP is set at construction from the person type's base HP
 * times a progress coefficient. A hit is applied in steps that share m_damageInfo:
 * CalcDamageAndKillingPosibility fills it, SetHitType adds the zone, and ReceivedDamage applies
 * it, updating stats and calling the mind's OnDeath when HP reaches zero. Init must follow the
 * constructor so the mind, body and behaviour executor are bound to this unit.
 */
using System;
using com.zenmetor.m3g;

public class CUnit
{
	/// <summary>
	/// Each constructor takes the current value and then increments it, so units built one after
	/// another get consecutive GUIDs.
	/// </summary>
	internal static int g_unitGUID;

	/// <summary>
	/// Holds the pending hit between the damage calculation and ReceivedDamage. One instance is
	/// reused for every hit.
	/// </summary>
	private class  SDamageInfo
	{
        public vec3 harmSourcePos = new vec3();
		public CDH_Weapon pWeapon;
		public int damage;
        public EHitType hitType;
		public bool bCanBeKilled;

        /// <summary>
        /// Because hitType returns to HIT_REGULAR here, SetHitType has to be called after
        /// CalcDamageAndKillingPosibility, or ReceivedDamage will never see a headshot.
        /// </summary>
        public void Cleanup()
        {
            harmSourcePos.x = 0;
            harmSourcePos.y = 0;
            harmSourcePos.z = 0;
            pWeapon = null;
            damage = 0;
            hitType = EHitType.HIT_REGULAR;
            bCanBeKilled = false;
        }
	};

	private CUnitBody m_body;
	private CUnitMind m_mind;
	private EUnitMindType m_mindType;
    private EPersonAnimWeaponType m_animWeapon;
    private XString m_screenName = new XString();

    private EHitType m_cachedHitType;
	private SDamageInfo m_damageInfo = new SDamageInfo();
	private CSquad m_pSquad;
	private int m_hitPoints;
	private int m_maxHitPoints;
	/// <summary>
	/// HP divided by max HP, so normally between 0 and 1. It stays 0 until the first Tick or
	/// ReceivedDamage recalculates it.
	/// </summary>
	private float m_relativeHp;
	private bool m_isCriticalHpLevel;
	private bool m_bIsDead;
	private bool m_bIsTranquillized;
	private bool m_bIsDuringNeutralization;
	private bool m_bIsRequiredRemove;
	private bool m_bIsRunAway;
	private bool m_cachedPickResult;
	private bool m_wasInCover;
	private bool m_bIsWounded;
	/// <summary>
	/// XP that the unit's death added to the hunting totals, measured in ReceivedDamage.
	/// </summary>
	private int m_xpGainedFromUnit; 
	private int m_guid;

	public CUnit(DRADARIA_PersonType pType, CPathCalculator pPathCalc, CGameAIMap pMap)
	{
		m_body = new CUnitBody(pType, pMap);
		m_mind = new CUnitMind(pPathCalc);
		m_mindType = EUnitMindType.UNIT_MIND_TYPE_CIVILIAN;
		m_cachedHitType = EHitType.HIT_REGULAR;
		m_pSquad = null;
        m_animWeapon = EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_PISTOL;
		m_relativeHp = 0;
		m_isCriticalHpLevel = false;
		m_bIsDead = false;
		m_bIsTranquillized = false;
		m_bIsDuringNeutralization = false;
		m_bIsRequiredRemove = false;
		m_bIsRunAway = false;
		m_cachedPickResult = false;
		m_wasInCover = false;
		m_bIsWounded = false;
		m_xpGainedFromUnit = 0;
		// GUID of the unit calculate here
		m_guid = g_unitGUID++;

		// Sets both current and max HP, so the unit starts at full health.
		CalculateHP(pType);
        if (pType.GetWeapon() != null)
        {
            SetAnimWeapon(pType.GetWeapon().GetCharacterAnimationType());
        }
	}
	
	public virtual void  Dispose()
	{
		m_body.Dispose();
		m_mind.Dispose();
	}

	/// <summary>
	/// The mind is initialised before the body, and the logic executor is attached last, once both
	/// know their owner.
	/// </summary>
	public void  Init(EUnitMindType mindType, int mapPointID, bool isScripted, bool isInSquad)
	{
		m_mindType = mindType;
		m_mind.Init(this);
		m_body.Init(this, mapPointID);
		InitBehaviour(isScripted, isInSquad);
	}
	
	public void  InitBehaviour(bool isScripted, bool isInSquad)
	{
		switch (m_mindType)
		{
			case EUnitMindType.UNIT_MIND_TYPE_CIVILIAN:
				CCivilianLogicExecutor.AddCivilianLogicExecutor(m_mind);
				break;
			case EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION:
				CWarriorLogicExecutor.AddWarriorLogicExecutor(m_mind, isInSquad);
				break;
			case EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS:
				CBossLogicExecutor.AddBossLogicExecutor(m_mind, isScripted);
				break;
			default:
				GlobalFunctions.ASSERT(false, "Unknown type of unit's mind");
				break;
		}
	}

	public void  Tick(int timeMS)
	{
		// Uses integer division, so a 50 ms tick becomes 16 ms in slow mode unless the player's
		// speed mode is active.
		if (App.DGH().getCSwerveGame().IsSlowMode() && !DRADARIA_Player.GetInstance().IsSpeedMode())
			timeMS /= 3;
		// Dead, tranquillized or removed units skip all updates, so their relative HP stays
		// frozen.
		if (!CanBeHandled())
			return ;
		CalculateRelativeHP();
		m_body.Tick(timeMS);
		m_mind.Tick(timeMS);
	}
	
	public int GetGUID()
	{
		return m_guid;
	}
	
	/// <summary>
	/// Caches both the result and the hit zone so GetPickInfo can report them later without picking
	/// again. ResetPickInfo clears only the boolean.
	/// </summary>
	public bool  Pick(float x, float y, float obstacleDistance, ref com.zenmetor.m3g.Camera camera)
	{
		EHitType hitType_ = EHitType.HIT_REGULAR;
		m_cachedPickResult = m_body.Pick(x, y, obstacleDistance, ref camera, ref hitType_);
		m_cachedHitType = hitType_;
		return m_cachedPickResult;
	}
	
	public bool  SpreadPick(ref com.zenmetor.m3g.Camera camera, ref com.zenmetor.m3g.Group collisionGeometry)
	{
		EHitType hitType_ = EHitType.HIT_REGULAR;
		m_cachedPickResult = m_body.SpreadPick(ref camera, ref collisionGeometry, ref hitType_);
		m_cachedHitType = hitType_;
		return m_cachedPickResult;
	}
	public void  ResetPickInfo()
	{
		m_cachedPickResult = false;
	}
	public bool  GetPickInfo(ref EHitType pHitType)
	{
		pHitType = m_cachedHitType;
		return m_cachedPickResult;
	}
	
	public bool  CanBeKilled()
	{
		return m_damageInfo.bCanBeKilled;
	}
	/// <summary>
	/// m_damageInfo is cleared first, so a null weapon leaves zero damage and no possible kill. A
	/// tranquillizer, or a unit already being neutralized, records only the weapon and counts no
	/// hit statistics.
	/// </summary>
	public void  CalcDamageAndKillingPosibility(EHitType hitType, CDH_Weapon pWeapon)
	{
		m_damageInfo.Cleanup();

		if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid pointer to weapon"))
			return ;

		m_damageInfo.pWeapon = pWeapon;
		if (m_bIsDuringNeutralization || pWeapon.isTranquillize())
			return ;

		m_damageInfo.damage = GetDamageByHitZone(hitType, pWeapon.damage());
		// A prediction only, since HP changes later in ReceivedDamage. Example: 100 HP and a base
		// damage of 60 on HIT_VITAL gives 120, so the hit can kill. HIT_KILLZONE damage equals the
		// current HP, so it always can.
		m_damageInfo.bCanBeKilled = (m_hitPoints <= m_damageInfo.damage);

		DRADARIA_Player.GetInstance().GetGameStats().RegisterHit(this, m_damageInfo.pWeapon);
		// The hit counts as primary only when this is the same object as the manager's first
		// weapon. Any other weapon counts as secondary.
		if (App.DGH().GetGamePlayManager().GetWeapon01() == m_damageInfo.pWeapon)
		{
			App.HuntingInfo().AddPrimaryWeaponHits(1);
		}
		else
		{
			App.HuntingInfo().AddSecondaryWeaponHits(1);
		}

		if (m_damageInfo.bCanBeKilled)
		{
			if (App.DGH().GetGamePlayManager().GetWeapon01() == m_damageInfo.pWeapon)
			{
				App.HuntingInfo().AddPrimaryWeaponKills(1);
			}
			else
			{
				App.HuntingInfo().AddSecondaryWeaponKills(1);
			}
		}
	}
	
	/// <summary>
	/// Takes the damage directly, with no weapon check, hit-zone scaling or hit statistics. A
	/// tranquillizer weapon passed here is still handled by ReceivedDamage.
	/// </summary>
	public void  CalcDamageAndKillingPosibility(int damage, CDH_Weapon pWeapon)
	{
		m_damageInfo.Cleanup();

		m_damageInfo.pWeapon = pWeapon;
		if (m_bIsDuringNeutralization)
			return ;

		m_damageInfo.damage = damage;
		m_damageInfo.bCanBeKilled = (m_hitPoints <= m_damageInfo.damage);
	}
	
	public void  ReceivedDamage()
	{
		if (m_bIsDuringNeutralization)
			return ;

		// The tranquillizer path hands the weapon's HP speed to the mind and returns before any HP
		// loss, sound or effect.
		if (m_damageInfo.pWeapon != null && m_damageInfo.pWeapon.isTranquillize())
		{
			m_mind.OnTranquillize(m_damageInfo.pWeapon.getTranquillizingHPSpeed());
			return ;
		}

		WindowApp.HandleTunnelCommand(0xD166D7CD, (Object)m_damageInfo.damage, null, null);

		// HP is clamped at 0, so overkill damage never goes negative.
		m_hitPoints -= m_damageInfo.damage;
		if (m_hitPoints < 0)
			m_hitPoints = 0;

		// Civilians are zeroed by any hit that reaches this point, even one that does 0 damage.
		if (m_mindType == EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
			m_hitPoints = 0;

		CalculateRelativeHP();
		
		bool isKillingShot = false;

		if (EHitType.HIT_KILLZONE == m_damageInfo.hitType)
		{
            WindowApp.HandleTunnelCommand(0xE3741F88, null, null, null);
			App.HuntingInfo().AddHeadshots(1);

			if (m_damageInfo.pWeapon != null)
			{
				// Set only when a weapon is known. It marks the shot as a kill for the cover
				// challenge and for RegisterKill, even apart from the HP check.
				isKillingShot = true;
				DRADARIA_Player.GetInstance().GetGameStats().RegisterHeadshot(m_damageInfo.pWeapon);
			}
			if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == m_mindType && !App.DGH().getCSwerveGame().GetHUD().isScopeMode())
				App.DGH().getCSwerveGame().SetSlowMode(true);

			if (GetBody().IsRunning() && m_mindType != EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
				App.TrickShotManager().RegisterEvent(CTrickShotManager.EEvent.EVENT_HEAD_SHOT_WHILE_RUNNING);
		}

		m_mind.OnReceiveDamage();

		// The cover challenge counts only non-civilian kills made before the unit ever called
		// OnTakeCover.
		bool bHitIsKilled = isKillingShot || (m_hitPoints == 0);
		if( m_mindType != EUnitMindType.UNIT_MIND_TYPE_CIVILIAN )
		{
			if (bHitIsKilled && !m_wasInCover)
			{
				DRADARIA_Player.GetInstance().GetChallengeStats().AddKillsBeforeTakeCoverInMission(1);
			}
		}

		// The death bookkeeping runs only on the hit that brings HP to 0. Civilians, bosses and
		// minions each update different counters.
		if (m_hitPoints == 0)
		{
			m_hitPoints = 0;

			float distanceToUnit = App.DGH().getCSwerveGame().GetDistanceToUnit(this);
			if (m_mindType == EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
			{
				DRADARIA_Player.GetInstance().GetGameStats().AddCiviliansKilled(1);
				DRADARIA_Player.GetInstance().GetChallengeStats().RegisterKill(this, m_damageInfo.pWeapon, isKillingShot, !m_bIsWounded, (int)distanceToUnit);
			}
			else
			{
				if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == m_mindType)
				{
					DRADARIA_Player.GetInstance().GetGameStats().AddTargetsKilled(1);
					
					if (IsRunAway())
                        DRADARIA_Player.GetInstance().GetGameStats().RegisterEscapingKill();
				}
				else if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION == m_mindType)
				{
					DRADARIA_Player.GetInstance().GetGameStats().AddEnemyKilled(1);
				}

				DRADARIA_Player.GetInstance().GetChallengeStats().RegisterKill(this, m_damageInfo.pWeapon, isKillingShot, !m_bIsWounded, (int)distanceToUnit);
				DRADARIA_Player.GetInstance().GetGameStats().RegisterEnemyKill();
			}

			// The XP granted while the mind runs OnDeath is measured as a difference. Example:
			// 1200 before and 1450 after stores 250.
			int xpGainedBeforeMarkAsDead = App.HuntingInfo().GetXpGained();
			m_mind.OnDeath(App.DGH().getCSwerveGame().GetCurrentCameraPos());

            m_xpGainedFromUnit = App.HuntingInfo().GetXpGained() - xpGainedBeforeMarkAsDead;
		}

		// Runs on every applied hit, killing ones included. m_bIsWounded is set last, so
		// RegisterKill receives true for its unwounded flag only when the first applied hit kills.
		App.DGH().getCSwerveGame().ShowUnitInfo(this, m_damageInfo.damage);
		if ( EHitType.HIT_KILLZONE == m_damageInfo.hitType )
			App.SoundManager().PlaySound("IDM_HEADSHOT", false, false);
		else
			this.PlayWoundingSound();
		this.GetBody().DrawHitEffect();
		m_bIsWounded = true;
	}

	public void SetHitType(EHitType hitType)
	{
		m_damageInfo.hitType = hitType;
	}
	
	public CUnitBody GetBody()
	{
		return m_body;
	}
	
	public CUnitMind GetMind()
	{
		return m_mind;
	}

	public void SetScreenName(XString name)
	{
		m_screenName = name;
	}
	
	public XString GetScreenName()
	{
		return m_screenName;
	}
	
	/// <summary>
	/// Any HP below max selects the wounded run, whatever isRun says. Otherwise the choice depends
	/// on isRun and the visual's gender.
	/// </summary>
	public void  GetMovementAnimParam(out float pSpeed, out EPersonAnimType pAnimType, bool isRun)
	{
		if (GetHP() < GetHPMax())
        {
			pSpeed = CVisualCharacterType.GetRunWoundSpeed();
			pAnimType = EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOUND;
		}
		else if (isRun)
		{
			if (m_body.GetPersonType().GetVisualObject().IsMan())
			{
				pSpeed = CVisualCharacterType.GetRunSpeedMan();
				pAnimType = EPersonAnimType.PERSON_ANIM_TYPE_RUN_MAN;
			}
			else
			{
				pSpeed = CVisualCharacterType.GetRunSpeedWoman();
				pAnimType = EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOMAN;
			}
		}
		else
		{
			if (m_body.GetPersonType().GetVisualObject().IsMan())
			{
				pSpeed = CVisualCharacterType.GetWalkSpeedMan();
				pAnimType = EPersonAnimType.PERSON_ANIM_TYPE_WALK_MAN;
			}
			else
			{
				pSpeed = CVisualCharacterType.GetWalkSpeedWoman();
				pAnimType = EPersonAnimType.PERSON_ANIM_TYPE_WALK_WOMAN;
			}
		}
    }

    public EUnitMindType GetMindType()
    {
        return m_mindType;
    }

    public int GetHP()
    {
        return m_hitPoints;
    }
    public int GetHPMax()
    {
        return m_maxHitPoints;
    }

	public int GetXPGainedFromUnit()
	{
		return m_xpGainedFromUnit;
	}

	public float GetRelativeHp()
	{
		return m_relativeHp;
	}

	public bool IsCriticalHpLevel()
	{
		return m_isCriticalHpLevel;
	}

    /// <summary>
    /// A unit is handled only while it is not dead, not tranquillized and not marked for removal.
    /// </summary>
    public bool CanBeHandled()
    {
        return !IsDead() && !IsTranquillized() && !IsReqiredRemove();
    }

    public bool IsDead()
    {
        return m_bIsDead;
    }
    public bool IsTranquillized()
    {
        return m_bIsTranquillized;
    }
    public bool IsReqiredRemove()
    {
        return m_bIsRequiredRemove;
    }
	public bool IsDuringNeutralization()
	{
		return m_bIsDuringNeutralization;
	}

	public bool IsRunAway()
	{
		return m_bIsRunAway;
	}

    public void  MarkAsDead()
    {
        m_bIsDead = true;
    }
    public void  MarkAsTranquillized()
    {
        m_bIsTranquillized = true;
    }
	public void  MarkAsDuringNeutralization()
	{
		m_bIsDuringNeutralization = true;
	}
    /// <summary>
    /// Non-civilians that are removed are reported to the progress system as escaped enemies.
    /// </summary>
    public void  MarkAsRemoved()
    {
        m_bIsRequiredRemove = true;
		if (m_mindType != EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
		{
			App.ProgressSystem().RegisterGameEvent(CProgressSystem.EGameEvent.GAME_EVENT_ENEMY_ESCAPED, 0, -1);
		}
    }
	public void  MarkAsRunAway()
	{
		m_bIsRunAway = true;
	}
	
	public EPersonAnimWeaponType GetAnimWeapon()
	{
		return m_animWeapon;
	}

	public void  SetAnimWeapon(EPersonAnimWeaponType weapon)
	{
		GlobalFunctions.ASSERT((EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_PISTOL <= weapon) && (weapon < EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT), "Wrong unit's weapon type");
		m_animWeapon = weapon;
	}
	
	/// <summary>
	/// A null squad is rejected before the assignment. Assigning a second squad trips the
	/// repeated-initialization assert.
	/// </summary>
	public void  SetSquad(CSquad pSquad)
	{
		if (!GlobalFunctions.CHECK(pSquad != null, "Invalid Squad pointer"))
			return ;

		GlobalFunctions.ASSERT(m_pSquad == null, "Repeated initialization");
		m_pSquad = pSquad;
	}
	
	public CSquad GetSquad()
	{
		return m_pSquad;
	}
	
	public void  OnTakeCover()
	{
		m_wasInCover = true;
	}
	
	public bool  WasInCover()
	{
		return m_wasInCover;
	}
	
	/// <summary>
	/// The result is truncated toward zero. Example: a base of 80 with a coefficient of 1.3 gives
	/// 104.
	/// </summary>
	private void  CalculateHP(DRADARIA_PersonType pType)
	{
        if (!GlobalFunctions.CHECK(pType != null, "Invalid DRADARIA_PersonTypet pointer"))
            return ;

        float basehp = pType.GetBaseHP();
        float levelForkFormula = App.ProgressSystem().GetLevelForkFormulaCoef(true);
		// A negative product resets current HP to 0, but max HP keeps the computed value.
		m_hitPoints = (int)(basehp * levelForkFormula);
		m_maxHitPoints = m_hitPoints;

		if (!GlobalFunctions.CHECK(m_hitPoints >= 0, "Incorrect initital value of m_hitPoints"))
		{
			m_hitPoints = 0;
		}
	}
	
	/// <summary>
	/// Example with a base of 30: regular 30, vital 60, armor 15 (31 gives 15 by integer division).
	/// A killzone hit ignores the base and returns the current HP. Unknown zones return 0.
	/// </summary>
	private int GetDamageByHitZone(EHitType hitType, int baseDamage)
	{
		switch (hitType)
		{
		case EHitType.HIT_REGULAR:
			return baseDamage;
		case EHitType.HIT_KILLZONE:
			return m_hitPoints;
		case EHitType.HIT_VITAL:
			return baseDamage*2;
		case EHitType.HIT_ARMOR:
			return baseDamage/2;
		default:
			GlobalFunctions.ASSERT(false, "Unknown type of hit zone");
			break;
		}

        return 0;
	}
	
	/// <summary>
	/// The critical flag is set below 1 percent. Example: 1 of 150 HP gives 0.0067, which is
	/// critical, while 2 of 150 gives 0.0133, which is not.
	/// </summary>
	private void  CalculateRelativeHP()
	{
        const float LowBorder = 0.01f;

		int HP = GetHP();
		int HPMax = GetHPMax();

		// When max HP is not positive, the old relative HP and critical flag are left unchanged.
		if (!GlobalFunctions.CHECK((HPMax > 0), "Inconsistent behaviour. Unit's max HP must be more than zero"))
			return ;

		m_relativeHp = ((float)HP)/HPMax;

		m_isCriticalHpLevel = (m_relativeHp < LowBorder);
	}

	private void PlayWoundingSound ()
	{
		// Exactly 50 percent counts as low health. Example: 75 of 150 HP gives 50, so the
		// low-health keyset is chosen. When max HP is 0, the percentage is treated as 0.
		float HPpercents = m_maxHitPoints == 0 ? 0 : (float) (100 * m_hitPoints) / m_maxHitPoints;
		bool man = GetBody ().GetPersonType ().GetVisualObject ().IsMan ();
		string keyset;

		if (man)
		{
			if (HPpercents > 50)
				keyset = "KEYSET_SOUND_MEN_HIT_FULL_HEALTH";
			else
				keyset = "KEYSET_SOUND_MEN_HIT_LOW_HEALTH";
		}
		else
		{
			if (HPpercents > 50)
				keyset = "KEYSET_SOUND_WOMEN_HIT_FULL_HEALTH";
			else
				keyset = "KEYSET_SOUND_WOMEN_HIT_LOW_HEALTH";
		}

        App.SoundManager().PlayRandomSound(keyset, false);
	}

	private void  PlayTranquilizingSound()
	{
        App.SoundManager().PlaySound("IDM_MEN_HIT1_37", false, false);
	}
}
