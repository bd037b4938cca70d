/*
 * Grants a bonus for each of five days as described in a config XML. Days 0 to 3 pay a fixed cash
 * amount read from the "day" nodes. Day 4 rolls against the weighted "fifth_day" entries and gives
 * a weapon, cash, credits or medkits. GiveBonus records the active day, pays through the player
 * singleton and logs each payout to analytics, and the label of the fifth-day reward is kept in
 * m_chanceString for later messages. The constructor parses both sections before GiveBonus or the
 * name getters can be used.
 */
using com.zenmetor.shared;

public class CFiveDaysBonus
{

internal static string  BONUS_FILENAME  = "res/common/configs/five_days_bonus.xml";

     public CFiveDaysBonus()
	{
		// -1 marks that no bonus has been given yet.
		m_activeDay = -1;
		m_activeChance = -1;
		XDictionary pRootNode = DataLoader.Instance.LoadDictFromTextFile(BONUS_FILENAME, "fiveDaysBonus") as XDictionary;
		GlobalFunctions.ASSERT(pRootNode != null, "Can't load FiveDaysBonus data file");
		ParseFourDay(pRootNode);
		ParseFifthDay(pRootNode);
	}

	public void GiveBonus(int day)
	{
		// Valid days are 0 to 4; any other value is rejected without paying.
		if(GlobalFunctions.CHECK(day >= 0 && day < 5, "Day number must be more or equal to zero and less tha five") == false)
		{
			return;
		}
		m_activeDay = day;
		
		if(m_activeDay < 4)
		{
			XString str2 = XString.Format("Cash {0}", m_day[m_activeDay].cash);
			CGameAnalytics.logDailyBonus(str2, m_activeDay);
			DRADARIA_Player.GetInstance().AddMoney(m_day[m_activeDay].cash);
		}
		else
		{
			// The fifth-day entries are checked in file order against a running total of their
			// probabilities. Example: with probabilities 50, 30 and 20 and randNum 65, the first
			// total of 50 is not above 65 but the next total of 80 is, so entry 1 is given.
			int randNum = CRandGen.GetInstance().GetRandRange(0, 100);
			int probability = 0;
			for(int i = 0; i < m_fifthDayInfo.Size(); ++i)
			{
				probability += m_fifthDayInfo[i].probability;
				if(randNum < probability)
				{
                    GiveChance(i);
					return;
				}
			}
			// Reached only when the probabilities sum to no more than the rolled number, in which
			// case nothing is paid.
			GlobalFunctions.ASSERT(false, "Algorithm works wrong. None case has been selected");
		}
	}

	public int GetDay()
	{
		return m_activeDay;
	}

	/// <summary>
	/// Day 4's icon shows a generic chance label because its actual reward is only known once it
	/// has been rolled.
	/// </summary>
	public XString GetDayBonusNameForIcon(int day)
	{
		if(day < 4)
		{
            return XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_MONEY"), m_day[day].cash);
		}
		else
		{
			return (XString)Window.ResString("IDS_FIVE_DAYS_BONUS_CHANCE");
		}
	}

	public XString GetDayBonusNameForMessage(int day)
	{
		if(day < 4)
		{
			return XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_MONEY"), m_day[day].cash);
		}
		else
		{
			// Holds the last rolled fifth-day reward, so it is meaningful only after GiveBonus(4).
			return m_chanceString;
		}
	}

	public XString GetChanceString()
	{
		return m_chanceString;
	}

	void ParseFourDay(XDictionary pRootNode)
	{
		if(GlobalFunctions.CHECK(pRootNode != null, "Invalid root node") == false)
		{
			return;
		}
		int dayCount = pRootNode.ItemCount("day");
		for(int i = 0; i < dayCount; ++i)
		{
			// Only four fixed-cash days fit in m_day, so a fifth "day" node stops parsing at that
			// point.
			if(GlobalFunctions.CHECK(i >= 0 && i < 4, "Total count of days has to be less than 4") == false)
			{
				return;
			}
			XDictionary pDayNode = pRootNode.GetListItem("day", i) as XDictionary;
			m_day[i].cash = CXmlHelper.GetAttributeValue(pDayNode, "cash").ToInt();
		}
	}

