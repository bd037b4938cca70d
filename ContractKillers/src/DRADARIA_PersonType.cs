/*
 * Holds one person type read from an XML node: a name; shared visual-character, nationality and
 * optional weapon types looked up by name from their managers; a player level range; base XP, HP
 * and accuracy; and a civilian-spawn flag. Parsing runs once in the constructor and asserts the
 * values are in range, after which the object is only read through its getters.
 */
using com.zenmetor.shared;

public class DRADARIA_PersonType : ICDisposable
{
    private XString m_name = new XString();
	private CVisualCharacterType m_pVisualCharacter;
	private CNationalityType m_pNationality;
	private CEnemyWeaponType m_pEnemyWeapon;
	private int m_level_range_min;
	private int m_level_range_max;
	private int m_baseXP;
	private int m_baseHP;
	private float m_baseAccuracy;
	/// <summary>
	/// Not set in the constructor, so it stays false unless ParseInfo reads spawn_civilians.
	/// </summary>
	private bool m_spawnCivilians;

	public DRADARIA_PersonType( XDictionary pNode )
	{
		m_pVisualCharacter = null;
		m_pNationality = null;
		m_pEnemyWeapon = null;
		m_level_range_min = 0;
		m_level_range_max = 0;
		m_baseXP = 0;
		m_baseHP = 0;
		m_baseAccuracy = 0;

		Parse( pNode );
	}

	public virtual void Dispose()
	{
	}

	public XString GetName()
	{
		return m_name;
	}
	
	public CVisualCharacterType GetVisualObject()
	{
		return m_pVisualCharacter;
	}

	public CNationalityType GetNationality()
	{
		return m_pNationality;
	}

	public CEnemyWeaponType GetWeapon()
	{
		return m_pEnemyWeapon;
	}

	public int GetBaseXP()
	{
		return m_baseXP;
	}

	public int GetBaseHP()
	{
		return m_baseHP;
	}

	public int GetPlayerLevelMin()
	{
		return m_level_range_min;
	}

	public int GetPlayerLevelMax()
	{
		return m_level_range_max;
	}

	public bool AllowToSpawnCivilians()
	{
		return m_spawnCivilians;
	}

	public float GetBaseAccuracy()
	{
		return m_baseAccuracy;
	}

	public bool IsSuitableForPlayerLevel( int playerLevel )
	{
		// Both ends are inclusive: with a range of 3 to 5, levels 3 and 5 pass and 6 fails.
		if( playerLevel >= m_level_range_min && playerLevel <= m_level_range_max )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	// ==Sub funs=============
	private void Parse( XDictionary pNode )
	{
		GlobalFunctions.ASSERT( pNode != null, "Algorithm works wrong. This pointer must be non zero" );
		
		m_name = CXmlHelper.GetAttributeValue(pNode, "name");

		// The name sits on the node itself, while all stats come from its info child.
		XDictionary pInfo = pNode.Dict("info");

		GlobalFunctions.ASSERT( pInfo != null, "Xml-file doesn't contain 'info' section" );

		ParseInfo(pInfo);
	}

	private void ParseInfo(XDictionary pNode)
	{
		if( !GlobalFunctions.CHECK( pNode != null, "Invalid poointer" ) )
		{
			return;
		}
		
		XString visualCharacterName = CXmlHelper.GetAttributeValue(pNode, "visualCharacter");
		m_pVisualCharacter = App.VisualCharacterTypeManager().GetType(ref visualCharacterName);

		GlobalFunctions.ASSERT(m_pVisualCharacter != null, "You should assing name of visualCharacter for this person");
		
		XString nationalityName = CXmlHelper.GetAttributeValue(pNode, "nationality");
		m_pNationality = App.NationalityTypeManager().GetType(ref nationalityName);

		GlobalFunctions.ASSERT( m_pNationality != null, "You should assing name of nationality for this person" );
		
		XString weaponName = CXmlHelper.GetAttributeValue(pNode, "weapon");
		// The weapon is looked up only when a name is given; an empty name leaves m_pEnemyWeapon
		// null, so GetWeapon callers must handle null.
		if(weaponName.Len() > 0)
		{
			m_pEnemyWeapon = App.EnemyWeaponTypeManager().GetType(ref weaponName);
		}
		
		m_level_range_min = CXmlHelper.GetAttributeValue(pNode, "level_range_min").ToInt();
		m_level_range_max = CXmlHelper.GetAttributeValue(pNode, "level_range_max").ToInt();

		m_baseXP = CXmlHelper.GetAttributeValue(pNode, "base_xp").ToInt();
		m_baseHP = CXmlHelper.GetAttributeValue(pNode, "base_hp").ToInt();

		m_baseAccuracy = CXmlHelper.GetAttributeValue(pNode, "base_accuracy").ToFloat();

		m_spawnCivilians = CXmlHelper.GetAttributeValue(pNode, "spawn_civilians").ToBool();

		// The range checks run after every value is read, so a bad value still leaves the other
		// fields parsed.
		GlobalFunctions.ASSERT( m_level_range_min >= 0, "Wrong level_range_min value" );
		
		GlobalFunctions.ASSERT( m_level_range_max >= 0, "Wrong level_range_max value" );
		
		// Together with the checks above this requires 0 <= min <= max, which
		// IsSuitableForPlayerLevel assumes.
		GlobalFunctions.ASSERT( m_level_range_min <= m_level_range_max, "Wrong level range" );

		GlobalFunctions.ASSERT( m_baseXP >= 0, "Base XP have to be more than zero" );
		
		GlobalFunctions.ASSERT( m_baseHP >= 0, "Base HP have to be more than zero" );

		// Accuracy is a fraction from 0 to 1 inclusive, not a percentage.
		GlobalFunctions.ASSERT( m_baseAccuracy >= 0.0f && m_baseAccuracy <= 1.0f, "Base Accuracy have to be in range of [0..1]" );
	}
}
