/*
 * Hosts the game on the phone and connects it to downloadable content, store offers and the app
 * lifecycle. The constructor checks the launch parameters to see whether the app is being rebuilt
 * after tombstoning. It then registers the file-download and DLC manager components and subscribes
 * to their events. Download events update a progress string and send completion or errors to the
 * window system as tunnel commands; offer, error and balance events become widget commands.
 * Deactivation and activation work as a pair through a flag in the phone's state store, and they
 * pause and resume the online service. Game input is withheld while the DLC UI is shown.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using com.zenmetor.shared;
using DLCFramework;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Windows;
using PXNA;

#endregion

namespace PXNA
{
    public sealed class CGameApplet : CApplet 
    {
        /// <summary>
        /// Passed to CFlurry.StartSession every time the app is activated.
        /// </summary>
        public const string FLURRY_KEY = "YOUR_FLURRY_API_KEY";
        internal const int TitleId = 0x47551394;

        // Launch token for tombstoned application rehydrations.
        private const string rehydrate_token = "rehydrate";

        /// <summary>
        /// Set by OnActivated when the state flag written by OnDeactivated's background path is
        /// found with value 1.
        /// </summary>
        public bool m_deactivated = false;
        /// <summary>
        /// Set only when OnDeactivated pauses CNGS, so OnActivated calls Resume only after a
        /// matching Pause.
        /// </summary>
        public bool m_paused = false;

        /// <summary>
        /// One-shot guard for the download prompt in Update. It is set once the prompt has been
        /// shown, whatever the answer, and nothing shown here resets it.
        /// </summary>
        bool m_askedToDownload = false;

        private string downloadStr;
        /// <summary>
        /// Progress text shown for the current download, such as "0%", "42.4%", "verifying..." or
        /// "unzipping...". It is cleared to null on completion or error.
        /// </summary>
        private string downloadStatus;

        public static bool ServerBasicMoneyObtained;
        public static bool ServerAdvancedMoneyObtained;

        public enum ContentType
        {
            Default,
            GPS,
            Hunting,
            Temporary,
            /// <summary>
            /// Last member, so its value, 4, is the count of the members before it.
            /// </summary>
            NumContentTypes,
        }

        public CGameApplet()
            : base( CGameApp.CreateInstance, CGameAppFactory.CreateInstance )
        {
            bool isRehydratingFromTombstone = false;
            string tombstoneInfo = null;
            
            // If the SessionID parameter is missing, the app starts fresh. If it is present, only
            // a value beginning with the rehydrate token marks a return from tombstoning.
            if( LaunchParameters.TryGetValue( "SessionID", out tombstoneInfo ) )
            {
                isRehydratingFromTombstone = tombstoneInfo.StartsWith( rehydrate_token );
            }

            TombstoneManager.Initialize(isRehydratingFromTombstone);
            XNAConnect xnaConnect = XNAConnect.Instance;

            //DLC
            Components.Add(new FileDownloadManager(this));

            // Handlers are attached in the constructor, before Initialize and the first Update, so
            // no download or offer event raised later is missed.
            FileDownloadManager.Instance.FileDownloadStarted += Instance_FileDownloadStarted;
            FileDownloadManager.Instance.FileDownloadProgressUpdated += Instance_FileDownloadProgressUpdated;
            FileDownloadManager.Instance.FileDownloadCompleted += Instance_FileDownloadCompleted;
            FileDownloadManager.Instance.FileVerifyStarted += Instance_FileVerifyStarted;
            FileDownloadManager.Instance.FileUnzipStarted += Instance_FileUnzipStarted;
            FileDownloadManager.Instance.FileDownloadErrored += Instance_FileDownloadErrored;

            Components.Add(new MyDLCManager(this));

            DLCManager.Instance.OffersChanged += DLCManager_OffersChanged;
            DLCManager.Instance.OffersFailed += DLCManager_OffersFailed;
            DLCManager.Instance.LastErrorChanged += DLCManager_ErrorChanged;
            DLCManager.Instance.PurchaseHistoryChanged += Instance_PurchaseHistoryChanged;

            DLCManager.Instance.AssetBalancesChanged += Instance_AssetBalancesChanged;
        }

        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        protected override void generateEvents()
        {
            // While the store UI is up, no game events are generated, so taps on the store do not
            // also reach the game underneath.
            if (DLCManager.Instance.DLCUIIsActive)
            {
                return;
            }

            base.generateEvents();
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Runs on every frame until the prompt has been shown once.
            if (m_askedToDownload == false &&
                FileDownloadManager.Instance.PendingDownloads.Count > 0)
            {
                bool hasPendingDownload = false;
                String downloadMessage = "You have purchased the following content, but haven't downloaded them yet, do you want to download them now?\n";

                foreach (FileDownloadWorkItem workItem in FileDownloadManager.Instance.PendingDownloads)
                {
                    // Only items not yet started are listed. Their ClientData holds the purchase
                    // Guid, which is used to look up the offer name in the purchase history.
                    if (workItem.CurrentState == FileDownloadWorkItem.State.NotStarted)
                    {
                        Guid purchaseId = (Guid)workItem.ClientData;

                        SerializablePurchaseReceipt purchaseReceipt = DLCManager.Instance.GetPurchaseHistory()[purchaseId];

                        downloadMessage += "\n" + purchaseReceipt.OfferName;
                        hasPendingDownload = true;
                    }
                }

                // If no item is still NotStarted, nothing is shown and the guard stays false, so
                // the check runs again next frame.
                if (hasPendingDownload)
                {
                    // MessageBox.Show blocks the update until the user answers. On OK, every
                    // pending item is given user permission, not only the ones listed in the
                    // message.
                    if (System.Windows.MessageBox.Show(downloadMessage, "Info", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        foreach (FileDownloadWorkItem workItem in FileDownloadManager.Instance.PendingDownloads)
                        {
                            workItem.CurrentState = FileDownloadWorkItem.State.NotStartedWithUserPermission;
                        }
                    }

                    // only ask once when user launch the app
                    m_askedToDownload = true;
                }
            }
        }

        protected override void OnActivated(object sender, EventArgs events)
        {
            base.OnActivated(sender, events);

            // The flag is written as "1" by OnDeactivated. It is removed after reading so the next
            // deactivation can Add it again without hitting a duplicate key.
            if (PhoneApplicationService.Current.State.ContainsKey("BugVillage_State"))
            {
                string dive_state = PhoneApplicationService.Current.State["BugVillage_State"] as string;
                if (!string.IsNullOrEmpty(dive_state) && short.Parse(dive_state) == 1)
                {
                    m_deactivated = true;
                }
                PhoneApplicationService.Current.State.Remove("BugVillage_State");
            }

            // Back from the background, the online service resyncs its network time.
            if (m_paused)
            {
                CNGS.GetInstance().Resume();
            }
            m_paused = false;


            CFlurry.StartSession(FLURRY_KEY);
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // A back-key exit goes through the base handler. Any other deactivation takes the
            // background path, which stores the flag, pauses the online service and raises
            // Deactivated itself without calling the base.
            if (!backKeyExit)
            {
                App.Instance().OnEnterBackground();

                // Dictionary Add fails if the key is still present. The code therefore relies on
                // OnActivated removing the key between two deactivations.
                PhoneApplicationService.Current.State.Add("BugVillage_State", "1");
                m_paused = true;
                CNGS.GetInstance().Pause();
                PhoneApplicationService.Current.RaiseDeactivated();
            }
            else
            {
                base.OnDeactivated(sender, args);
            }
        }

        protected override void Initialize()
        {
            // The data loader is set up before base.Initialize, which in XNA initializes the
            // registered components and calls LoadContent.
            DataLoader.Instance.Initialize(this);

            base.Initialize();
        }

        public override void HandleGameUpdateRequired( Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException e )
        {
            base.HandleGameUpdateRequired( e );

            // After the base handling, the user is asked to install the required update.
            XNAConnect.PromptForUpdate();
        }

        // Asks the store again whether this copy is a trial; the demo manager keeps the answer.
        public void CheckTrialMode()
        {
            CDemoMgr.GetInstance().Read();
        }

        public void UpdateNeeded()
        {
            // Records the state on the base class's sign-in status so the base can act on it.
            signinStatus = SigninStatus.UpdateNeeded;
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // App shutdown and the Closing notification happen before the base exit handling.
            App.Instance().Shutdown();
            PhoneApplicationService.Current.RaiseClosing();

            base.OnExiting(sender, args);
        }

        void Instance_FileDownloadErrored(FileDownloadWorkItem arg1, Exception arg2)
        {
            // The status text is cleared first. An error command with the offer is sent only when
            // ClientData is a MyOffer.
            downloadStr = null;
            downloadStatus = null;

            MyOffer offer = arg1.ClientData as MyOffer;

            if (offer != null)
            {
                WindowApp.HandleTunnelCommand((uint)DownloadStatus_command.IDC_FOOTER_DOWNLOAD_ERROR, offer);
            }
        }

        void Instance_FileVerifyStarted(FileDownloadWorkItem obj)
        {
            downloadStatus = "verifying...";
        }

        void Instance_FileUnzipStarted(FileDownloadWorkItem obj)
        {
            downloadStatus = "unzipping...";
        }

        void Instance_FileDownloadStarted(FileDownloadWorkItem obj)
        {
            downloadStatus = "0%";
        }

        void Instance_FileDownloadProgressUpdated(FileDownloadWorkItem obj)
        {
            // PercentComplete is scaled by 100 and shown with one decimal, so 0.4237 becomes
            // "42.4%".
            downloadStatus = (string)XString.Format("{0:F1}%", obj.PercentComplete * 100f);
        }

        void Instance_FileDownloadCompleted(FileDownloadWorkItem obj)
        {
            downloadStr = null;
            downloadStatus = null;

            MyOffer offer = obj.ClientData as MyOffer;
            if (offer != null)
            {
                // The downloaded file is opened read-only from isolated storage. The using block
                // disposes the stream when HandleTunnelCommand returns, so the receiver must read
                // it during that call.
                using (var isoStoreFileStream =
                  DLCFramework.IsoStorageHelpers.IsoStore.OpenFile(obj.TargetIsoFullPath, FileMode.Open, FileAccess.Read))
                {
                    WindowApp.HandleTunnelCommand((uint)DownloadStatus_command.IDC_FOOTER_VIEW_OFFERS, offer, isoStoreFileStream);
                }
            }
        }

        void DLCManager_OffersChanged()
        {
            // Offer changes are passed on only when the manager reports valid offer data.
            if (DLCManager.Instance.HaveValidOfferData)
            {
                WindowApp.HandleTunnelCommand((uint)Widget_command.CMD_ON_DLC_AVAILABLE);
            }
        }

        void DLCManager_OffersFailed()
        {
            WindowApp.HandleTunnelCommand((uint)Widget_command.CMD_ON_DLC_FAILED);
        }

        void DLCManager_ErrorChanged()
        {
            var currentError = DLCManager.Instance.LastError;
            WindowApp.HandleCommand((uint)Widget_command.CMD_SHOW_DLC_ERROR);
        }

        void Instance_PurchaseHistoryChanged()
        {
                
        }

        void Instance_AssetBalancesChanged()
        {
            int goldBalance = DLCManager.Instance.GetAssetBalance((int)CDLCMoneyTypes.ASSET_ID_GOLD);
            int moneyBalance = DLCManager.Instance.GetAssetBalance((int)CDLCMoneyTypes.ASSET_ID_MONEY);

            // Only positive balances are written into the player's local asset slots. The shop
            // widget still receives both raw values, so gold 0 and money 250 updates only money
            // and sends (0, 250).
            if (goldBalance > 0)
            {
                DRADARIA_Player.GetInstance().UpdateAsset((int)CDLCMoneyTypes.LOCAL_INDEX_GOLD, goldBalance);
            }
            if (moneyBalance > 0)
            {
                DRADARIA_Player.GetInstance().UpdateAsset((int)CDLCMoneyTypes.LOCAL_INDEX_MONEY, moneyBalance);
            }

            WindowApp.HandleCommand((uint)Widget_command.CMD_UPDATE_SHOP_ASSET_BALANCE, goldBalance, moneyBalance);

        }

        /// <summary>
        /// Decodes the image with XNA's Texture2D, then copies out 4 bytes per pixel, so a 64x32
        /// image gives 8192 bytes. The surface is created from those decoded bytes and the texture
        /// size, and the wrapping array stream is closed afterwards. The caller's stream is not
        /// closed here.
        /// </summary>
        public static ICRenderSurface GetRenderSurfaceFromPngStream(Stream stream)
        {
            Texture2D pTexture = Texture2D.FromStream(CApplet.GetInstance().GraphicsDevice, stream);

            byte[] rgba = new byte[pTexture.Width * pTexture.Height * 4];
            pTexture.GetData<byte>(rgba);

            CArrayInputStream pArBytes = new CArrayInputStream();
            pArBytes.Open(rgba, (uint)rgba.Length);
            ICRenderSurface pRenderSurface = com.zenmetor.shared.ICRenderSurface.CreateSurfaceFromPNGStream(pArBytes, (uint)pTexture.Width, (uint)pTexture.Height, true);

            pArBytes.Close();

            return pRenderSurface;
        }
    } //end class
} //end namespace
