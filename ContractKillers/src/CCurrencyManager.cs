/*
 * Reads every "currency" entry from the currency list in CURRENCY_CONFIG when constructed and
 * keeps one initialised CCurrency per entry in file order, so an item's zero-based position in
 * m_currency is its internal id.
 */
using com.zenmetor.shared;

public class CCurrencyManager : CItemManager
{
	
	CVector<CCurrency > m_currency = new CVector<CCurrency>();
	
	public CCurrencyManager()
	{
		XDictionary dictCurrencys = DataLoader.Instance.LoadDictFromTextFile( CURRENCY_CONFIG, "currencylist");

		int currencysCount = dictCurrencys.ItemCount("currency");
		for (int curCurrency = 0; curCurrency < currencysCount; curCurrency++)
		{
			// Load from xml
			XDictionary weaponDict =  dictCurrencys.GetListItem("currency", curCurrency);

			// Create new CCurrency object
			CCurrency currency = new CCurrency();
	        currency.init(weaponDict);
			
	        m_currency.AddElement(currency);
		}
	}
	
	public void Dispose ()
	{
		// Only the references are cleared; Size() stays the same, so getItemsCount still reports
		// the old count afterwards.
		for (int i = 0; i < m_currency.Size(); i++)
		{
			m_currency[i] = null;
		}
	}
	
	
	public virtual void onTabStartup()
	{	
	}
	
	public override int getAmount(int i)
	{
		return 0;
	}
	
	public override int getItemsCount()
	{
		return m_currency.Size();
	}
	
	internal static string CURRENCY_CONFIG = "res/common/configs/currency.xml";

	public override void loadResources()
	{
		for (int i = 0; i < m_currency.Size(); i++)
		{
			m_currency.ElementAt(i).loadResources();
		}
	}
	
	public override void freeResources()
	{
	}
	
	public virtual CCurrency getCurrencyById(int  id)
	{
		
		return (CCurrency) getItemById(id);
	}
	
	protected override CItem getItemByInternalId(int id)
	{
		// An id equal to or past the count gives null; with 3 currencies, ids 0 to 2 resolve and 3
		// returns null.
		if (id >= m_currency.Size())
			return null;
		else
		return m_currency.ElementAt(id);
	}
	
	

}