	void ParseFifthDay(XDictionary pRootNode)
	{
		if(GlobalFunctions.CHECK(pRootNode != null, "Invalid root node") == false)
		{
			return;
		}
		m_fifthDayInfo.EnsureCapacity(5);
		int dayCount = pRootNode.ItemCount("fifth_day");
		for(int i = 0; i < dayCount; ++i)
		{
			XDictionary pDayNode = pRootNode.GetListItem("fifth_day", i) as XDictionary;
			SFifthDay element = new SFifthDay();
			
			element.probability = CXmlHelper.GetAttributeValue(pDayNode, "probability").ToInt();
			element.cash = CXmlHelper.GetAttributeValue(pDayNode, "cash").ToInt();
			element.credits = CXmlHelper.GetAttributeValue(pDayNode, "credits").ToInt();
			element.medkits = CXmlHelper.GetAttributeValue(pDayNode, "medkits").ToInt();
			element.weaponID = CXmlHelper.GetAttributeValue(pDayNode, "weaponID").ToInt();

			m_fifthDayInfo.AddElement(element);
		}
	}

	/// <summary>
	/// Weapon rewards take priority. When the entry names a weapon (weaponID 0 or more), the other
	/// fields are ignored, except that cash is paid in its place when the weapon is already
	/// available. Otherwise the first positive amount among cash, credits and medkits, in that
	/// order, is given.
	/// </summary>
	void GiveChance(int id)
	{
		m_activeChance = id;
		if(m_fifthDayInfo[id].weaponID >= 0)
		{
			CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(m_fifthDayInfo[id].weaponID);
			if(GlobalFunctions.CHECK(pWeapon != null, "Invalid Weapon pointer") == false)
			{
				return;
			}
			
			// When the weapon is already owned, the reward turns into the entry's cash amount.
			if(pWeapon.isAvailable())
			{ 
				int cash;
				cash = m_fifthDayInfo[id].cash;
				m_chanceString = XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_MONEY"), cash);
				DRADARIA_Player.GetInstance().AddMoney(cash);
				XString str = XString.Format("Chance: cash for weapon {0}", cash);
				CGameAnalytics.logDailyBonus(str, m_activeDay);
				return;
			}
			else
			{
				// Unlocking the weapon is the reward, and its name becomes the message label.
				pWeapon.setAvailable(true);
				m_chanceString = pWeapon.getName();
				XString str = XString.Format("Chance: weapon {0}", m_chanceString.ToChar());
				CGameAnalytics.logDailyBonus(str, m_activeDay);
				return;
			}
		}

		// An entry with all of these at zero or below gives nothing and leaves m_chanceString
		// unchanged.
		if(m_fifthDayInfo[id].cash > 0)
		{
			DRADARIA_Player.GetInstance().AddMoney(m_fifthDayInfo[id].cash);
			m_chanceString = XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_MONEY"), (m_fifthDayInfo[id].cash));
			XString str = XString.Format("Chance: cash {0}", m_fifthDayInfo[id].cash);
			CGameAnalytics.logDailyBonus(str, m_activeDay);
		}
		else if(m_fifthDayInfo[id].credits > 0)
		{
			DRADARIA_Player.GetInstance().AddCredits(m_fifthDayInfo[id].credits);
			m_chanceString = XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_CREDITS"), m_fifthDayInfo[id].credits);
			XString str = XString.Format("Chance: credits {0}", m_fifthDayInfo[id].credits);
			CGameAnalytics.logDailyBonus(str, m_activeDay);
		}
		else if(m_fifthDayInfo[id].medkits > 0)
		{
			m_chanceString = XString.Format(Window.ResString("IDS_FIVE_DAYS_BONUS_MEDKITS"), m_fifthDayInfo[id].medkits);
			DRADARIA_Player.GetInstance().AddMedkits(m_fifthDayInfo[id].medkits);
			XString str = XString.Format("Chance: medkit(s) {0}", m_fifthDayInfo[id].medkits);
			CGameAnalytics.logDailyBonus(str, m_activeDay);
		}
	}

	struct SDay
	{
		public int cash;
	};

	struct SFifthDay
	{
		public int probability;
		public int cash;
		public int credits;
		public int medkits;
		public int weaponID;
	};

	int m_activeDay;
	int m_activeChance;

	/// <summary>
	/// Indexed by day, 0 to 3.
	/// </summary>
	SDay[] m_day = new SDay[4];
	CVector<SFifthDay> m_fifthDayInfo = new CVector<SFifthDay>();

	XString m_chanceString = new XString();
}
