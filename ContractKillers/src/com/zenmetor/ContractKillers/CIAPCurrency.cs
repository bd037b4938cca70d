/*
 * Represents one in-app currency pack as a shop item. Its data comes either from the item XML,
 * through the Parse overrides for type, appleid and the two gains, or from a store offer through
 * OverrideCurrency, which also sets the id, price, name and images. Buy credits the player with
 * each gain that is positive and logs each one to analytics.
 */
using com.zenmetor.ContractKillers;
using com.zenmetor.shared;

namespace com.zenmetor.ContractKillers
{
    public class CIAPCurrency : CItem
    {
        private const int IAP_ICON_PADDING = 20;

        /// <summary>
        /// Store offer set by OverrideCurrency; UpdateImage reads it, so OverrideCurrency must run
        /// before that method is used.
        /// </summary>
        private MyOffer m_xnaOffer;

        private bool m_available;

        private int m_creditsGain;
        private int m_cashGain;

        private string m_appleid = "";
        private string m_type = "";

        public CIAPCurrency() : base(0)
        {
            m_available = false;
        }

        public override void init(XDictionary data)
        {
        }

        public void OverrideCurrency(MyOffer offer, int id)
        {
            setId(id);

            m_xnaOffer = offer;
            setPricePoints(offer.Offer.PointsPrice);
            setName(offer.Offer.OfferName);

            setShopImageResId("IDB_EX250_ICON");
            setBigImageResId("IDB_EX250_INFO_ICON");

            // Both gains are cleared first so values parsed from XML never mix with the offer's;
            // an asset id other than the two checked leaves both at zero.
            m_creditsGain = 0;
            m_cashGain = 0;
            // 1000 is the "virtual good" id of credits, and 2000 is of gold
            if (offer.Offer.Asset.AssetId == 2000)
            {
                m_cashGain = offer.Offer.Asset.Quantity;
            }
            else if (offer.Offer.Asset.AssetId == 1000)
            {
                m_creditsGain = offer.Offer.Asset.Quantity;
            }

            UpdateImage();
        }

        public override bool isAvailable()
        {
            return m_available;
        }

        public override void setAvailable(bool available)
        {
            m_available = available;
        }

        public MyOffer GetXnaOffer()
        {
            return m_xnaOffer;
        }

        public string getAppleid()
        {
            return m_appleid;
        }

        public string getCurrencyType()
        {
            return m_type;
        }

        public int getCreditsGain()
        {
            return m_creditsGain;
        }

        public int getCashGain()
        {
            return m_cashGain;
        }

        public override CItem.EItemTypes getType()
        {
            return EItemTypes.TYPE_IAPCURRENCY;
        }

        // this actually takes care of giving player the right amount of credits or cash,
        public void Buy()
        {
            // An item of type tapjoy grants nothing here and logs nothing.
            if (m_type == "tapjoy")
            {
                return;
            }

            // compose gameanalytics item id
            string itemId = string.Format("{0}_iap", getId());

            // Both gains are checked separately, so an item with both grants and logs each
            // currency.
            if (m_creditsGain > 0)
            {
                DRADARIA_Player.GetInstance().AddCredits(m_creditsGain);
                CGameAnalytics.logCurrencyChange((XString)itemId, m_creditsGain, CGameAnalytics.ECurrencyType.CREDITS);
            }
            if (m_cashGain > 0)
            {
                DRADARIA_Player.GetInstance().AddMoney(m_cashGain);
                CGameAnalytics.logCurrencyChange((XString)itemId, m_cashGain, CGameAnalytics.ECurrencyType.CASH);
            }

        }

        protected override void Parse(XDictionary data)
        {
            base.Parse(data);
            // This type attribute is the value Buy compares with tapjoy.
            m_type = (string)CXmlHelper.GetAttributeValue(data, "type");
        }

        protected override void ParseTexts(XDictionary texts)
        {
            base.ParseTexts(texts);
            m_appleid = (string)CXmlHelper.GetAttributeValue(texts, "appleid");
        }

        protected override void ParseStats(XDictionary stats)
        {
            base.ParseStats(stats);
            // Gains come from the stats section; OverrideCurrency overwrites them when it is
            // called.
            m_creditsGain = CXmlHelper.GetAttributeValue(stats, "credits_gain").ToInt();
            m_cashGain = CXmlHelper.GetAttributeValue(stats, "cash_gain").ToInt();
        }

        protected override XString getUIDString()
        {
            // For id 7 this gives iap_currency_7.
            return XString.Format("iap_currency_{0}", getId());
        }

        public void UpdateImage()
        {
            // While the offer's big icon is not available, the shared loading image is shown with
            // no padding; a real icon gets IAP_ICON_PADDING (20).
            ICRenderSurface image = m_xnaOffer.GetIcon(MyOffer.IconSize.Big);
            setShopImage(image != null ? image : CIAPCurrencyManager.m_loadingImage);
            setBigImage(image != null ? image : CIAPCurrencyManager.m_loadingImage);
            setImgPadding(image != null ? IAP_ICON_PADDING : 0);
        }
    }
}
