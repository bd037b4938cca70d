/// <summary>
/// Callback a listener implements to be told a zombies promo item was selected.
/// </summary>
public interface CGPSZombiesPromoListener
{
	void OnZombiesItemSelected(CGPSZombiesPromo pZombiesPromo);
}
