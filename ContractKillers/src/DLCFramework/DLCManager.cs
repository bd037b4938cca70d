/*
 * Keeps the game's marketplace add-on state: the offer list, the purchase history, asset balances,
 * one purchase in progress and a queue of asset consumes. Update runs once per frame and, while a
 * gamer is signed into Live, starts at most one asynchronous marketplace request per call, in a
 * fixed priority order gated by the network action time tracker. Each completion handler nulls its
 * request field, then either records the error in LastError or writes the results into the caches,
 * saves them to isolated storage and raises the matching change event. The pending purchase and
 * pending consumes are written to a stream on tombstoning or exit and read back on restart, so
 * interrupted work resumes on a later Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Microsoft.Phone.Marketplace;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Input.Touch;
using com.zenmetor.shared;
using System.Xml.Serialization;

namespace DLCFramework
{
    /// <summary>
    /// Subclasses supply only the package file name per offer; everything else, including the
    /// frame-driven polling, lives here.
    /// </summary>
    public abstract class DLCManager : GameComponent
    {
        // marketplace title id (placeholder)
        const int MarketplaceTitleId = 0;

        /// <summary>
        /// Must return the same name for the same offer every time, since it names both the stored
        /// download and the completion marker that IsOfferContentDownloaded checks.
        /// </summary>
        public abstract string GetPackageFileNameForOfferId(Guid offer_id);

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed manager.
        /// </summary>
        public static DLCManager Instance
        {
            get;
            private set;
        }

        /*
         * Events we fire when something changes internall
         * (you might want to refresh your store UI, etc.)
         */
        public event Action OffersChanged;
        public event Action OffersFailed;           // we couldn't get offers (eg. no network connection)
        public event Action PurchaseHistoryChanged;
        public event Action AssetBalancesChanged;
        /// <summary>
        /// Raised by HandleError after LastError has been replaced.
        /// </summary>
        public event Action LastErrorChanged;

        // internal caches
        public List<MyOffer> Offers
        {
            get;
            private set;
        }
        /// <summary>
        /// Becomes true once an offer enumeration has succeeded and been recorded in the tracker
        /// under the Offers list; Update requires it before retrying a pending purchase.
        /// </summary>
        public bool HaveValidOfferData { get { return networkActionTimeTracker[Offers].LastIncomingSuccessfulResponse.HasValue; } }

        /// <summary>
        /// True from EnterDLCUI until ExitDLCUI, which bracket the marketplace purchase screen.
        /// </summary>
        public bool DLCUIIsActive
        {
            get;
            private set;
        }

        public const string DlcIsoStoreFolder = "DLC";
        /// <summary>
        /// Both cache files share the DLC folder with the downloaded packages, so
        /// EnsureDirectoryExists on DlcIsoStoreFolder covers them.
        /// </summary>
        string purchaseHistoryCachePath = System.IO.Path.Combine("DLC", "PurchaseHistoryCache.xml");
        string assetBalancesCachePath = System.IO.Path.Combine("DLC", "AssetBalancesCache.xml");

        /// <summary>
        /// Set only after a successful purchase-history enumeration; Update waits for it before
        /// retrying a pending purchase so an offer that was bought meanwhile is found in the
        /// history and dropped.
        /// </summary>
        public bool HaveRefreshedPurchaseHistoryThisInstance = false;

        /// <summary>
        /// Keeps Update idle until Initialize has loaded the caches, because the branches in Update
        /// dereference the history and balance managers.
        /// </summary>
        bool initialized = false;

        PurchaseHistoryManager purchaseHistoryManager;
        AssetBalancesManager assetBalancesManager;

        // asynchronous requests
        OfferEnumerationRequest offerEnumerationRequest;
        /// <summary>
        /// Each request field is non-null only while that request is running; completion handlers
        /// null it, and Update and HasRequestsInFlight test it to keep one request of each kind at
        /// a time.
        /// </summary>
        PurchaseHistoryRequest purchaseHistoryRequest;
        PurchaseRequest purchaseRequest;
        ConsumeAssetRequest consumeAssetRequest;
        AssetRequest assetRequest;
        //

        NetworkActionTimeTracker networkActionTimeTracker = new NetworkActionTimeTracker();

        // we are in the midst of trying to buy something, track it so we can retry it when we gain network connectivity (eg. we are in airplane mode)
        PendingPurchase pendingPurchaseRequest;

        /************ TOMBSTONING **************/
        public class TombstonedDLCManagerState
        {
            /// <summary>
            /// Saved only when the purchase is durable; see OnExiting.
            /// </summary>
            public PendingPurchase PendingPurchaseRequest;
            /// <summary>
            /// Saved after merging entries that share an asset id, so the restored queue can be
            /// shorter than the one saved.
            /// </summary>
            public PendingConsume[] PendingConsumes;
            public override string ToString()
            {
                return string.Format("PPR {0}, PCs {1}", PendingPurchaseRequest, Utility.ContainerToString(PendingConsumes));
            }
        }
        
        /************ RFREQ2 **************/
        public class PendingConsume
        {
            public SerializableAsset[] AssetsToConsume;   // NOTE: for some reason I did this as an array.  We never add multiple assets to an asset request (well, we could, but we don't)...see what guy said about adding multipe at a time to ConsumeAssetRequest.  This could be simplified.
            public Guid TransactionId;
            public override string ToString()
            {
                return Utility.ToStringHelper(this);
            }
        }

        /// <summary>
        /// First-in, first-out: only the head is sent, and it is removed only after a successful
        /// consume, so a failed head is retried before anything behind it.
        /// </summary>
        List<PendingConsume> pendingConsumes = new List<PendingConsume>();

        /************ END RFREQ2 **************/

        public DLCManager(Game game) : base(game)
        {
            Instance = this;
        }

        public override void Initialize()
        {
            // Both registrations use the same key and route to OnExiting and OnStarting, so
            // tombstoning and a full exit save and restore the same state.
            TombstoneManager.Instance.RegisterForTombstoning("DLCManager", OnTombstoning);
            TombstoneManager.Instance.RegisterForExiting("DLCManager", OnStartingOrLeaving);
            try
            {
                // If either cache file fails to load, both files are deleted and the load runs
                // again, which then builds empty managers because the files no longer exist.
                LoadOrCreateCaches();
            }
            catch (Exception)
            {
                IsoStorageHelpers.SafeDeleteFile(purchaseHistoryCachePath);
                IsoStorageHelpers.SafeDeleteFile(assetBalancesCachePath);
                LoadOrCreateCaches();
            }

            initialized = true;
        }

        public override void Update(GameTime gameTime)
        {
            // Guards against frames that arrive before Initialize has finished loading the caches.
            if(!initialized)
            {
                return;
            }

            // The else-if chain starts only the first eligible action per frame. For example, with
            // offers and history fresh but balances due, this call starts only the asset request;
            // the consume and purchase branches are reached only when every earlier branch is
            // skipped because its request is running or its tracker entry is not ready.
            if(HaveGamerSignedIntoLive)
            {
                if (offerEnumerationRequest == null && networkActionTimeTracker.IsReadyForNextAction(Offers))
                {
                    EnumerateOffersAsync();
                }
                else if (purchaseHistoryRequest == null && networkActionTimeTracker.IsReadyForNextAction(purchaseHistoryManager))
                {
                    EnumeratePurchaseHistoryAsync();
                }
                else if (assetRequest == null && networkActionTimeTracker.IsReadyForNextAction(assetBalancesManager))
                {
                    EnumerateAssetBalancesAsync();
                }
                else if (pendingConsumes.Count > 0 && consumeAssetRequest == null && networkActionTimeTracker.IsReadyForNextAction(pendingConsumes[0]))
                {
                    ProcessFirstPendingConsumeAsync();
                }

                // if we have a pending purchase request but we didn't finish due to an untimely network outage where we may not have gotten updated offer data
                //  or update purchase history, kick that off here again so we can resume that pending purchase
                else if (pendingPurchaseRequest != null && purchaseRequest == null && HaveValidOfferData && HaveRefreshedPurchaseHistoryThisInstance)
                {
                    // Retries only when no purchase request is running and both offers and history
                    // are fresh, so LaunchPendingPurchaseAsync can decide from current data
                    // whether to drop or relaunch.
                    LaunchPendingPurchaseAsync();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Merges queued consumes by the asset id of their first asset, keeping the first entry for
        /// each id. For example, asset 7 quantity 1, asset 9 quantity 2, asset 7 quantity 3 gives
        /// asset 7 quantity 4 and asset 9 quantity 2; the third entry's transaction id is not kept.
        /// Entries with an empty asset array are never merged.
        /// </summary>
        private List<PendingConsume> GetCombinedPendingConsumes()
        {
            List<PendingConsume> combinedConsumes = new List<PendingConsume>();
            foreach (PendingConsume consume in pendingConsumes)
            {
                bool consumeAppended = false;
                if (consume.AssetsToConsume.Length > 0)
                {
                    int assetId = consume.AssetsToConsume[0].AssetId;
                    foreach (PendingConsume combineTemp in combinedConsumes)
                    {
                        if (combineTemp.AssetsToConsume.Length > 0 && combineTemp.AssetsToConsume[0].AssetId == assetId)
                        {
                            // The sum is written into the first entry's own array, which is the
                            // same array that entry holds in pendingConsumes.
                            combineTemp.AssetsToConsume[0].Quantity += consume.AssetsToConsume[0].Quantity;
                            consumeAppended = true;
                            break;
                        }
                    }
                }
                if (!consumeAppended)
                {
                    combinedConsumes.Add(consume);
                }
            }
            return combinedConsumes;
        }


        /// <summary>
        /// Writes the pending state as XML through XmlSerializer; the stream is supplied by the
        /// tombstone manager.
        /// </summary>
        void OnExiting(Stream stream)
        {
            XmlSerializer xs = new XmlSerializer(typeof(TombstonedDLCManagerState));
            TombstonedDLCManagerState tombstoned_state = new TombstonedDLCManagerState();
            // A pending purchase that is not durable is left out, so after a restart there is
            // nothing to resume for it.
            if (pendingPurchaseRequest != null && pendingPurchaseRequest.IsDurable)
            {
                tombstoned_state.PendingPurchaseRequest = pendingPurchaseRequest; // no need to copy for tombstoning here, as nothing outside of this class has access to PendingPurchase
            }

            // combine our pending consumes as needed
            List<PendingConsume> combinedConsumes = GetCombinedPendingConsumes();
            // serialize the current state
            tombstoned_state.PendingConsumes = combinedConsumes.ToArray(); // no need to copy for tombstoning here, as nothing outside of this class has access to PendingConsumes

            xs.Serialize(stream, tombstoned_state);
        }

        /// <summary>
        /// Replaces the in-memory pending purchase and consume queue with what OnExiting last
        /// wrote.
        /// </summary>
        void OnStarting(Stream stream)
        {
            XmlSerializer xs = new XmlSerializer(typeof(TombstonedDLCManagerState));
            TombstonedDLCManagerState tombstoned_state = (TombstonedDLCManagerState)xs.Deserialize(stream);
            pendingPurchaseRequest = tombstoned_state.PendingPurchaseRequest;
            pendingConsumes = tombstoned_state.PendingConsumes.ToList();
        }
        
        /// <summary>
        /// Dispatches the exit callback: true saves the state, false restores it.
        /// </summary>
        void OnStartingOrLeaving(Stream stream, bool isExiting)
        {
            if (isExiting)
            {
                OnExiting(stream);
            }
            else
            {
                OnStarting(stream);
            }
        }

        /// <summary>
        /// Dispatches the tombstone callback the same way as OnStartingOrLeaving.
        /// </summary>
        void OnTombstoning(Stream stream, bool is_being_tombstoned)
        {
            if (is_being_tombstoned)
            {
                OnExiting(stream);
            }
            else
            {
                OnStarting(stream);
            }
        }


        /// <summary>
        /// Relaunches the pending purchase only when the offer is not already in the purchase
        /// history and still appears in the current offer list; otherwise the pending purchase is
        /// cleared and false is returned.
        /// </summary>
        bool LaunchPendingPurchaseAsync()
        {
            if (!VerifyWeHaveAGamerSignedIntoLive())
            {
                return false;
            }

            if (!purchaseHistoryManager.PurchaseHistory.ContainsKey(pendingPurchaseRequest.OfferId))
            {
                MyOffer offer = FindOfferForOfferId(pendingPurchaseRequest.OfferId);
                if (offer != null)
                {
                    return LaunchPurchaseAsync(offer);
                }
            }

            // either we already have this DLC in our purchase history, or the offer is no longer available: drop the pending purchase
            CompletePurchaseRequest(true);

            return false;
        }


        /// <summary>
        /// Returns false, without showing anything, when no gamer is signed in or a receipt for
        /// this offer is already cached.
        /// </summary>
        public bool LaunchPurchaseAsync(MyOffer myOffer)
        {
            Offer offer = myOffer.Offer;

            if (!VerifyWeHaveAGamerSignedIntoLive())
            {
                return false;
            }

            SerializablePurchaseReceipt existing_purchase_receipt = FindPurchaseReceiptForOfferId(offer.OfferId);
            if (existing_purchase_receipt != null)
            {
                return false;
            }

            purchaseRequest = new PurchaseRequest();

            #region PurchaseCompleted Anonymous Function
            // The handler runs when the purchase screen closes, whatever the outcome.
            purchaseRequest.ShowPurchaseCompleted += (object o, PurchaseCompletedEventArgs e) =>
            {
                // Runs first so the display goes back to landscape before results are processed or
                // an error is reported.
                ExitDLCUI();

                bool clear_pending_purchase = true;

                try
                {
                    if (e.Cancelled)
                    {
                        HandleCancel();
                    }
                    else if (e.Error != null)
                    {
                        // A browser navigation error keeps the pending purchase, so Update
                        // relaunches it once offers and purchase history are fresh again.
                        if (e.Error is BrowserNavigationException)
                        {
                            clear_pending_purchase = false;
                        }
                        else
                        {
                            // Other errors clear the tracker's records for purchase history and
                            // asset balances before the error is recorded.
                            networkActionTimeTracker.Remove(purchaseHistoryManager);
                            networkActionTimeTracker.Remove(assetBalancesManager);
                            HandleError(e.Error);
                        }
                    }
                    else
                    {
                        MyOffer purchased_offer = FindOfferForOfferId(e.PurchaseReceipt.OfferId);
                        if (purchased_offer != null)
                        {
                            // A receipt carrying an asset balance marks a consumable purchase: the
                            // cached balance is overwritten with the receipt's quantity instead of
                            // a history entry being added.
                            if (e.PurchaseReceipt.AssetBalance != null)
                            {
                                assetBalancesManager.AssetBalances[e.PurchaseReceipt.AssetBalance.AssetId] = e.PurchaseReceipt.AssetBalance.Quantity;
                                OnAssetBalancesChanged();
                            }
                            else
                            {
                                // downloadable DLC, add to our purchased data, etc.
                                AppendToLocalPurchaseHistory(new PurchaseReceipt[] { e.PurchaseReceipt }, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }

                // Reached on every outcome, including a caught exception; it always frees
                // purchaseRequest and clears the pending purchase unless the browser navigation
                // case kept it.
                CompletePurchaseRequest(clear_pending_purchase);
            };
            #endregion PurchaseCompleted Anonymous Function

            try
            {
                // The display is switched to portrait before the marketplace screen is shown.
                EnterDLCUI();

                Guid transaction_id;
                purchaseRequest.ShowPurchaseAsync(MarketplaceTitleId, offer, Game, out transaction_id);
                // A relaunch reuses the existing pending record and only takes the new transaction
                // id, so IsDurable and the offer id carry over.
                bool is_new_request = (pendingPurchaseRequest == null);
                if (is_new_request)
                {
                    // An offer with no asset is treated as a download rather than a consumable.
                    bool is_download = (offer.Asset == null);
                    pendingPurchaseRequest = new PendingPurchase(offer.OfferId, transaction_id, is_download);
                }
                else
                {
                    pendingPurchaseRequest.TransactionId = transaction_id;
                }
            }
            catch (Exception ex)
            {
                // If showing the screen throws, the error is recorded, both the request and the
                // pending purchase are cleared, and the display is restored.
                HandleError(ex);
                CompletePurchaseRequest(true);
                ExitDLCUI();
            }
            return true;
        }

        /// <summary>
        /// Switches the back buffer to 480 by 800 portrait and sets the touch panel to match, so
        /// input lines up with the portrait marketplace screen.
        /// </summary>
        private void StartProfileHack()
        {
            CApplet.GetInstance().GraphicsMgrXNA.SupportedOrientations = DisplayOrientation.Portrait;
            CApplet.GetInstance().GraphicsMgrXNA.ApplyChanges();
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters.BackBufferHeight = 800;
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters.BackBufferWidth = 480;
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.Reset(CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters);
            CApplet.GetInstance().GraphicsMgrXNA.IsFullScreen = false;
            CApplet.GetInstance().GraphicsMgrXNA.IsFullScreen = true;
            TouchPanel.DisplayHeight = 800;
            TouchPanel.DisplayWidth = 480;
            TouchPanel.DisplayOrientation = DisplayOrientation.Portrait;
        }

        /// <summary>
        /// Restores the 800 by 480 landscape back buffer and touch panel that StartProfileHack
        /// replaced.
        /// </summary>
        private void EndProfileHack()
        {
            CApplet.GetInstance().GraphicsMgrXNA.SupportedOrientations = DisplayOrientation.LandscapeLeft;
            CApplet.GetInstance().GraphicsMgrXNA.ApplyChanges();
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters.BackBufferHeight = 480;
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters.BackBufferWidth = 800;
            CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.Reset(CApplet.GetInstance().GraphicsMgrXNA.GraphicsDevice.PresentationParameters);
            TouchPanel.DisplayHeight = 480;
            TouchPanel.DisplayWidth = 800;
            TouchPanel.DisplayOrientation = DisplayOrientation.LandscapeLeft;
        }


        /// <summary>
        /// Freeing purchaseRequest lets Update start another purchase; keeping
        /// pendingPurchaseRequest lets it retry this one.
        /// </summary>
        void CompletePurchaseRequest(bool clear_pending_request)
        {
            purchaseRequest = null;
            if (clear_pending_request)
            {
                pendingPurchaseRequest = null;
            }
        }

        /// <summary>
        /// Removes the head only on success, so a failed or thrown consume stays first and is
        /// resent by Update when the tracker allows.
        /// </summary>
        void CompleteConsumeRequest(bool succeeded)
        {
            consumeAssetRequest = null;
            if (succeeded)
            {
                pendingConsumes.RemoveAt(0);
            }
        }


        /************ OFFER (PRODUCT LIST) ***********/
        public bool EnumerateOffersAsync()
        {
            // Reports OffersFailed as well as returning false when nobody is signed in, so a store
            // screen can react to both the missing sign-in and network failures.
            if (!VerifyWeHaveAGamerSignedIntoLive())
            {
                if (OffersFailed != null)
                {
                    OffersFailed();
                }
                return false;
            }

            int skip = 1;
            // Only one offer enumeration may run; a second call while one is in flight returns
            // false without raising any event.
            if (offerEnumerationRequest != null)
            {
                return false;
            }

            offerEnumerationRequest = new OfferEnumerationRequest();

            offerEnumerationRequest.EnumerateOffersCompleted += (object s, EnumerateOffersCompletedEventArgs e) =>
            {
                // Cleared before any outcome is handled, so Update can try again after a cancel or
                // an error.
                offerEnumerationRequest = null;

                if (e.Cancelled)
                {
                    HandleCancel();
                    return;
                }
                else if (e.Error != null)
                {
                    HandleError(e.Error);
                    if (OffersFailed != null)
                    {
                        OffersFailed();
                    }
                    return;
                }
                else
                {
                    // add the new offers, updating those if they are already there
                    Offers.Clear();
                    // The list is rebuilt from the response, so offers the marketplace no longer
                    // returns disappear and FindOfferForOfferId stops finding them.
                    foreach (Offer offer in e.Offers)
                    {
                        MyOffer myOffer = new MyOffer(offer);
                        Offers.Add(myOffer);
                    }

                    // ensure the offer icons have been downloaded
                    System.Collections.Generic.List<Uri> urlList = new System.Collections.Generic.List<Uri>();
                    foreach (MyOffer myOffer in Offers)
                    {
                        Offer offer = myOffer.Offer;
                        // Covers the two icon sizes, 0 and 1, which are cast to MyOffer.IconSize
                        // and compared with each image's integer size.
                        for (int sizeIndex = 0; sizeIndex < 2; sizeIndex++)
                        {
                            if (myOffer.GetIcon((MyOffer.IconSize)sizeIndex) == null)
                            {
                                //search through the image list to find the matching type
                                urlList.Clear();
                                int matchingImageIndex = 0;
                                // Searches from the end, so the last image of the wanted size
                                // wins; if none matches, the index stays 0 and the first image is
                                // used. For example, image sizes 1, 0, 1 with sizeIndex 1 pick
                                // index 2.
                                for (int imageIndex = offer.Images.Count - 1; imageIndex >= 0; imageIndex--)
                                {
                                    OfferImage oi = offer.Images[imageIndex];
                                    if ((int)oi.Size == sizeIndex)
                                    {
                                        matchingImageIndex = imageIndex;
                                        break;
                                    }
                                }
                                urlList.Add(offer.Images[matchingImageIndex].DownloadUrl);

                                string filenameForStorage = myOffer.GetImageFileNameForStorage();
                                // Each missing icon gets its own one-URL list, stored in the
                                // folder for that size under the offer's image file name.
                                FileDownloadManager.Instance.EnsureOneOfTheseUrisHasBeenDownloaded(
                                    urlList,
                                    myOffer,
                                    MyOffer.OfferImageStoreFolders[sizeIndex],
                                    filenameForStorage,
                                    false,
                                    FileDownloadManager.HasZipExtension(filenameForStorage),
                                    false);
                            }
                        }
                    }

                    // Recorded only after the list and icon downloads are set up; this is what
                    // makes HaveValidOfferData true.
                    networkActionTimeTracker.RecordIncomingSuccessfulResponse(Offers);

                    if (OffersChanged != null)
                    {
                        OffersChanged();
                    }
                }
            };

            // The attempt is recorded before sending so the tracker can space out retries even if
            // no reply ever arrives; up to 20 offers are asked for, in ascending product id order.
            networkActionTimeTracker.RecordOutgoingQueryAttempt(Offers);
            offerEnumerationRequest.EnumerateOffersAsync(MarketplaceTitleId, /*maxResults*/20, skip, /*category*/null, OrderingOption.ProductId, OrderingDirection.Ascending, /*state*/ null);

            return true;
        }

        /************ PURCHASE HISTORY (FOR WHEN YOU PAID FOR THE GAME BUT DIDN'T DOWNLOAD THE ADD ON: YOU DIDN'T HAVE A NETWORK CONNECTION WHEN YOU BOUGHT IT) ***********/
        public bool EnumeratePurchaseHistoryAsync()
        {
            // Unlike offer enumeration, this creates a new request without checking for one in
            // flight; Update only calls it when purchaseHistoryRequest is null.
            if (!VerifyWeHaveAGamerSignedIntoLive())
            {
                return false;
            }
            int skip = 1;

            purchaseHistoryRequest = new PurchaseHistoryRequest();

            // Asks only for purchases after the newest cached one: the query starts one second
            // after that time, or has no start date when the history is empty.
            DateTime? startDateUtc = purchaseHistoryManager.FindMostRecentPurchaseTime();
            if (startDateUtc.HasValue)
            {
                startDateUtc = startDateUtc.Value.AddSeconds(1);
            }

            purchaseHistoryRequest.EnumeratePurchaseHistoryCompleted += (object s, PurchaseReceiptEventArgs e) =>
            {
                purchaseHistoryRequest = null;
                if (e.Cancelled)
                {
                    HandleCancel();
                    return;
                }
                else if (e.Error != null)
                {
                    HandleError(e.Error);
                    return;
                }
                else
                {
                    // Receipts found this way need user permission to download, unlike a purchase
                    // just completed on screen.
                    AppendToLocalPurchaseHistory(e.Purchases, true);

                    networkActionTimeTracker.RecordIncomingSuccessfulResponse(purchaseHistoryManager);

                    // Rechecks every cached receipt, not just the new ones, so a download that
                    // never finished earlier is started again.
                    EnsureAllItemsInPurchaseHistoryAreDownloaded(true);

                    //we have used our refresh so the UI should display properly
                    HaveRefreshedPurchaseHistoryThisInstance = true;
                }
            };

            networkActionTimeTracker.RecordOutgoingQueryAttempt(purchaseHistoryManager);
            // Asks for up to 100 receipts of every media type.
            purchaseHistoryRequest.EnumeratePurchaseHistoryAsync(MarketplaceTitleId, 100, skip, null, MediaType.All, startDateUtc, null);

            return true;
        }


        /// <summary>
        /// Passes every cached receipt to EnsurePurchaseReceiptHasBeenDownloaded, which skips
        /// receipts without download URLs.
        /// </summary>
        public void EnsureAllItemsInPurchaseHistoryAreDownloaded(bool download_requires_user_permission)
        {
            foreach (SerializablePurchaseReceipt receipt in purchaseHistoryManager.PurchaseHistory.Values)
            {
                EnsurePurchaseReceiptHasBeenDownloaded(receipt, download_requires_user_permission);
            }
        }

        // NOTE: this handles both the "BeginPurchasedProductDownload()" model found in the exampleSDK, and the native SDK model, where the URI will be provided
        public void AppendToLocalPurchaseHistory(IEnumerable<PurchaseReceipt> new_receipts, bool download_requires_user_permission)
        {
            // Receipts are keyed by offer id, so a later receipt for the same offer replaces the
            // earlier one.
            foreach (PurchaseReceipt receipt in new_receipts)
            {
                // save the native purchase receipts into a semi-custom format we can serialize to local storage ourselves
                purchaseHistoryManager.PurchaseHistory[receipt.OfferId] = new SerializablePurchaseReceipt(receipt);

                // NOTE: some items are just for licensing purposes, such as a trial version, and as such do not have a uri for a browser-friendly download
                //  We still include the purchase receipt, but there is no downloadable data.  (Examples include assets, or "time-limited" offerings such as "buy a hotel, get the whole timezone free")
                if (receipt.DownloadUrls.Count > 0)
                {
                    // Passes the stored serializable copy, which is what
                    // EnsurePurchaseReceiptHasBeenDownloaded reads its URLs from.
                    EnsurePurchaseReceiptHasBeenDownloaded(purchaseHistoryManager.PurchaseHistory[receipt.OfferId], download_requires_user_permission);
                }
            }

            // Saves and raises the event once per batch, even when the batch is empty.
            OnPurchaseHistoryChanged();
        }

        public void EnsurePurchaseReceiptHasBeenDownloaded(SerializablePurchaseReceipt receipt, bool download_requires_user_permission)
        {
            // Receipts without download URLs are licence-only and have nothing to fetch.
            if (receipt.DownloadUrls_AsStrings.Count > 0)
            {
                string filenameForStorage = GetPackageFileNameForOfferId(receipt.OfferId);
                // The package goes to the DLC folder under the subclass's file name, and whether
                // it is unzipped follows that name's extension.
                FileDownloadManager.Instance.EnsureOneOfTheseUrisHasBeenDownloaded(receipt.GetDownloadUrls_AsListOfUris(), receipt.OfferId, DlcIsoStoreFolder, filenameForStorage, true, FileDownloadManager.HasZipExtension(filenameForStorage), download_requires_user_permission);
            }
        }

        void OnPurchaseHistoryChanged()
        {
            // Saves first, so listeners of PurchaseHistoryChanged see a state that is already on
            // disk.
            SavePurchaseHistoryCache();

            if (PurchaseHistoryChanged != null)
            {
                PurchaseHistoryChanged();
            }
        }


        /************ ASSET BALANCES ***********/
        void OnAssetBalancesChanged()
        {
            // Saves before raising the event, like OnPurchaseHistoryChanged.
            SaveAssetBalancesCache();

            if (AssetBalancesChanged != null)
            {
                AssetBalancesChanged();
            }
        }


        /// <summary>
        /// Ignores assets that have no cached balance, so nothing is queued for them.
        /// </summary>
        public void QueueAssetConsume(Asset asset)
        {
            if (!assetBalancesManager.AssetBalances.ContainsKey(asset.AssetId))
            {
                return;
            }

            PendingConsume pc = new PendingConsume()
            {
                AssetsToConsume = new SerializableAsset[] {new SerializableAsset(asset)},
                TransactionId = System.Guid.NewGuid() // this is the "client identifier created with System.Guid.NewGuid()." that is required by the ConsumeAssetCompleted API function, see http://msdn.microsoft.com/en-us/library/microsoft.phone.marketplace.consumeassetrequest.consumeasync(v=vs.92).aspx
            };
            // Queued before the balance check, so the consume is sent even when the local balance
            // looks too small.
            pendingConsumes.Add(pc);

            // optimistically update the asset balance here: this allows us to queue the request immediately when they spend something
            //  if you allow spending of assets while offline or in other strange cases, you may want to move this closer to where we call ConsumeAssetAsync()
            if (assetBalancesManager.AssetBalances[asset.AssetId] - (int)asset.Quantity < 0)
            {
                // we have *NEVER* hit this problem in testing, but you should handle it if you allow assets to be spent while in local-only mode (eg. while playing while not signed into Live...or in airplane mode)
                // ...so in this case, we could fetch the asset balance!
                EnumerateAssetBalancesAsync();
            }
            else
            {
                // For example, a balance of 5 and a quantity of 2 leave 3, which is saved at once;
                // a balance of 1 and a quantity of 2 would go to -1, so the balance is not reduced
                // and a fresh balance fetch is started instead.
                assetBalancesManager.AssetBalances[asset.AssetId] -= (int)asset.Quantity;

                OnAssetBalancesChanged();
            }
        }

        /// <summary>
        /// Sends only the head of the queue; Update calls it only when no consume request is
        /// running.
        /// </summary>
        bool ProcessFirstPendingConsumeAsync()
        {
            try
            {
                if (!VerifyWeHaveAGamerSignedIntoLive())
                {
                    return false;
                }

                consumeAssetRequest = new ConsumeAssetRequest();

                consumeAssetRequest.ConsumeCompleted += (object s, ConsumeCompletedEventArgs e) =>
                {
                    bool succeeded = false;
                    if (e.Cancelled)
                    {
                        HandleCancel();
                    }
                    else if (e.Error != null)
                    {
                        // The head stays queued after an error and is retried later.
                        HandleError(e.Error);

                        // refetch the asset balance to avoid overspend, as we updated our balance (approx) before making this request, eg. if you spent more before the completion arrived
                        // NOTE: this is *NEVER* been tested
                        EnumerateAssetBalancesAsync();
                    }
                    else
                    {
                        succeeded = true;
                        // Both tracker calls must come before CompleteConsumeRequest removes the
                        // head, or they would act on the next queued consume.
                        networkActionTimeTracker.RecordIncomingSuccessfulResponse(pendingConsumes[0]);
                        networkActionTimeTracker.Remove(pendingConsumes[0]);
                    }

                    CompleteConsumeRequest(succeeded);

                    if (succeeded)
                    {
                        // A fresh balance fetch replaces the optimistic local balance with the
                        // server's value.
                        EnumerateAssetBalancesAsync();
                    }
                };

                PendingConsume pc = pendingConsumes[0];
                List<Asset> assetList = new List<Asset>();
                foreach (SerializableAsset sca in pc.AssetsToConsume)
                {
                    // Each queued entry is turned back into marketplace Asset objects.
                    assetList.Add(new Asset(sca.AssetId, sca.Quantity));
                }

                // Recorded against the head entry, the same key Update checks before calling this
                // again.
                networkActionTimeTracker.RecordOutgoingQueryAttempt(pendingConsumes[0]);
                consumeAssetRequest.ConsumeAsync(MarketplaceTitleId,
                    pc.TransactionId, // this is the "client identifier created with System.Guid.NewGuid()." that is required by the ConsumeAssetCompleted API function, see http://msdn.microsoft.com/en-us/library/microsoft.phone.marketplace.consumeassetrequest.consumeasync(v=vs.92).aspx
                    assetList,
                    assetList);


            }
            catch (Exception ex)
            {
                // A throw while sending keeps the head queued and frees consumeAssetRequest, so
                // Update can retry.
                CompleteConsumeRequest(false);
                HandleError(ex);
            }
            return true;
        }


        /// <summary>
        /// Returns false without any request when nobody is signed in.
        /// </summary>
        public bool EnumerateAssetBalancesAsync()
        {
            if (!VerifyWeHaveAGamerSignedIntoLive())
            {
                return false;
            }

            if (assetRequest != null)
            {
                assetRequest.CancelAsync(); // this seems to cause issues....we want to just wait for whatever came back: there's no reason to abort it now
                assetRequest = null;
            }

            assetRequest = new AssetRequest();

            assetRequest.EnumerateAssetsCompleted += (object s, EnumerateAssetsEventArgs e) =>
            {
                assetRequest = null;
                if (e.Cancelled)
                {
                    HandleCancel();
                    return;
                }
                else if (e.Error != null)
                {
                    HandleError(e.Error);
                    return;
                }
                else
                {
                    // The response replaces the whole dictionary, including optimistic reductions;
                    // assets missing from the response disappear, and GetAssetBalance then returns
                    // -1 for them.
                    assetBalancesManager.AssetBalances.Clear();
                    foreach (Asset asset in e.Assets)
                    {
                        assetBalancesManager.AssetBalances[asset.AssetId] = (int)asset.Quantity;
                    }

                    networkActionTimeTracker.RecordIncomingSuccessfulResponse(assetBalancesManager);
                    OnAssetBalancesChanged();
                }
            };

            networkActionTimeTracker.RecordOutgoingQueryAttempt(assetBalancesManager);
            assetRequest.EnumerateAssetsAsync(MarketplaceTitleId);

            return true;
        }


        void HandleCancel()
        {
        }

        /// <summary>
        /// Holds the most recent error from any request; it is replaced, never cleared, by
        /// HandleError.
        /// </summary>
        public Exception LastError;

        void HandleError(Exception err)
        {
            LastError = err;
            if (LastErrorChanged != null)
            {
                LastErrorChanged();
            }
        }

        /// <summary>
        /// True while any of the five request kinds is running.
        /// </summary>
        public bool HasRequestsInFlight { get { return offerEnumerationRequest != null || purchaseHistoryRequest != null || purchaseRequest != null || consumeAssetRequest != null || assetRequest != null; } }

        public bool HasPurchasedOffer(Offer offer)
        {
            // Checks only the cached purchase history, not the marketplace.
            return FindPurchaseReceiptForOfferId(offer.OfferId) != null;
        }

        public MyOffer FindOfferForOfferId(Guid offer_id)
        {
            MyOffer offer = null;
            if (Offers != null)
            {
                // Returns the first offer whose id compares equal, or null when none matches or
                // Offers is null.
                offer = Offers.Where(offer_element => offer_element.Offer.OfferId.CompareTo(offer_id) == 0).FirstOrDefault();
            }

            return offer;
        }

        public SerializablePurchaseReceipt FindPurchaseReceiptForOfferId(Guid offer_id)
        {
            SerializablePurchaseReceipt result = null;
            if (purchaseHistoryManager != null)
            {
                // Result stays null when the offer has no receipt or the history has not been
                // loaded.
                purchaseHistoryManager.PurchaseHistory.TryGetValue(offer_id, out result);
            }

            return result;
        }

        // use this function to acquire reward balance info, etc.
        public Dictionary<Guid, SerializablePurchaseReceipt> GetPurchaseHistory()
        {
            // Null until Initialize has loaded or created the history.
            if (purchaseHistoryManager == null)
            {
                return null;
            }
            else
            {
                return purchaseHistoryManager.PurchaseHistory;
            }
        }

        //use this function to acquire Asset balance
        public Dictionary<int, int> GetAssetBalences()
        {
            // Keys are asset ids and values are balances; null before Initialize.
            if (assetBalancesManager == null)
            {
                return null;
            }
            else
            {
                return (assetBalancesManager.AssetBalances);
            }
        }

        public int GetAssetBalance(int AssetId)
        {
            // -1 means no balance is cached for this asset or the balances are not loaded yet.
            int result = -1;

            if (assetBalancesManager != null)
            {
                if (assetBalancesManager.AssetBalances.ContainsKey(AssetId))
                {
                    result = assetBalancesManager.AssetBalances[AssetId];
                }
            }
            return result;
        }

        public bool IsOfferContentDownloaded(Guid offer_id)
        {
            // Checks for the completion marker next to the package rather than the package itself,
            // so a partly written package does not count as downloaded.
            string filenameForStorage = GetPackageFileNameForOfferId(offer_id);
            string filenameRelativeToIsoStoreRoot = Path.Combine(DlcIsoStoreFolder, filenameForStorage);
            string completion_marker_file = FileDownloadManager.GetCompletionMarkerFilename(filenameRelativeToIsoStoreRoot);
            return IsoStorageHelpers.IsoStore.FileExists(completion_marker_file);
        }

        void SavePurchaseHistoryCache()
        {
            IsoStorageHelpers.EnsureDirectoryExists(DlcIsoStoreFolder);
            // FileMode.Create overwrites any older cache file.
            using (IsolatedStorageFileStream isolatedStorageStream = IsoStorageHelpers.IsoStore.OpenFile(purchaseHistoryCachePath, FileMode.Create, FileAccess.Write))
            {
                purchaseHistoryManager.Serialize(isolatedStorageStream);
            }
        }

        void SaveAssetBalancesCache()
        {
            IsoStorageHelpers.EnsureDirectoryExists(DlcIsoStoreFolder);
            // Overwrites the older balances file the same way.
            using (IsolatedStorageFileStream isolatedStorageStream = IsoStorageHelpers.IsoStore.OpenFile(assetBalancesCachePath, FileMode.Create, FileAccess.Write))
            {
                assetBalancesManager.Serialize(isolatedStorageStream);
            }
        }

        void LoadOrCreateCaches()
        {
            // Offers are never cached on disk; they start empty and are filled only by a network
            // enumeration.
            Offers = new List<MyOffer>();

            if (IsoStorageHelpers.IsoStore.FileExists(purchaseHistoryCachePath))
            {
                using (IsolatedStorageFileStream isolatedStorageStream = IsoStorageHelpers.IsoStore.OpenFile(purchaseHistoryCachePath, FileMode.Open, FileAccess.Read))
                {
                    purchaseHistoryManager = PurchaseHistoryManager.Deserialize(isolatedStorageStream);
                }
            }
            else
            {
                purchaseHistoryManager = new PurchaseHistoryManager();
            }

            if (IsoStorageHelpers.IsoStore.FileExists(assetBalancesCachePath))
            {
                using (IsolatedStorageFileStream isolatedStorageStream = IsoStorageHelpers.IsoStore.OpenFile(assetBalancesCachePath, FileMode.Open, FileAccess.Read))
                {
                    bool use_asset_deserialzation_fallback = false; // change this line to ensure you can test the fallback code in the else clause
                    if (use_asset_deserialzation_fallback)
                    {
                        IsoStorageHelpers.SafeDeleteFile(assetBalancesCachePath);
                        assetBalancesManager = new AssetBalancesManager();
                        // we could fetch up to date asset data, but we can't do that unless we get the network action time tracker logic correct...
                    }
                    else
                    {
                        // Reads the saved balances; a throw here reaches the catch in Initialize,
                        // which deletes both caches and starts again.
                        assetBalancesManager = AssetBalancesManager.Deserialize(isolatedStorageStream);
                    }
                }
            }
            else
            {
                assetBalancesManager = new AssetBalancesManager();
            }
        }

        /// <summary>
        /// Calls to this method are dropped from builds without the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("DEBUG")]
        public void DbgResetInMemoryCachesAndNetworkActionTimeTracker()
        {
            // reset this stuff to simulate an app restart
            Offers = new List<MyOffer>();
            purchaseHistoryManager = new PurchaseHistoryManager();
            assetBalancesManager = new AssetBalancesManager();
            networkActionTimeTracker = new NetworkActionTimeTracker();
        }

        public bool HaveGamerSignedIntoLive
        {
            get
            {
                // Also false when the applet reports an update available, which stops every
                // marketplace request while that flag is set.
                return XNAConnect.getGamer() != null && XNAConnect.getGamer().IsSignedInToLive && !CApplet.GetInstance().m_updateAvailable;
            }
        }

        protected virtual void EnterDLCUI()
        {
            // Marks the marketplace screen as showing, then switches to portrait.
            DLCUIIsActive = true;
            StartProfileHack();
        }

        protected virtual void ExitDLCUI()
        {
            // Clears the flag, then restores landscape.
            DLCUIIsActive = false;
            EndProfileHack();
        }

        bool VerifyWeHaveAGamerSignedIntoLive()
        {
            // Every request path calls this before creating its request.
            if (!HaveGamerSignedIntoLive)
            {
                return false;
            }

            return true;
        }
    }
}
