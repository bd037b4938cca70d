/*
 * Copies a marketplace PurchaseReceipt into plain public fields. Its asset balance is wrapped in a
 * SerializableAsset, and its download URIs are stored as absolute-URI strings that can be turned
 * back into Uri objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Marketplace;

namespace DLCFramework
{
    public class SerializablePurchaseReceipt
    {
        public SerializableAsset AssetBalance;
        public List<string> DownloadUrls_AsStrings;
        public Guid OfferId;
        public string OfferName;
        public DateTime PurchaseDate;
        public Guid TransactionId;

        public SerializablePurchaseReceipt()
        {
        }

        public SerializablePurchaseReceipt(PurchaseReceipt purchase_receipt)
        {
            // A missing asset balance stays null. The receipt's DownloadUrls on the next line is
            // read directly and must be non-null.
            AssetBalance = purchase_receipt.AssetBalance != null ? new SerializableAsset(purchase_receipt.AssetBalance) : null;
            DownloadUrls_AsStrings = purchase_receipt.DownloadUrls.Select(uri => uri.AbsoluteUri).ToList();
            OfferId = purchase_receipt.OfferId;
            OfferName = purchase_receipt.OfferName;
            PurchaseDate = purchase_receipt.PurchaseDate;
            TransactionId = purchase_receipt.TransactionId;
        }

        public List<Uri> GetDownloadUrls_AsListOfUris()
        {
            return DownloadUrls_AsStrings.Select(uriString => new Uri(uriString)).ToList();
        }

        public override string ToString()
        {
            return Utility.ToStringHelper(this);
        }
    }
}
