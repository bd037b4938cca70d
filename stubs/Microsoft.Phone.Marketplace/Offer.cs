// Stands in for Microsoft.Phone.Marketplace store data (offers, assets, receipts); no store exists here, so the store creates none.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Marketplace
{
    public enum OrderingOption
    {
        ProductId,
    }

    public enum OrderingDirection
    {
        Ascending,
    }

    public enum MediaType
    {
        All,
    }

    public class BrowserNavigationException : Exception
    {
    }

    public class Asset
    {
        public Asset(int assetId, int quantity)
        {
            AssetId = assetId;
            Quantity = quantity;
        }

        public int AssetId { get; private set; }
        public int Quantity { get; private set; }
        public List<Uri> DownloadUrls { get; private set; }
    }

    public class OfferImage
    {
        // 0 small, 1 big.
        public int Size { get; private set; }
        public Uri DownloadUrl { get; private set; }
    }

    public class Offer
    {
        public Guid OfferId { get; private set; }
        public string OfferName { get; private set; }
        public int PointsPrice { get; private set; }
        // Null for content bought once; the consumable asset otherwise.
        public Asset Asset { get; private set; }
        public List<OfferImage> Images { get; } = new List<OfferImage>();
    }

    public class PurchaseReceipt
    {
        public Guid OfferId { get; private set; }
        public string OfferName { get; private set; }
        public DateTime PurchaseDate { get; private set; }
        public Guid TransactionId { get; private set; }
        public Asset AssetBalance { get; private set; }
        public List<Uri> DownloadUrls { get; } = new List<Uri>();
    }
}
