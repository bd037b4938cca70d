/// <summary>
/// Callback a listener implements to be told a shop item was selected.
/// </summary>
public interface CGPSShopListener
{
	void OnShopItemSelected(CGPSShop pShop);
}
