// Stands in for the Microsoft.Phone.Marketplace requests: no billing service here, so lists come back empty and nothing is bought or consumed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Marketplace
{
    public class EnumerateOffersCompletedEventArgs : AsyncCompletedEventArgs
    {
        public EnumerateOffersCompletedEventArgs(IEnumerable<Offer> offers, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Offers = offers;
        }

        public IEnumerable<Offer> Offers { get; private set; }
    }

    public class PurchaseReceiptEventArgs : AsyncCompletedEventArgs
    {
        public PurchaseReceiptEventArgs(IEnumerable<PurchaseReceipt> purchases, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Purchases = purchases;
        }

        public IEnumerable<PurchaseReceipt> Purchases { get; private set; }
    }

    public class PurchaseCompletedEventArgs : AsyncCompletedEventArgs
    {
        public PurchaseCompletedEventArgs(PurchaseReceipt purchaseReceipt, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            PurchaseReceipt = purchaseReceipt;
        }

        public PurchaseReceipt PurchaseReceipt { get; private set; }
    }

    public class ConsumeCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ConsumeCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class EnumerateAssetsEventArgs : AsyncCompletedEventArgs
    {
        public EnumerateAssetsEventArgs(IEnumerable<Asset> assets, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Assets = assets;
        }

        public IEnumerable<Asset> Assets { get; private set; }
    }

    // Each request finishes on the game's thread after the call returns, as the phone's did.
    public class OfferEnumerationRequest
    {
        public event EventHandler<EnumerateOffersCompletedEventArgs> EnumerateOffersCompleted;

        public void EnumerateOffersAsync(int titleId, int maxResults, int skip, string category, OrderingOption orderBy, OrderingDirection direction, object userState)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (EnumerateOffersCompleted != null)
                    EnumerateOffersCompleted(this, new EnumerateOffersCompletedEventArgs(new List<Offer>(), null, false, userState));
            });
        }
    }

    public class PurchaseHistoryRequest
    {
        public event EventHandler<PurchaseReceiptEventArgs> EnumeratePurchaseHistoryCompleted;

        public void EnumeratePurchaseHistoryAsync(int titleId, int maxResults, int skip, string category, MediaType mediaType, DateTime? startDateUtc, object userState)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (EnumeratePurchaseHistoryCompleted != null)
                    EnumeratePurchaseHistoryCompleted(this, new PurchaseReceiptEventArgs(new List<PurchaseReceipt>(), null, false, userState));
            });
        }
    }

    public class PurchaseRequest
    {
        public event EventHandler<PurchaseCompletedEventArgs> ShowPurchaseCompleted;

        // No purchase screen can be shown: the purchase ends cancelled, with no receipt.
        public void ShowPurchaseAsync(int titleId, Offer offer, Game game, out Guid transactionId)
        {
            transactionId = Guid.NewGuid();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (ShowPurchaseCompleted != null)
                    ShowPurchaseCompleted(this, new PurchaseCompletedEventArgs(null, null, true, null));
            });
        }
    }

    public class ConsumeAssetRequest
    {
        public event EventHandler<ConsumeCompletedEventArgs> ConsumeCompleted;

        // Nothing is owned, so nothing can be consumed.
        public void ConsumeAsync(int titleId, Guid transactionId, IEnumerable<Asset> assets, object userState)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (ConsumeCompleted != null)
                    ConsumeCompleted(this, new ConsumeCompletedEventArgs(new InvalidOperationException("No asset balance to consume."), false, userState));
            });
        }
    }

    public class AssetRequest
    {
        bool cancelled;

        public event EventHandler<EnumerateAssetsEventArgs> EnumerateAssetsCompleted;

        public void EnumerateAssetsAsync(int titleId)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (EnumerateAssetsCompleted != null)
                    EnumerateAssetsCompleted(this, new EnumerateAssetsEventArgs(new List<Asset>(), null, cancelled, null));
            });
        }

        // A request not yet finished ends cancelled.
        public void CancelAsync()
        {
            cancelled = true;
        }
    }
}
