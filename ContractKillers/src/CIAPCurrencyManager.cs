/*
 * Keeps the list of purchasable currency packs built from the DLC manager's offer data.
 * OnIapRefresh copies the offers and sorts them by asset id and then quantity. It rebuilds
 * m_currencies and m_offers so that a currency's position and its offer's key are the same local
 * id. UpdateIAPInfo marks the non-"tapjoy" currencies unavailable and starts an asynchronous offer
 * enumeration, with at most three tries until a first attempt resets the count. Purchases by local
 * id look up the stored offer and hand it to the DLC manager. Resource loading and freeing are
 * delegated to each currency.
 */
using DorreVan;
using DLCFramework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

public class CIAPCurrencyManager : CItemManager
{
	public const int IAP_UPDATE_ATTEMPTS_COUNT = 3;

	private int m_iapUpdateAttemptCount;

	internal static string CURRENCY_CONFIG = "res/common/configs/iapcurrency.xml";

	private com.zenmetor.shared.CVector<CIAPCurrency> m_currencies = new com.zenmetor.shared.CVector<CIAPCurrency>();

	public static com.zenmetor.shared.ICRenderSurface m_loadingImage = null;

	private Dictionary<int, MyOffer> m_offers = new Dictionary<int, MyOffer>();

	public CIAPCurrencyManager()
	{
		m_iapUpdateAttemptCount = 0;
		// If the offer data is not valid yet, the refresh is tried once more.
		if (!OnIapRefresh())
		{
			OnIapRefresh();
		}
	}

	public void Dispose()
	{
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			m_currencies[i] = null;
		}
	}

	public CIAPCurrency getIAPCurrencyById(int id)
	{
		return (CIAPCurrency)getItemById(id);
	}

	public override int getItemsCount()
	{
		if (GetAvailableItemsCount() == 0 && m_currencies.Size() > 1)
		{
			// For example, with three currencies and none of them available, this reports 10
			// instead of 3.
			return 10;
		}
		return m_currencies.Size();
	}

	public int GetAvailableItemsCount()
	{
		int count = 0;
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			if (!(m_currencies[i].getCurrencyType() == "tapjoy") && m_currencies[i].isAvailable())
			{
				count++;
			}
		}
		return count;
	}

	public void SetAllUnavailable()
	{
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			if (!(m_currencies[i].getCurrencyType() == "tapjoy"))
			{
				m_currencies[i].setAvailable(false);
			}
		}
	}

	public CIAPCurrency getIAPCurrencyByAppleId(XString appleId)
	{
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			if (m_currencies[i].getAppleid() == appleId)
			{
				return m_currencies[i];
			}
		}
		return null;
	}

	public override void loadResources()
	{
		if (m_loadingImage == null)
		{
			// The loading image is static and created only once, then shared by later loads.
			m_loadingImage = App.SurfaceManager().CreateSurfaceFromPath("res/common/wvga_hiend/shop/ex_250_icon.png", "IDB_LOADING", true);
		}
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			m_currencies.ElementAt(i).loadResources();
			m_currencies.ElementAt(i).UpdateImage();
		}
	}

	public override void freeResources()
	{
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			m_currencies[i].releaseResources();
		}
	}

	public void UpdateIAPInfo(bool firstAttempt = false)
	{
		// A first attempt resets the counter to 0 and then counts itself as 1. Later calls run
		// only while fewer than three have been made, after which IsRetryWaiting reports true.
		if (firstAttempt || m_iapUpdateAttemptCount < 3)
		{
			SetAllUnavailable();
			if (firstAttempt)
			{
				m_iapUpdateAttemptCount = 0;
			}
			m_iapUpdateAttemptCount++;
			DLCManager.Instance.EnumerateOffersAsync();
		}
	}

	public static int GetAssetIdFromLocalId(int localId)
	{
		// Local id 1 maps to asset 1000; local id 0 and every other value map to 2000.
		switch (localId)
		{
		default:
			return 2000;
		case 0:
			return 2000;
		case 1:
			return 1000;
		}
	}

	public static int GetLocalIdFromAssetId(int assetId)
	{
		// This is the reverse of GetAssetIdFromLocalId: 1000 maps to 1, and 2000 and everything
		// else map to 0.
		switch (assetId)
		{
		default:
			return 0;
		case 2000:
			return 0;
		case 1000:
			return 1;
		}
	}

	public bool OnIapRefresh()
	{
		if (DLCManager.Instance.HaveValidOfferData)
		{
			List<MyOffer> list = new List<MyOffer>(DLCManager.Instance.Offers);
			// The asset-id comparison is doubled before the quantity comparison is added, so asset
			// id decides. For example, (-1 * 2) + 1 = -1, which clamps to -1. Quantity decides
			// only when the asset ids are equal.
			list.Sort((MyOffer offer1, MyOffer offer2) => (int)MathHelper.Clamp(offer1.Offer.Asset.AssetId.CompareTo(offer2.Offer.Asset.AssetId) * 2 + offer1.Offer.Asset.Quantity.CompareTo(offer2.Offer.Asset.Quantity), -1f, 1f));
			// Both collections are cleared together, so keys 0..n-1 in m_offers line up with
			// positions in m_currencies.
			m_currencies.Clear();
			m_offers.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				MyOffer myOffer = list[i];
				m_offers.Add(i, myOffer);
				CIAPCurrency currency = new CIAPCurrency();
				currency.OverrideCurrency(myOffer, i);
				currency.setAvailable(true);
				m_currencies.Add(currency);
			}
			return true;
		}
		return false;
	}

	public bool IsRetryWaiting()
	{
		return m_iapUpdateAttemptCount >= 3;
	}

	protected override CItem getItemByInternalId(int id)
	{
		// An id at or past the end of the list gives null.
		if (id >= m_currencies.Size())
		{
			return null;
		}
		return m_currencies.ElementAt(id);
	}

	protected MyOffer GetOfferFromLocalId(int id)
	{
		// A local id not present in m_offers gives null.
		if (m_offers.ContainsKey(id))
		{
			return m_offers[id];
		}
		return null;
	}

	public void BuyCurrency(MyOffer currency)
	{
		DLCManager.Instance.LaunchPurchaseAsync(currency);
	}

	public void OnCurrencyIconDownloaded()
	{
		for (int i = 0; i < m_currencies.Size(); i++)
		{
			m_currencies[i].UpdateImage();
		}
	}

	public void BuyCurrency(int id)
	{
		BuyCurrency(GetOfferFromLocalId(id));
	}
}
