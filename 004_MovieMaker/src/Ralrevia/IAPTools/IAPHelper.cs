/*
 * Manages the app's in-app purchases and trial limits. It builds the product catalogue and the
 * Fortumo payment data, decides ownership from Store licenses, roaming flags and cached
 * early-adopter settings, and gates trial use of plugins with usage counters kept in roaming
 * settings. Every purchase route ends in BuyProductFromStore, which installs either the paid
 * product or its free "_UNLOCK" license; Fortumo payments and unlock codes call it with freeUnlock
 * set. A per-product setting moves from "PaidNotUnlocked" to "PaidAndUnlocked" so that an
 * interrupted install can be finished later. Several methods reach other members through App.IAP
 * rather than this.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using MovieMaker;
using MovieMaker.Models;
using Windows.ApplicationModel.Store;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Ralrevia.IAPTools
{
    /// <summary>
    /// Holds the license source, the product list and the cached ownership state. Other app code
    /// reaches the instance through App.IAP.
    /// </summary>
    public class IAPHelper
    {
        public enum ProductId { Undefined = -1, TimeUnlock = 0, FxTrBasePack = 1, FxTrBasePack2 = 2, MMConsole = 3, InstagramUpload = 4, ZoomTR = 5, TrackLibrary = 6, ExclusiveTrackLibrary = 7, AudioSoundLibrary = 8, AudioFadeTR = 9, SlotCoinsX5 = 10, SlotCoinsX5_Review = 11, FxTrProPack = 12, TitlePro = 13, YouTubeClient = 14 };

        private ApplicationDataContainer roamingSettings;
        private StorageFolder roamingFolder;

        /// <summary>
        /// Chosen once in the constructor: the simulator while a debugger is attached, the real
        /// Store otherwise. Every license check in the class reads it.
        /// </summary>
        private LicenseInformation licenseInformation;
        /// <summary>
        /// Rebuilt in place by RefreshProductIds, so UI bound to this observable collection sees a
        /// Clear followed by the Adds rather than a new instance. ShowProductInfo(ProductId) looks
        /// products up here.
        /// </summary>
        public ObservableCollection<ExtraContentModel> Products { get; private set; }
        public string IAPTrialMessage;

        /// <summary>
        /// Sets the caches to their "unknown" values before touching the Store. Any failure while
        /// getting the license source or building the catalogue is written to debug output and
        /// rethrown as a new exception whose message carries the original one.
        /// </summary>
        public IAPHelper()
        {
            roamingSettings = ApplicationData.Current.RoamingSettings;
            roamingFolder = ApplicationData.Current.RoamingFolder;

            IAPTrialMessage = "\r\n\r\nDo you need more evaluation time ?\r\nJust leave a nice review on the Store page writing why you love Movie Maker, once visible (usually after 48h) just send me a screenshot of it at support@moviemaker.example, and I will send you an extension code :)";

            imgFolderPath = "ms-appx:///Assets/Icons/Products/";

            LastRedeemCodeProductId = string.Empty;

            // -1 means "not computed yet" for both tri-state caches; IsUnlocked and
            // IsEarlyPaidAdopter compute the value on first use and then return the cached 0 or 1.
            _isUnlocked = -1;

            _IsEarlyPaidAdopter = -1;

            FortumoCurrentPaymentProductId = ProductId.Undefined;

            try
            {
                // With a debugger attached the Store simulator supplies licenses; IsBuyed and the
                // early-adopter checks also return false in that case, so every product looks
                // unowned while debugging.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    licenseInformation = CurrentAppSimulator.LicenseInformation;
                }
                else
                {
                    licenseInformation = CurrentApp.LicenseInformation;
                }

                // The handler below has an empty body, so license changes update nothing here by
                // themselves.
                licenseInformation.LicenseChanged += licenseInformation_LicenseChanged;
                Products = new ObservableCollection<ExtraContentModel>();
                // Products must exist before this call because RefreshProductIds starts by
                // clearing it.
                RefreshProductIds();
            }
            catch (Exception e)
            {
                // Only the message of the caught exception survives in the rethrown one; the stack
                // trace reaches the debug output alone.
                System.Diagnostics.Debug.WriteLine(e.StackTrace);
                throw new System.Exception("IAPHelper() error: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the product page for a catalogue entry. If the entry carries no payment options,
        /// the four defaults (Store, Fortumo, unlock code, slot machine) are attached to the model
        /// itself, so later calls see them already set.
        /// </summary>
        public void ShowProductInfo(ExtraContentModel product)
        {
            try
            {
                if (product.Payments == null || product.Payments.Count == 0)
                {
                    //add free os purchasable products
                    product.Payments = new List<PaymentModel> {
                        new PaymentModel(PaymentModel.PaymentType.Store, "Microsoft Store", "pay as usual"),
                        new PaymentModel(PaymentModel.PaymentType.Fortumo, "Fortumo", "pay with mobile"),
                        new PaymentModel(PaymentModel.PaymentType.UnlockCode, "Unlock Code", "enter an unlock code"),
                        new PaymentModel(PaymentModel.PaymentType.SlotMachine, "Do you feel lucky?", "win this content for free !!"),
                    };
                }

                // YouTubeClient also has no entry in FortumoIAPs, so BuyProductFromFortumo could
                // not look it up anyway.
                if (product.ProductId==ProductId.YouTubeClient)
                {
                    //remove FORTUMO which CAN'T manage IAPs of 1 month
                    product.Payments.RemoveAll(x => x.Type == PaymentModel.PaymentType.Fortumo);
                }

                // The product is handed over through the static App.currentExtraContent, because
                // Navigate is called without a parameter; it must be set before navigating.
                App.currentExtraContent = product;
                App.RootFrame.Navigate(typeof(MovieMaker.ProductInfoPage));
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "ShowProductInfo");
            }
        }

        /// <summary>
        /// Builds a one-off ExtraContentModel from loose values and shows it through the model
        /// overload. A null payments list gets the same four defaults that overload would add; an
        /// empty list is passed on and replaced there.
        /// </summary>
        public void ShowProductInfo(string title, string imagePath, List<PaymentModel> payments = null, string link = "", string description = "", string trialLimitations = "")
        {
            try
            {
                if (payments == null)
                {
                    payments = new List<PaymentModel> {
                        new PaymentModel(PaymentModel.PaymentType.Store, "Microsoft Store", "pay as usual"),
                        new PaymentModel(PaymentModel.PaymentType.Fortumo, "Fortumo", "pay with mobile"),
                        new PaymentModel(PaymentModel.PaymentType.UnlockCode, "Unlock Code", "enter an unlock code"),
                        new PaymentModel(PaymentModel.PaymentType.SlotMachine, "Do you feel lucky?", "win this content for free !!"),
                    };
                }

                ExtraContentModel extra = new ExtraContentModel(title, imagePath, link, description, trialLimitations, payments);
                ShowProductInfo(extra);
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "ShowProductInfo");
            }
        }

        /// <summary>
        /// Looks the id up in Products. Only the ten ids added by RefreshProductIds are found;
        /// AudioFadeTR, the slot-coin ids, FxTrProPack and TitlePro raise "product not found",
        /// which the catch turns into a displayed message instead of a crash.
        /// </summary>
        public void ShowProductInfo(ProductId product) //get fake ExtraContentModel
        {
            try
            {
                ExtraContentModel extra = Products.FirstOrDefault((x) => { return x.ProductId == product; });
                if (extra == null)
                {
                    throw new System.Exception(product.ToString() + " product not found");
                }
                ShowProductInfo(extra);
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "ShowProductInfo");
            }
        }

        /// <summary>
        /// Cleared at the start of each ManagePromoCode call and then compared against the
        /// slot-coin product names after a code is redeemed.
        /// </summary>
        public string LastRedeemCodeProductId;
        /// <summary>
        /// Asks the user for an unlock code and applies it to product id. It returns true when a
        /// license ended up installed or the app was unlocked, and false when the user cancelled,
        /// the code was refused, the network was missing, or slot coins were granted instead. Three
        /// kinds of code are handled in order: the exact master code, a fixed list of legacy codes
        /// checked against the server, then any other code redeemed per product through
        /// AzureHelper.RedeemCode.
        /// </summary>
        public async Task<bool> ManagePromoCode(ProductId id)
        {
            try
            {
                LastRedeemCodeProductId = string.Empty;

                // Owned products are refused up front, so a code is never spent on something
                // already licensed.
                if (App.IAP.IsBuyed(id))
                {
                    await App.DisplayMessage("You already own this plugin ;)", "");
                    return false;
                }

                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    await App.DisplayMessage("Check your internet connection.");
                    return false;
                }

                string r = await App.InputBox("Unlock code: ", "", InputScopeNameValue.AlphanumericFullWidth).ConfigureAwait(true);

                // A blank or whitespace-only entry counts as a cancel, and no message is shown.
                if (string.IsNullOrEmpty(r.Trim()))
                {
                    return false;
                }
                else
                {
                    // This comparison runs before lowercasing, so the master code must match case
                    // exactly.
                    if (r == "<MASTER_UNLOCK_CODE>")
                    {
                        // Because this roaming flag is written first, IsBuyed reports the product
                        // as owned (outside the debugger), so the BuyProductFromStore call below
                        // shows its "already own" message and returns true without a Store
                        // request.
                        ApplicationData.Current.RoamingSettings.Values[id.ToString() + "@CodeUnlocked"] = "1";
                        await App.DisplayMessage("Unlocked");
                        if (await App.IAP.BuyProductFromStore(id, true))
                        {
                            await App.DisplayMessage(id.ToString() + " plugin is now unlocked !!\r\n\r\nIf you like, please leave a nice review on the Store to support the develpment, thank you ;) !!!");
                        }
                        return true;
                    }
                    else
                    {
                        // Every code past this point is compared in lower case.
                        r = r.ToLower();

                        // Legacy codes go to RedeemOldUnlockCode, which answers with a plain
                        // string ("OK", "NETWORKERR", "SOLDOUT" or something else). New codes go
                        // to RedeemCode, which answers with a LicenseStatus.
                        AzureHelper ah = new AzureHelper();
                        //Obsolete Unlock Codes
                        switch (r)
                        {
                            case "wpcentral2":
                            case "satya_nadella":
                            case "plaffo2":
                            case "windowsteca2":
                            case "windowsblogitalia2":
                            case "wprules":
                            case "wpcentral":
                            case "satyanadella":
                            case "plaffo":
                            case "windowsteca":
                            case "windowsblogitalia":
                            case "wp_central":
                            case "_satyanadella":
                            case "@plaffo":
                            case "windows_teca":
                            case "windows_blog_italia":
                            case "_paracelso":
                            case "_ILOVEWPA":
                            case "wpc_code":
                            case "_wplaffo":
                            case "_wbi_":
                            case "_sdr_":
                            case "_rth_":
                            case "_bbp_":
                            case "_er4_":
                            case "_wpc_":
                            case "_plf_":
                            case "_un1_":

                                {
                                    try
                                    {
                                        // An app that is already unlocked does not spend the
                                        // legacy code again; it only reinstalls the free
                                        // TimeUnlock license.
                                        if (App.IAP.IsUnlocked())
                                        {
                                            if (await App.IAP.BuyProductFromStore(ProductId.TimeUnlock, true))
                                            {
                                                await App.DisplayMessage("Movie Maker 8.1 is time unlocked again with the Transitions and Effects Base Pack for free.\r\n\r\nIf you like MM, please leave a nice review on the Store to support the develpment, thank you ;) !!!");
                                            }
                                            return true;
                                        }
                                        else
                                        {
                                            // A code accepted by the server unlocks the whole app:
                                            // the in-memory cache, the catalogue and the roaming
                                            // "unlocked" flag are all updated before the free
                                            // TimeUnlock license is installed.
                                            string result = await ah.RedeemOldUnlockCode(r);
                                            if (result == "OK")
                                            {
                                                App.IAP._isUnlocked = 1;
                                                App.IAP.RefreshProductIds();

                                                ApplicationData.Current.RoamingSettings.Values["unlocked"] = "1";

                                                if (await App.IAP.BuyProductFromStore(ProductId.TimeUnlock, true))
                                                {
                                                    await App.DisplayMessage("Movie Maker 8.1 is now time unlocked with the Transitions and Effects Base Pack for free.\r\n\r\nIf you like MM, please leave a nice review on the Store to support the develpment, thank you ;) !!!");
                                                }
                                                return true;
                                            }
                                            else
                                            {
                                                // Each non-OK answer shows its own message and
                                                // returns false. Any string other than the two known
                                                // ones gets the generic retry message.
                                                if (result == "NETWORKERR")
                                                {
                                                    await App.DisplayMessage("Please check your internet connection and retry.");
                                                }
                                                else
                                                {
                                                    if (result == "SOLDOUT")
                                                    {
                                                        await App.DisplayMessage("The KeyCode is sold-out, please buy the full version to support the develpment.");
                                                    }
                                                    else
                                                    {
                                                        await App.DisplayMessage("There was an error, please retry later.");
                                                    }
                                                }
                                                return false;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // An exception in the legacy branch is reported without
                                        // awaiting the message and ends in the false return that
                                        // follows.
                                        App.DisplayMessage(e, "UnlockCode");
                                    }
                                    return false;
                                }
                        }

                        //New Codes
                        AzureHelper.LicenseStatus result2 = await ah.RedeemCode(r, id).ConfigureAwait(true);

                        // The statuses are tested one by one, and any status not listed here falls
                        // through and is treated as an accepted code.
                        if (result2 == AzureHelper.LicenseStatus.NetworkError)
                        {
                            await App.DisplayMessage("Check your internet connection.");
                            return false;
                        }

                        if (result2 == AzureHelper.LicenseStatus.NotFound || result2 == AzureHelper.LicenseStatus.Invalid)
                        {
                            await App.DisplayMessage("Invalid code.");
                            return false;
                        }

                        if (result2 == AzureHelper.LicenseStatus.SoldOut)
                        {
                            await App.DisplayMessage("Sold out.");
                            return false;
                        }

                        if (result2 == AzureHelper.LicenseStatus.Used)
                        {
                            await App.DisplayMessage("This code cannot be reused.");
                            return false;
                        }

                        // Slot-coin codes add five coins to the roaming "slot_coins" counter and
                        // return false on purpose, so no license install follows. For example, a
                        // stored count of 2 becomes 7. int.Parse throws on a non-numeric stored
                        // value, which ends in the outer catch.
                        if (id == ProductId.SlotCoinsX5 || LastRedeemCodeProductId == ProductId.SlotCoinsX5.ToString() || LastRedeemCodeProductId == ProductId.SlotCoinsX5_Review.ToString())
                        {
                            int slotCoins = int.Parse(Utils.GetRoamingSettings("slot_coins", "0", false));
                            Utils.SaveRoamingSettings("slot_coins", (slotCoins + 5).ToString());
                            await App.DisplayMessage("Click on 'Do you feel lucky?' to try to win a plugin for free :) !!!", "+5 coins");
                            return false;
                        }

                        // The product is marked "PaidNotUnlocked" before the install is attempted.
                        // If the install fails, BuyProductFromStore forces the free-unlock path on
                        // the next try, and VerifyPendingFortumoPayments retries it at a later
                        // start for products that have Fortumo data.
                        Utils.SaveSettings(id.ToString(), "PaidNotUnlocked");
                        await App.DisplayMessage("Unlock code accepted: click ok to install the free license.");

                        // With freeUnlock set, a product other than TimeUnlock is requested as
                        // "<id>_UNLOCK". On success BuyProductFromStore also turns the
                        // "PaidNotUnlocked" mark into "PaidAndUnlocked".
                        if (await App.IAP.BuyProductFromStore(id, true))
                        {
                            await App.DisplayMessage(id.ToString() + " plugin is now unlocked !!\r\n\r\nIf you like, please leave a nice review on the Store to support the develpment, thank you ;) !!!");
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "ManagePromoCode");
                return false;
            }
        }

        /// <summary>
        /// True for the four effects that IsIAP also maps to FxTrBasePack; the other FxTrBasePack
        /// items, including the transitions, return false here.
        /// </summary>
        public bool IsFxTxBaseBack(ToolBarItemEnum type)
        {
            if (
                    type == ToolBarItemEnum.Gray_FX ||
                    type == ToolBarItemEnum.Fisheye_FX ||
                    type == ToolBarItemEnum.Pinch_FX ||
                    type == ToolBarItemEnum.Warp_FX
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for exactly the seven effects that IsIAP maps to FxTrBasePack2.
        /// </summary>
        public bool IsFxTxBaseBack2(ToolBarItemEnum type)
        {
            if (
                type == ToolBarItemEnum.BlueContrast_FX ||
                type == ToolBarItemEnum.Bright_FX ||
                type == ToolBarItemEnum.Edge_FX ||
                type == ToolBarItemEnum.LeftShadow_FX ||
                type == ToolBarItemEnum.Sepia_FX ||
                type == ToolBarItemEnum.Toon_FX ||
                type == ToolBarItemEnum.Twirl_FX
                )
                {
                    return true;
                }
                return false;
        }

        /// <summary>
        /// Prefix of the packaged icon URIs; the catalogue appends "&lt;ProductId&gt;.png" to it.
        /// </summary>
        private string imgFolderPath;
        /// <summary>
        /// Fortumo service id and secret for each product that can be paid through Fortumo. It is
        /// built only once, on the first RefreshProductIds call, and BuyProductFromFortumo indexes
        /// it directly, so a product missing here cannot be bought through Fortumo.
        /// </summary>
        private Dictionary<ProductId, Dictionary<FortumoKeys, string>> FortumoIAPs;
        /// <summary>
        /// Keys of the inner dictionaries in FortumoIAPs.
        /// </summary>
        public enum FortumoKeys { ServiceID = 0, Secret = 1 }

        //update in VBIT only (TEST from https://fortumo.com/dashboard + PROD from terminal APP)
        public void RefreshProductIds()
        {
            try
            {
                // Ten products are listed, and their order here is the order the catalogue shows.
                // AudioFadeTR is missing from this list but present in FortumoIAPs, and
                // YouTubeClient is the reverse.
                Products.Clear();
                Products.Add(new ExtraContentModel(ProductId.TimeUnlock, "Trial and time limits unlock", imgFolderPath + ProductId.TimeUnlock.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.FxTrBasePack, "Effect and Transition Base Pack", imgFolderPath + ProductId.FxTrBasePack.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.FxTrBasePack2, "Effect Pack +7", imgFolderPath + ProductId.FxTrBasePack2.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.ZoomTR, "Rotate & Zoom Transition", imgFolderPath + ProductId.ZoomTR.ToString() + ".png"));

                Products.Add(new ExtraContentModel(ProductId.TrackLibrary, "Music track library", imgFolderPath + ProductId.TrackLibrary.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.AudioSoundLibrary, "Short sounds for your movies", imgFolderPath + ProductId.AudioSoundLibrary.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.ExclusiveTrackLibrary, "Exclusive composed soundtracks", imgFolderPath + ProductId.ExclusiveTrackLibrary.ToString() + ".png"));

                Products.Add(new ExtraContentModel(ProductId.InstagramUpload, "Instagram uploader", imgFolderPath + ProductId.InstagramUpload.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.YouTubeClient, "YouTube uploader/downloader", imgFolderPath + ProductId.YouTubeClient.ToString() + ".png"));
                Products.Add(new ExtraContentModel(ProductId.MMConsole, "Movie Maker for Desktop wifi link", imgFolderPath + ProductId.MMConsole.ToString() + ".png"));

                //(test) Fortumo keys -> https://developers.fortumo.com/products/your_product
                if (FortumoIAPs == null)
                {
                    // Each product gets its own new inner dictionary, so the entries never share
                    // one instance. Dictionary.Add throws on a duplicate key, which the catch
                    // below would report.
                    FortumoIAPs = new Dictionary<ProductId, Dictionary<FortumoKeys, string>>();

                    Dictionary<FortumoKeys, string> fortumoData = new Dictionary<FortumoKeys, string>();
                    //TimeUnlock
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_TIME_UNLOCK>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_TIME_UNLOCK>");
                    FortumoIAPs.Add(ProductId.TimeUnlock, fortumoData);
                    //AudioFade
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_AUDIO_FADE>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_AUDIO_FADE>");
                    FortumoIAPs.Add(ProductId.AudioFadeTR, fortumoData);
                    //AudioSoundLibrary *NEW*
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_AUDIO_SOUND_LIBRARY>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_AUDIO_SOUND_LIBRARY>");
                    FortumoIAPs.Add(ProductId.AudioSoundLibrary, fortumoData);
                    //ExclusiveTrackLibrary *NEW*
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_EXCLUSIVE_TRACK_LIBRARY>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_EXCLUSIVE_TRACK_LIBRARY>");
                    FortumoIAPs.Add(ProductId.ExclusiveTrackLibrary, fortumoData);
                    //FxTrBasePack
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_FX_TR_BASE_PACK>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_FX_TR_BASE_PACK>");
                    FortumoIAPs.Add(ProductId.FxTrBasePack, fortumoData);
                    //FxTrBasePack2
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_FX_TR_BASE_PACK2>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_FX_TR_BASE_PACK2>");
                    FortumoIAPs.Add(ProductId.FxTrBasePack2, fortumoData);
                    //Instagram
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_INSTAGRAM_UPLOAD>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_INSTAGRAM_UPLOAD>");
                    FortumoIAPs.Add(ProductId.InstagramUpload, fortumoData);
                    //MmConsole *NEW*
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_MM_CONSOLE>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_MM_CONSOLE>");
                    FortumoIAPs.Add(ProductId.MMConsole, fortumoData);
                    //TrackLibrary *NEW*
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_TRACK_LIBRARY>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_TRACK_LIBRARY>");
                    FortumoIAPs.Add(ProductId.TrackLibrary, fortumoData);
                    //ZoomTR
                    fortumoData = new Dictionary<FortumoKeys, string>();
                    fortumoData.Add(FortumoKeys.ServiceID, "<FORTUMO_SERVICE_ID_ZOOM_TR>");
                    fortumoData.Add(FortumoKeys.Secret, "<FORTUMO_SECRET_ZOOM_TR>");
                    FortumoIAPs.Add(ProductId.ZoomTR, fortumoData);
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "RefreshProductIds");
            }
        }

        private void licenseInformation_LicenseChanged()
        {
        }

        /// <summary>
        /// Maps an overlay button to the product that licenses it, or Undefined when the button is
        /// free. Six buttons are paid; any other value, including a new enum member, falls to the
        /// default branch.
        /// </summary>
        public ProductId IsIAP(OverlayButtonEnum key) //se puo verificare se un plugin e iap
        {
            try
            {
                ProductId prodId = ProductId.Undefined;

                switch (key)
                {
                    case OverlayButtonEnum.MMConsole:
                        prodId = ProductId.MMConsole;
                        break;
                    case OverlayButtonEnum.TrackLibrary:
                        prodId = ProductId.TrackLibrary;
                        break;
                    case OverlayButtonEnum.InstagramUpload:
                        prodId = ProductId.InstagramUpload;
                        break;
                    case OverlayButtonEnum.AudioSoundLibrary:
                        prodId = ProductId.AudioSoundLibrary;
                        break;
                    case OverlayButtonEnum.ExclusiveTrackLibrary:
                        prodId = ProductId.ExclusiveTrackLibrary;
                        break;
                    case OverlayButtonEnum.YouTubeUpload:
                        prodId = ProductId.YouTubeClient;
                        break;
                    default:
                        prodId = ProductId.Undefined;
                        break;
                }

                return prodId;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsIAP");
                return ProductId.Undefined;
            }
        }

        /// <summary>
        /// Maps a toolbar effect or transition to its product pack: twelve items to FxTrBasePack,
        /// seven to FxTrBasePack2, and one each to ZoomTR and AudioFadeTR. Any other item returns
        /// Undefined, so callers can treat it as free.
        /// </summary>
        public ProductId IsIAP(ToolBarItemEnum key) //se puo verificare se un plugin e iap
        {
            try
            {
                ProductId prodId = ProductId.Undefined;

                switch (key)
                {
                    case ToolBarItemEnum.Gray_FX:
                    case ToolBarItemEnum.Fisheye_FX:
                    case ToolBarItemEnum.Pinch_FX:
                    case ToolBarItemEnum.Warp_FX:
                    
                    case ToolBarItemEnum.Invert_FX:
                    case ToolBarItemEnum.Slow_FX:

                    case ToolBarItemEnum.Fade_TR:
                    case ToolBarItemEnum.CrossFade_TR:
                    case ToolBarItemEnum.Slide_TR:
                    case ToolBarItemEnum.Stripe_TR:
                    case ToolBarItemEnum.Twist3D_TR:
                    case ToolBarItemEnum.Fold3D_TR:
                        prodId = ProductId.FxTrBasePack;
                        break;
                    case ToolBarItemEnum.Sepia_FX:
                    case ToolBarItemEnum.Bright_FX:
                    case ToolBarItemEnum.LeftShadow_FX:
                    case ToolBarItemEnum.BlueContrast_FX:
                    case ToolBarItemEnum.Edge_FX:
                    case ToolBarItemEnum.Toon_FX:
                    case ToolBarItemEnum.Twirl_FX:
                        prodId = ProductId.FxTrBasePack2;
                        break;
                    case ToolBarItemEnum.ZoomRotate_TR:
                        prodId = ProductId.ZoomTR;
                        break;
                    case ToolBarItemEnum.AudioFade_TR:
                        prodId = ProductId.AudioFadeTR;
                        break;
                    default:
                        prodId = ProductId.Undefined;
                        break;
                }

                return prodId;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsIAP");
                return ProductId.Undefined;
            }
        }

        /// <summary>
        /// True only for an unowned product whose roaming "&lt;id&gt;_counter" is zero. A missing
        /// or unparsable counter leaves TryParse at 0, which also counts as first use.
        /// </summary>
        public bool IsFirstUsage(ProductId id)
        {
            try
            {
                if (IsBuyed(id))
                {
                    return false;
                }

                long counter = 0;
                long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_counter", "0", false), out counter);

                bool b = counter == 0;
                return b;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsFirstUsage");
                return false;
            }
        }

        public bool IsBuyed(ProductId id)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                return false;
            }

            try
            {
                switch (id)
                {
                    case ProductId.TimeUnlock:
                        // TimeUnlock is owned when the app is no longer a trial, when it was
                        // unlocked, or when anything at all was paid for.
                        if (!licenseInformation.IsTrial || IsUnlocked() || App.IAP.PaidSomething()) return true;
                        break;
                    case ProductId.FxTrBasePack:
                        // IsEarlyAdopter2 reads only the setting stored by IsEarlyAdopter2Async or
                        // IsEarlyAdopterAsync, so it needs one of those to have run first.
                        if (IsEarlyAdopter2() || IsUnlocked()) return true;
                        break;
                    case ProductId.ZoomTR: case ProductId.TrackLibrary: //old bec TimeUnlock = basepack
                        if (IsEarlyPaidAdopter()) return true;
                        break;
                }

                string strId = id.ToString();

                //Usage for Library Plugins
                string key_CodeUnlocked = id.ToString() + "@CodeUnlocked";
                // Set by the master unlock code in ManagePromoCode; only the exact value "1"
                // counts.
                if (ApplicationData.Current.RoamingSettings.Values.ContainsKey(key_CodeUnlocked))
                {
                    string value_CodeUnlocked = ApplicationData.Current.RoamingSettings.Values[key_CodeUnlocked].ToString();
                    if (value_CodeUnlocked == "1")
                    {
                        return true;
                    }
                }

                if (licenseInformation.ProductLicenses[strId].IsActive)
                {
                    return true;
                }

                // TimeUnlock has no "_UNLOCK" counterpart, because its free install requests the
                // plain "TimeUnlock" id.
                if (id != ProductId.TimeUnlock)
                {
                    if (licenseInformation.ProductLicenses[strId + "_UNLOCK"].IsActive)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsBuyed");
                return true;
            }
        }

        /// <summary>
        /// Returns true when the app is bought, when a paid flag was stored earlier, or when any
        /// product (paid or "_UNLOCK" license) is active. The first hit is persisted, so later
        /// calls stop at the setting check without scanning licenses.
        /// </summary>
        public bool PaidSomething() //called at purchase, and under true skips the every 24h limitation
        {
            try
            {
                if (!licenseInformation.IsTrial)
                {
                    return true;
                }

                if (Utils.GetSettings("PaidSomething", "0", false) == "1")
                {
                    return true;
                }

                // Scans every ProductId except Undefined, in enum order, and stops at the first
                // active license.
                foreach (ProductId id in Enum.GetValues(typeof(ProductId)).Cast<ProductId>().Where(x => x != ProductId.Undefined))
                {
                    string strId = id.ToString();
                    if (licenseInformation.ProductLicenses[strId].IsActive) //max
                    {
                        //max (IAP per info)
                        Utils.SaveSettings("PaidSomething", "1");
                        return true;
                    }
                    else
                    {
                        if (id != ProductId.TimeUnlock)
                        {
                            if (licenseInformation.ProductLicenses[strId + "_UNLOCK"].IsActive) //vanilla
                            {
                                //max (IAP per info)
                                Utils.SaveSettings("PaidSomething", "1");
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "PaidSomething");
                return false;
            }
        }

        /// <summary>
        /// Tri-state cache for IsUnlocked: -1 means not computed, 0 locked, 1 unlocked. It is
        /// public because ManagePromoCode, BuyProductFromStore and IsEarlyAdopterAsync set it
        /// directly after they change the unlock state.
        /// </summary>
        public int _isUnlocked; //-1, 0, 1
        /// <summary>
        /// Once the cache holds 0 or 1 it is returned without rereading settings. Otherwise the app
        /// counts as unlocked if roaming "unlocked" is "1" or PaidSomething is true. Passing
        /// skipSaveInMemory computes the answer without caching it, so a later call recomputes it.
        /// </summary>
        public bool IsUnlocked(bool skipSaveInMemory = false)
        {
            if (_isUnlocked == 0)
            {
                return false;
            }

            if (_isUnlocked == 1)
            {
                return true;
            }

            bool isUnlocked = false;
            string k1 = "unlocked";
            if (ApplicationData.Current.RoamingSettings.Values.ContainsKey(k1))
            {
                string v = ApplicationData.Current.RoamingSettings.Values[k1].ToString();
                if (v == "1") isUnlocked = true;
            }

            // PaidSomething is checked only when the roaming flag did not already decide the
            // result, which saves the license scan in that case.
            if (!isUnlocked && PaidSomething())
            {
                isUnlocked = true;
            }

            if (!skipSaveInMemory)
            {
                _isUnlocked = isUnlocked ? 1 : 0;
            }

            return isUnlocked;
        }

        /// <summary>
        /// Tri-state cache for IsEarlyPaidAdopter, with the same -1/0/1 meaning as _isUnlocked.
        /// Unlike _isUnlocked it is private and is set only by that method.
        /// </summary>
        private int _IsEarlyPaidAdopter; // -1, 0, 1
        /// <summary>
        /// True when the app is not a trial and the persisted "EarlyAdopter" setting is "1". The
        /// result is cached after the first decision, so a setting written later in the session is
        /// not seen until restart. Errors answer true.
        /// </summary>
        public bool IsEarlyPaidAdopter()
        {
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    return false;
                }

                if (_IsEarlyPaidAdopter == 0)
                {
                    return false;
                }

                if (_IsEarlyPaidAdopter == 1)
                {
                    return true;
                }

                // A trial is cached as "not early" even if the setting says otherwise.
                if (licenseInformation.IsTrial)
                {
                    _IsEarlyPaidAdopter = 0;
                    return false;
                }

                string setting = Utils.GetSettings("EarlyAdopter", "-1", false);
                if (setting == "1")
                {
                    _IsEarlyPaidAdopter = 1;
                    return true;
                }
                else
                {
                    //better to keep maintain the pagatori paganti some tranches, stopping to have time to a wrong one
                    _IsEarlyPaidAdopter = 0;
                    return false;
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsEarlyPaidAdopter");
                return true;
            }
        }

        /// <summary>
        /// Synchronous read of the persisted "EarlyAdopter2" flag, with no license or network
        /// check. Anything other than "1", including the "-1" default, gives false.
        /// </summary>
        public bool IsEarlyAdopter2()
        {
            string setting = Utils.GetSettings("EarlyAdopter2", "-1", false);
            if (setting == "1")
            {
                //isTrial gia verificato prima
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works out, and persists as "EarlyAdopter2", whether the app was bought before a fixed
        /// cutoff date. A stored "1" or "0" decides at once; later steps try, in order, the trial
        /// state, the earlier early-adopter status, the purchase date stored by
        /// IsEarlyAdopterAsync, and finally the Store receipt.
        /// </summary>
        public async Task<bool> IsEarlyAdopter2Async()
        {
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    return false;
                }

                // "-1" is the "never decided" default, and it is the only value that lets the
                // checks below run.
                string earlyAdopter = Utils.GetSettings("EarlyAdopter2", "-1", false);
                if (earlyAdopter == "1")
                {
                    return true;
                }
                if (earlyAdopter == "0")
                {
                    return false;
                }

                if (licenseInformation.IsTrial)
                {
                    Utils.SaveSettings("EarlyAdopter2", "0");
                    return false;
                }

                // Someone who already counts as an early paid adopter also counts for this second
                // tier.
                if (IsEarlyPaidAdopter()) //pre-ok
                {
                    Utils.SaveSettings("EarlyAdopter2", "1");
                    return true;
                }

                DateTime purchaseDate = DateTime.MinValue;
                long longDate = 0;
                // "AppPurchaseDate" holds DateTime.ToBinary output written by IsEarlyAdopterAsync;
                // when it parses, it settles the answer without any network access.
                if (long.TryParse(Utils.GetSettings("AppPurchaseDate", "", false), out longDate))
                {
                    purchaseDate = DateTime.FromBinary(longDate);

                    if (purchaseDate <= new DateTime(2014, 8, 7)) //max
                    {
                        Utils.SaveSettings("EarlyAdopter2", "1");
                        return true;
                    }
                    else
                    {
                        Utils.SaveSettings("EarlyAdopter2", "0");
                        return false;
                    }
                }

                // With no network the method answers true but stores nothing, so the check runs
                // again on a later call.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return true;
                }

                // This always queries the real CurrentApp, even while debugging; the debugger case
                // has already returned above.
                string Receipt = await CurrentApp.GetAppReceiptAsync();

                // IndexOf returns -1 when the marker is absent; only a result of exactly 0 takes
                // the branch below.
                int startDate = Receipt.IndexOf("PurchaseDate=", 0, Receipt.Length);

                if (startDate == 0) //invalid encrypted receipt
                {
                    Utils.SaveSettings("EarlyAdopter2", "1"); //email... try
                    return true;
                }

                // Takes ten characters at a fixed offset past the marker and expects them to read
                // "YYYY-MM-DD". A receipt too short for that throws in Substring, which the catch
                // below turns into true.
                string sData = Receipt.Substring(startDate + 14, 10);

                //YYYY-MM-DD!!
                string[] parts = sData.Split('-');
                int year = 0;
                int month = 0;
                int day = 0;

                // A slice that does not split into three integers is stored and treated as early
                // adopter.
                if (parts.Length != 3 ||
                    !int.TryParse(parts[0], out year) ||
                    !int.TryParse(parts[1], out month) ||
                    !int.TryParse(parts[2], out day))
                {
                    Utils.SaveSettings("EarlyAdopter2", "1"); //email... try
                    return true;
                }

                // new DateTime throws on an out-of-range month or day, which also ends in the
                // catch and a true answer.
                purchaseDate = new DateTime(year, month, day); //insurance ?
                Utils.SaveSettings("PurchaseDate", purchaseDate.ToString());

                if (purchaseDate < new DateTime(2014, 8, 1)) //max,
                {
                    Utils.SaveSettings("EarlyAdopter2", "1");
                    return true;
                }
                else
                {
                    Utils.SaveSettings("EarlyAdopter2", "0");
                    return false;
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsEarlyAdopter2Async");
                return true;
            }
        }

        /// <summary>
        /// Decides the first-tier early-adopter status from the trial state and the receipt
        /// purchase date, and sets the second tier and the global unlock on the way. Only the trial
        /// path and the unparsable-receipt path write "EarlyAdopter"; a dated receipt writes
        /// "AppPurchaseDate" and "EarlyAdopter2" instead.
        /// </summary>
        public async Task<bool> IsEarlyAdopterAsync()
        {
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    return false;
                }

                string earlyAdopter = Utils.GetSettings("EarlyAdopter", "-1", false);

                if (earlyAdopter == "1")
                {
                    return true;
                }
                if (earlyAdopter == "0")
                {
                    return false;
                }

                // A trial is marked "not early" for both tiers. If no roaming "unlocked" flag
                // exists yet, the server's AzureHelper.IsUnlocked answer is cached in both the
                // roaming setting and _isUnlocked.
                if (licenseInformation.IsTrial)
                {
                    Utils.SaveSettings("EarlyAdopter", "0");
                    Utils.SaveSettings("EarlyAdopter2", "0");

                    if (!ApplicationData.Current.RoamingSettings.Values.ContainsKey("unlocked") && NetworkInterface.GetIsNetworkAvailable())
                    {
                        AzureHelper azure = new AzureHelper();
                        if (await azure.IsUnlocked())
                        {
                            ApplicationData.Current.RoamingSettings.Values["unlocked"] = "1";
                            _isUnlocked = 1;
                        }
                        else
                        {
                            ApplicationData.Current.RoamingSettings.Values["unlocked"] = "0";
                            _isUnlocked = 0;
                        }
                    }
                    return false;
                }

                // Offline, the method answers true without storing a decision.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return true;
                }

                string Receipt = await CurrentApp.GetAppReceiptAsync();

                int startDate = Receipt.IndexOf("PurchaseDate=", 0, Receipt.Length);
                if (startDate == 0)
                { //invalid encrypted receipt
                    Utils.SaveSettings("EarlyAdopter", "1"); //email... try
                    return true;
                }

                // The same fixed-offset ten-character "YYYY-MM-DD" slice as in
                // IsEarlyAdopter2Async.
                string sData = Receipt.Substring(startDate + 14, 10);

                //YYYY-MM-DD!!
                string[] parts = sData.Split('-');
                int year = 0;
                int month = 0;
                int day = 0;

                if (parts.Length != 3 ||
                    !int.TryParse(parts[0], out year) ||
                    !int.TryParse(parts[1], out month) ||
                    !int.TryParse(parts[2], out day))
                {
                    Utils.SaveSettings("EarlyAdopter", "1"); //email... try
                    return true;
                }

                // Stored as ToBinary text, so IsEarlyAdopter2Async can later rebuild the same
                // value with DateTime.FromBinary.
                DateTime d = new DateTime(year, month, day); //insurance ?
                Utils.SaveSettings("AppPurchaseDate", d.ToBinary().ToString());

                // A purchase date inside a narrow fixed window also sets the roaming "unlocked"
                // flag. The _isUnlocked cache is not touched here, so a cached 0 stays in effect
                // until restart.
                if (d < new DateTime(2014, 6, 26) && d >= new DateTime(2014, 6, 16, 0, 0, 1) && d <= new DateTime(2014, 6, 17, 23, 59, 59))
                {
                    ApplicationData.Current.RoamingSettings.Values["unlocked"] = "1";
                }

                // Purchases before the cutoff are stored as second-tier early adopters; everything
                // later is stored as not.
                if (d < new DateTime(2014, 8, 1))
                {
                    Utils.SaveSettings("EarlyAdopter2", "1");
                    return true;
                }

                Utils.SaveSettings("EarlyAdopter2", "0");
                return false;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "IsEarlyAdopterAsync");
                return false;
            }
        }

        /// <summary>
        /// Installs a product from the Store and returns whether it is now held. When the app is
        /// already owned, it answers true after a message. TimeUnlock bought normally goes through
        /// the full-app purchase; every other case requests a product license, and freeUnlock
        /// switches to the "&lt;id&gt;_UNLOCK" license. Paid purchases also set PaidSomething and
        /// add slot coins.
        /// </summary>
        public async Task<bool> BuyProductFromStore(ProductId id, bool freeUnlock = false) //bypass encryption, direct call to store purchase
        {
            bool really = false;
            try
            {
                if (IsBuyed(id))
                {
                    await App.DisplayMessage("You already own this " + (!freeUnlock ? "plugin." : "unlock."));
                    return true;
                }

                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    await App.DisplayMessage("Please verify your internet connection and retry.");
                    return false;
                }

                // A "PaidNotUnlocked" mark, left by Fortumo or an unlock code, forces the
                // free-unlock path, so the user is not charged by the Store a second time.
                string settingPurchaseType = Utils.GetSettings(id.ToString(), "-1", false);
                if (settingPurchaseType == "PaidNotUnlocked")
                {
                    freeUnlock = true;
                }

                if (id == ProductId.TimeUnlock && !freeUnlock)
                {
                    // Passing false asks for no receipt. The result is read back from IsTrial
                    // rather than from the call, so a cancelled dialog leaves really false.
                    await CurrentApp.RequestAppPurchaseAsync(false);
                    really = !licenseInformation.IsTrial;
                    if (really) //not redeemed code or started IAP
                    {
                        Utils.SaveSettings("PaidSomething", "1");

                        // The full-app purchase adds 3 coins, for example 4 stored coins become 7.
                        // int.Parse throws on a non-numeric stored value, and the catch then
                        // returns really, which is already true at that point.
                        int slotCoins = int.Parse(Utils.GetRoamingSettings("slot_coins", "0", false));
                        Utils.SaveRoamingSettings("slot_coins", (slotCoins + 3).ToString());

                        _isUnlocked = 1; //save time -> limited to plugin that unlock all app Time limits only
                    }
                    return really;
                }
                else
                {
                    // A free TimeUnlock is requested under its plain id, and every other free
                    // install uses the "_UNLOCK" suffix, which matches the licenses that IsBuyed
                    // checks.
                    string pId = id.ToString();
                    if (freeUnlock && id != ProductId.TimeUnlock)
                    {
                        pId = pId + "_UNLOCK";
                    }
                    PurchaseResults results = await CurrentApp.RequestProductPurchaseAsync(pId);

                    // AlreadyPurchased counts as success, so repeating an interrupted install
                    // finishes quietly and is not refused.
                    if (results.Status == ProductPurchaseStatus.AlreadyPurchased || results.Status == ProductPurchaseStatus.Succeeded)
                    {
                        really = true;

                        if (!freeUnlock)
                        {
                            Utils.SaveSettings("PaidSomething", "1");

                            //add x coins in slot machine
                            int slotCoins = int.Parse(Utils.GetRoamingSettings("slot_coins", "0", false));
                            // Per-product bonus, with a further 3 added on save. For example
                            // InstagramUpload with 0 stored coins saves 7 + 3 = 10, and
                            // FxTrBasePack saves 5 + 3 = 8. Products with no case, such as
                            // YouTubeClient, get only the 3.
                            switch (id)
                            {
                                case ProductId.TimeUnlock:
                                    slotCoins += 5;
                                    break;
                                case ProductId.FxTrBasePack:
                                    slotCoins += 5;
                                    break;
                                case ProductId.FxTrBasePack2:
                                    slotCoins += 5;
                                    break;
                                case ProductId.MMConsole:
                                    slotCoins += 5;
                                    break;
                                case ProductId.InstagramUpload:
                                    slotCoins += 7;
                                    break;
                                case ProductId.ZoomTR:
                                    slotCoins += 5;
                                    break;
                                case ProductId.TrackLibrary:
                                    slotCoins += 5;
                                    break;
                                case ProductId.ExclusiveTrackLibrary:
                                    slotCoins += 5;
                                    break;
                                case ProductId.AudioSoundLibrary:
                                    slotCoins += 5;
                                    break;
                                case ProductId.AudioFadeTR:
                                    slotCoins += 5;
                                    break;
                            }
                            Utils.SaveRoamingSettings("slot_coins", (slotCoins + 3).ToString());
                        }

                        // Only a free install that was marked "PaidNotUnlocked" is promoted to
                        // "PaidAndUnlocked"; other free installs leave the setting unchanged.
                        if (freeUnlock && settingPurchaseType == "PaidNotUnlocked")
                        {
                            Utils.SaveSettings(id.ToString(), "PaidAndUnlocked");
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                // An exception after a completed full-app purchase still reports true through
                // really.
                App.DisplayMessage(e, "BuyProductFromStore");
                return really;
            }
        }

        /// <summary>
        /// Takes one payment at a time through Fortumo, then installs the product's free "_UNLOCK"
        /// license through the Store. It returns true once the payment succeeded, even if that
        /// install did not, because the "PaidNotUnlocked" mark lets the install be completed later.
        /// </summary>
        public async Task<bool> BuyProductFromFortumo(ProductId id)
        {
            try
            {
                // A payment still in flight is refused by throwing. The catch then reports the
                // message and also clears FortumoCurrentPayment.
                if (FortumoCurrentPayment != null)
                {
                    throw new System.Exception("Pending payment, please wait.");
                }

                string settingPurchaseType = Utils.GetSettings(id.ToString(), "notfound", false);

                {
                    if (IsBuyed(id))
                    {
                        await App.DisplayMessage("You already own this plugin.");
                        return true;
                    }

                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        await App.DisplayMessage("Please verify your internet connection and retry.");
                        return false;
                    }

                    // A payment that already went through is not charged again; only the pending
                    // Store install is repeated.
                    if (settingPurchaseType == "PaidNotUnlocked")
                    {
                        bool unlocked = await BuyProductFromStore(id, true);
                        return unlocked;
                    }

                    bool freeUnlocked = false;

                    // The indexer throws KeyNotFoundException for a product without Fortumo data,
                    // such as YouTubeClient; the catch reports it and returns false.
                    Dictionary<FortumoKeys, string> fortumoData = FortumoIAPs[id];

                    // Removing the handler before adding it keeps it attached at most once.
                    FortumoCurrentPayment = new RennoNo.Payment2(fortumoData[FortumoKeys.ServiceID], fortumoData[FortumoKeys.Secret]);
                    FortumoCurrentPayment.Completed -= Fortumo_PaymentCompleted;
                    FortumoCurrentPayment.Completed += Fortumo_PaymentCompleted;

                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        //popup after payment sent
                        FortumoCurrentPayment.AddParameter("test", "ok");
                        //also https://gfx.fortumo.com/gfx/apps_payment_testing.html -> webview tester
                    }

                    // Stored before showing the payment UI, because the Completed handler
                    // identifies the product only through this field.
                    FortumoCurrentPaymentProductId = id;

                    RennoNo.PaymentCompletedArgs response = await FortumoCurrentPayment.ShowAsync();

                    // The Completed handler may already have detached and cleared the payment in
                    // its finally block, hence the null check.
                    if (FortumoCurrentPayment != null)
                    {
                        FortumoCurrentPayment.Completed -= Fortumo_PaymentCompleted;
                        FortumoCurrentPayment = null;
                    }

                    // Only the ok status continues. The failed, cancelled and pending messages are
                    // left to the Completed handler.
                    if (response.status == RennoNo.PaymentStatuses.ok)
                    {
                        MessageDialog msg = new MessageDialog("Payment with Fortumo is complete, thank you!\r\n\r\nNow install the unlock to be able to use the plugin.", "Finalizing");
                        msg.Commands.Add(new UICommand("Install"));
                        await msg.ShowAsync();

                        //get IAP promocode
                        freeUnlocked = await BuyProductFromStore(FortumoCurrentPaymentProductId, true);
                        // BuyProductFromStore sees the "PaidNotUnlocked" mark written by the
                        // Completed handler and requests the free "_UNLOCK" license.
                        if (freeUnlocked)
                        {
                            Utils.SaveSettings(FortumoCurrentPaymentProductId.ToString(), "PaidAndUnlocked");
                            await App.DisplayMessage("Unlock complete, you can now use the plugin.\r\n\r\nThis unlock will be preserved across reinstalltion, and is valid across multiple devices associated to your Microsoft Account.");
                        }
                        else
                        {
                            await App.DisplayMessage("Payment was successful, but the unlock was not installed.\r\nPlease retry to complete the process (you will be not double-charged).");
                        }
                        // Payment success is reported even when the install failed, so callers do
                        // not ask the user to pay again.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "BuyProductFromFortumo");
                if (FortumoCurrentPayment != null)
                {
                    FortumoCurrentPayment.Completed -= Fortumo_PaymentCompleted;
                    FortumoCurrentPayment = null;
                }

                return false;
            }
        }

        /// <summary>
        /// Non-null only while a Fortumo payment is open; BuyProductFromFortumo uses it as the
        /// one-payment-at-a-time guard.
        /// </summary>
        public RennoNo.Payment2 FortumoCurrentPayment = null;
        /// <summary>
        /// Product of the current or most recent Fortumo payment; it is not reset when the payment
        /// ends.
        /// </summary>
        public ProductId FortumoCurrentPaymentProductId;

        /// <summary>
        /// Records the payment outcome. On ok it marks the product "PaidNotUnlocked" only when no
        /// state exists yet, so an existing "PaidAndUnlocked" is never downgraded. Other statuses
        /// only show a message. The finally block detaches the handler and clears the current
        /// payment, so whichever of this handler and BuyProductFromFortumo finishes first does the
        /// cleanup.
        /// </summary>
        private async void Fortumo_PaymentCompleted(object sender, RennoNo.PaymentCompletedArgs e)
        {
            bool freeUnlocked = false;
            try
            {
                if (e.status == RennoNo.PaymentStatuses.ok)
                {
                    // "-1" is the default returned when the product has no stored purchase state.
                    string unlocked = Utils.GetSettings(FortumoCurrentPaymentProductId.ToString(), "-1", false);
                    if (unlocked == "-1") //not required with invoicing
                    {
                        Utils.SaveSettings(FortumoCurrentPaymentProductId.ToString(), "PaidNotUnlocked");
                    }
                }
                else if (e.status == RennoNo.PaymentStatuses.failed)
                {
                    await App.DisplayMessage("The purchase is failed, please retry later.");
                }
                else if (e.status == RennoNo.PaymentStatuses.cancelled)
                {
                    await App.DisplayMessage("The purchase was aborted.");
                }
                else if (e.status == RennoNo.PaymentStatuses.pending)
                {
                    await App.DisplayMessage("The purchase is still pending, please retry later.");
                }
            }
            catch (Exception er)
            {
                App.DisplayMessage(er, "Fortumo_PaymentCompleted");
            }
            finally
            {
                if (FortumoCurrentPayment != null)
                {
                    FortumoCurrentPayment.Completed -= Fortumo_PaymentCompleted;
                    FortumoCurrentPayment = null;
                }

                // freeUnlocked is never set to true in this method, so this navigation back does
                // not run.
                if (freeUnlocked && App.RootFrame.CanGoBack)
                {
                    App.RootFrame.GoBack();
                }
            }
        }

        /// <summary>
        /// Finishes Fortumo-paid products whose Store install never completed, by retrying the free
        /// install for each one marked "PaidNotUnlocked". Only products listed in FortumoIAPs are
        /// checked, so a code-redeemed product outside that list is not retried here.
        /// </summary>
        public async Task VerifyPendingFortumoPayments()
        {
            try
            {
                bool payPending = false;
                foreach (ProductId id in FortumoIAPs.Keys)
                {
                    string unlocked = Utils.GetSettings(id.ToString(), "-1", false);
                    if (unlocked == "PaidNotUnlocked")
                    {
                        // The explanatory message is shown once, for the first pending product
                        // only; later pending products are installed without their own message.
                        if (!payPending)
                        {
                            await App.DisplayMessage("The " + id.ToString() + " plugins was not correctly installed, please finalize the installation.");
                            payPending = true;
                        }

                        // A failed install leaves the mark in place, so the next call tries that
                        // product again.
                        bool unlocked2 = await BuyProductFromStore(id, true);

                        if (unlocked2)
                        {
                            Utils.SaveSettings(id.ToString(), "PaidAndUnlocked");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "VerifyPendingFortumoPayments");
            }
        }

        /// <summary>
        /// Decides whether an unowned product may be used in trial mode now, shows the matching
        /// trial dialog, and records the use. It blocks on three limits, checked in this order:
        /// movie length over 10 seconds for the three export-type products, the day limit, and the
        /// minimum gap between uses. Choosing "unlock" in a dialog opens the product page and
        /// returns false. Errors return true.
        /// </summary>
        public async Task<bool> CanUseIAP(ProductId id, int onceEveryXhours = 24, int maxDayUsage = 7, bool skipUpdateLastUsageDate = false, bool skipMovieDurationCheck = false)
        {
            try
            {
                if (IsBuyed(id))
                {
                    return true;
                }

                // AudioFadeTR is free to use without any limit or counting.
                if (id == ProductId.AudioFadeTR)
                {
                    //time test
                    return true;
                }

                // Both limits set to zero is rejected by throwing. The catch then shows the
                // message and returns true, so the call still allows the use.
                if (onceEveryXhours == 0 && maxDayUsage == 0)
                {
                    throw new System.Exception("gratis ?");
                }

                // TimeUnlock has no gap between uses, only the duration and day limits.
                if (id == ProductId.TimeUnlock)
                {
                    onceEveryXhours = 0;
                }

                long counter = 0;
                DateTime firstUsage = DateTime.MinValue;
                DateTime now = DateTime.Now;
                // The default last use is 25 hours ago, so a product with no recorded use passes
                // the default 24-hour gap (25 ≥ 24).
                DateTime lastUsage = now.AddHours(-25d);
                long longDate = 0;

                //firstUsage ok
                if (!long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_firstUsage", "0", false), out longDate) || longDate == 0)
                {
                    firstUsage = DateTime.Now;
                    Utils.SaveRoamingSettings(id.ToString() + "_firstUsage", DateTime.Now.ToBinary().ToString());
                }
                else
                {
                    // The first-use date is written once and never moved forward. The day limit
                    // counts from it even if usage pauses for weeks.
                    firstUsage = DateTime.FromBinary(longDate);
                }

                //counter OK
                long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_counter", "0", true), out counter);

                // The counter is saved incremented, but the local counter keeps the old value, so
                // the day check below compares the number of earlier uses. A blocked attempt is
                // counted too.
                if (!skipUpdateLastUsageDate)
                {
                    Utils.SaveRoamingSettings(id.ToString() + "_counter", (counter + 1).ToString());
                }

                //lastUsage OK
                long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_lastUsage", "0", false), out longDate);

                // A zero or unparsable stored value keeps the 25-hour default.
                if (longDate != 0)
                {
                    lastUsage = DateTime.FromBinary(longDate);
                }

                // The last-use time is stamped before the gap check, so even a refused attempt
                // restarts the waiting period unless skipUpdateLastUsageDate is set.
                if (!skipUpdateLastUsageDate)
                {
                    Utils.SaveRoamingSettings(id.ToString() + "_lastUsage", DateTime.Now.ToBinary().ToString());
                }


                // Despite its name, this flag marks any trial limit being hit, not only the
                // duration one.
                bool maxSeconds = false;

                //over max seconds
                if (!skipMovieDurationCheck)
                {
                    // Only these three products enforce the 10-second movie length in trial mode.
                    if (id == ProductId.TimeUnlock || id == ProductId.YouTubeClient || id == ProductId.InstagramUpload)
                    {
                        TimeSpan duration = App.movieMaker.Duration;
                        if (duration.TotalSeconds > 10)
                        { //max secs in max ver
                            maxSeconds = true;
                        }
                    }
                }

                //maxdayusage
                double dayUsage = Math.Round((DateTime.Now - firstUsage).TotalDays, 0);

                // Expiry needs both more rounded days than allowed and more earlier uses than
                // allowed. For example, with maxDayUsage 7, a first use 8.2 days ago rounds to 8 >
                // 7, but it blocks only if the counter was above 7; a user with 5 earlier uses
                // continues.
                if (!maxSeconds && maxDayUsage > 0 && dayUsage > maxDayUsage && counter > maxDayUsage)
                {
                    maxSeconds = true;
                }

                //lastusage
                if (!maxSeconds && onceEveryXhours > 0)
                {
                    // Example: with onceEveryXhours 24 and a last use 20 hours ago, 20 < 24 blocks
                    // the attempt.
                    double hoursLastUsed = (DateTime.Now - lastUsage).TotalHours;
                    if (hoursLastUsed < onceEveryXhours)
                    {
                        maxSeconds = true;
                    }
                }

                string getPluginMsg = "\r\n\r\nTo remove this limitation, please click 'unlock' and choose how to get it.";
                getPluginMsg += "\r\n\r\nYou can win this plugin for free :) !!\r\nClick 'unlock' and then choose 'I feel lucky'.";

                if (maxSeconds)
                {
                    await App.HideStatusBar();

                    // The messages are chosen in the same order as the checks: duration first,
                    // then expiry, and otherwise the gap limit.
                    if (App.movieMaker.Duration.TotalSeconds > 10 && (id == ProductId.TimeUnlock || id == ProductId.YouTubeClient || id == ProductId.InstagramUpload))
                    {
                        string message8 = "Max movie duration in the evaluation version is 10 seconds, please remove or trim some clips.";
                        var result8 = await App.OkCancelDialog(message8 + getPluginMsg, "TRIAL VERSION", "unlock", "cancel", false);
                        if (result8 == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                        {
                            App.IAP.ShowProductInfo(id);
                        }
                        return false;
                    }

                    // Any block that happens while the rounded day count is over the limit shows
                    // the expiry message, even when the gap check caused it.
                    if (dayUsage > maxDayUsage)
                    {
                        string message88 = "The evaluation period for this plugin is expired.";
                        await App.DisplayMessage(message88 + getPluginMsg, "TRIAL EXPIRED", "unlock");
                        App.IAP.ShowProductInfo(id);
                        return false;
                    }

                    string message = "The evaluation period is limited to one usage every 24H, please retry later.";
                    await App.DisplayMessage(message + getPluginMsg, "PLUGIN - TRIAL VERSION", "unlock");
                    App.IAP.ShowProductInfo(id);
                    return false;
                }


                // Reaching here means no limit was hit; r stays true unless the user picks
                // "unlock" in the informational dialog.
                bool r = true;
                string message1 = "This is an evaluation version of an external plugin.";
                // A day count of 0 or 1 reads "an entire week". Otherwise the rest is maxDayUsage
                // minus dayUsage, for example 7 − 5 gives "other 2 days" and 7 − 6 gives "other 1
                // day".
                string message2 = "\r\n\r\nYou can fully evaluate it for " + (dayUsage <= 1 ? "an entire week" : "other " + (maxDayUsage - dayUsage) + " day" + (((maxDayUsage - dayUsage) > 1) ? "s" : ""));
                string message3 = ", with the only limitation of one usage every 24H.";

                // A product with a gap limit mentions the one-use-every-24H rule. Without one,
                // TimeUnlock gets a "TRIAL VERSION" dialog and other products get a plugin dialog
                // without that sentence.
                if (onceEveryXhours > 0)
                {
                    var result = await OkCancelDialog(message1 + message2 + message3 + getPluginMsg, "EXTERNAL PLUGIN", "unlock", "continue trial", false);
                    if (result == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                    {
                        App.IAP.ShowProductInfo(id);
                        r = false;
                    }
                }
                else
                {
                    if (id != ProductId.TimeUnlock)
                    {
                        var result = await OkCancelDialog(message1 + message2 + "." + getPluginMsg, "EXTERNAL PLUGIN", "unlock", "continue trial", false);
                        if (result == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                        {
                            App.IAP.ShowProductInfo(id);
                            r = false;
                        }
                    }
                    else
                    {
                        var result = await OkCancelDialog("This is an evaluation version" + message2 + "." + getPluginMsg, "TRIAL VERSION", "unlock", "continue trial", false);
                        if (result == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                        {
                            App.IAP.ShowProductInfo(id);
                            r = false;
                        }
                    }
                }

                return r;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "CanUseIAP");
                return true;
            }
        }

        /// <summary>
        /// Shows a two-button dialog and returns which button was chosen. A dismissal that picks no
        /// button, such as the back key, reports Secondary (the cancel side) unless
        /// retNoneIfBackPress asks for None. An error while showing also returns Secondary.
        /// </summary>
        private async Task<ContentDialogResult> OkCancelDialog(string message, string title = "", string okCaption = "Ok", string cancelCaption = "Cancel", bool retNoneIfBackPress = false)
        {
            try
            {
                ContentDialog msgDialog = new ContentDialog();
                TextBlock msg = new TextBlock();
                msg.Text = message;
                msg.TextWrapping = TextWrapping.Wrap;
                msgDialog.Content = msg;

                msgDialog.Title = title;
                msgDialog.PrimaryButtonText = okCaption;
                msgDialog.SecondaryButtonText = cancelCaption;

                ContentDialogResult result = await msgDialog.ShowAsync();

                if (result == ContentDialogResult.None && !retNoneIfBackPress)
                {
                    result = ContentDialogResult.Secondary; //back dismiss
                }
                return result;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "OkCancelDialog");
                return ContentDialogResult.Secondary;
            }
        }

        /// <summary>
        /// Returns the stored roaming "&lt;id&gt;_counter", with 0 when the value is missing or not
        /// a number.
        /// </summary>
        public long GetUsage(ProductId id)
        {
            try
            {
                long counter = 0;
                long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_counter", "0", false), out counter);
                return counter;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "GetUsage");
                return 0;
            }
        }

        /// <summary>
        /// Records one use without any trial check or dialog. It writes the same three keys as
        /// CanUseIAP: it sets the first-use date if none is stored, increments the counter and
        /// stamps the last-use time.
        /// </summary>
        public void AddUsage(ProductId id)
        {
            try
            {
                long counter = 0;
                long longDate = 0;

                if (!long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_firstUsage", "0", true), out longDate) || longDate == 0)
                {
                    Utils.SaveRoamingSettings(id.ToString() + "_firstUsage", DateTime.Now.ToBinary().ToString());
                }

                long.TryParse(Utils.GetRoamingSettings(id.ToString() + "_counter", "0", true), out counter);
                Utils.SaveRoamingSettings(id.ToString() + "_counter", (counter + 1).ToString());
                Utils.SaveRoamingSettings(id.ToString() + "_lastUsage", DateTime.Now.ToBinary().ToString());
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "AddUsage");
            }
        }
    }
}
