/*
 * Groups DLC support types: debug helpers that wipe the stored DLC folder and format trace lines,
 * a record of a pending purchase, and two managers. One manager wraps a dictionary of purchase
 * receipts and the other an int-to-int dictionary. Each manager writes its dictionary with
 * Utility.DictionarySerializer, and its static Deserialize reads one back and wraps it through the
 * private constructor, so the two calls must be used on the same stream format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DLCFramework
{
    public static class DLC
    {
        /// <summary>
        /// Gates DbgOutput; a trace line is only formatted while this is true.
        /// </summary>
        public static bool TracingEnabled = false;

        [Conditional("PROFILE")]
        [Conditional("DEBUG")]
        public static void DbgResetAllDLCState()
        {
        }

        /// <summary>
        /// Calls are omitted from builds that define neither PROFILE nor DEBUG. Without force, the
        /// DLC folder is deleted only when DLCManager has no requests in flight and
        /// FileDownloadManager has no active downloads.
        /// </summary>
        [Conditional("PROFILE")]
        [Conditional("DEBUG")]
        public static void DbgResetAllDLCState(bool force)
        {
            if (force || (DLCManager.Instance.HasRequestsInFlight == false &&
                FileDownloadManager.Instance.DbgActiveDownloads.Count == 0))
            {
                IsoStorageHelpers.RecursiveDeleteFolder("DLC");
            }
        }

        [Conditional("DEBUG")]
        public static void DbgOutput(string msg)
        {
            if (TracingEnabled)
            {
                string str = String.Format("DLC: TID {0:00} @{1}: {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, Utility.DbgDateTimeToPreciseTimeString(DateTime.Now), msg);
            }
        }
    }

    /// <summary>
    /// The three-argument constructor sets both IDs and the durability flag; OfferName is set only
    /// by assigning it directly.
    /// </summary>
    public class PendingPurchase
    {
        public Guid OfferId;

        public Guid TransactionId;

        public bool IsDurable;

        public string OfferName;

        public PendingPurchase()
        {
        }

        public PendingPurchase(Guid offerID, Guid transactionID, bool isDurable)
        {
            OfferId = offerID;
            TransactionId = transactionID;
            IsDurable = isDurable;
        }

        public override string ToString()
        {
            return Utility.ToStringHelper(this);
        }
    }

    public class PurchaseHistoryManager
    {
        public Dictionary<Guid, SerializablePurchaseReceipt> PurchaseHistory;

        public PurchaseHistoryManager()
        {
            PurchaseHistory = new Dictionary<Guid, SerializablePurchaseReceipt>();
        }

        private PurchaseHistoryManager(Dictionary<Guid, SerializablePurchaseReceipt> purchase_history)
        {
            PurchaseHistory = purchase_history;
        }

        /// <summary>
        /// Returns null for an empty history; otherwise returns the latest PurchaseDate, with the
        /// first receipt seeding the comparison and ties keeping the value seen first.
        /// </summary>
        public DateTime? FindMostRecentPurchaseTime()
        {
            DateTime? latest = null;
            foreach (var receipt in PurchaseHistory.Values)
            {
                if (!latest.HasValue || latest < receipt.PurchaseDate)
                {
                    latest = receipt.PurchaseDate;
                }
            }

            return latest;
        }

        public void Serialize(Stream stream)
        {
            Utility.DictionarySerializer<Guid, SerializablePurchaseReceipt>.Serialize(PurchaseHistory, stream);
        }

        public static PurchaseHistoryManager Deserialize(Stream stream)
        {
            Dictionary<Guid, SerializablePurchaseReceipt> purchase_history = Utility.DictionarySerializer<Guid, SerializablePurchaseReceipt>.Deserialize(stream);
            return new PurchaseHistoryManager(purchase_history);
        }
    }

    public class AssetBalancesManager
    {
        public Dictionary<int, int> AssetBalances;

        public AssetBalancesManager()
        {
            AssetBalances = new Dictionary<int, int>();
        }

        private AssetBalancesManager(Dictionary<int, int> asset_balances)
        {
            AssetBalances = asset_balances;
        }

        public void Serialize(Stream stream)
        {
            Utility.DictionarySerializer<int, int>.Serialize(AssetBalances, stream);
        }

        public static AssetBalancesManager Deserialize(Stream stream)
        {
            Dictionary<int, int> asset_balances = Utility.DictionarySerializer<int, int>.Deserialize(stream);
            return new AssetBalancesManager(asset_balances);
        }
    };
}
