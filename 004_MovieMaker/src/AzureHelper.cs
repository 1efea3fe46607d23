/*
 * Talks to a mobile-service backend to decide whether this device has unlocked the app, to redeem
 * promo codes and older unlock codes, to register the device as a sale, and to fix the date the
 * app was first used. The constructor builds one client and three table handles, and every method
 * then reuses them. Each network method checks connectivity first and, when offline, returns a
 * fallback value instead of querying. Devices are identified either by a Base64 hardware token for
 * this package or by Utils.DeviceUId. Rows are matched by app name, device id and code.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ralrevia.IAPTools;
using Windows.Security.Cryptography;
using Windows.System.Profile;

namespace MovieMaker
{
    public class AzureHelper
    {
        IMobileServiceTable<AppSold> AppSoldTable;
        IMobileServiceTable<Licence> LicenseTable;
        IMobileServiceTable<PromoCode> PromoCodeTable;

        public AzureHelper()
        {
            // SERVER
            try
            {
                client = new MobileServiceClient(
                "https://mobileservice.example/",
                "YOUR_APPLICATION_KEY"
                );
                AppSoldTable = client.GetTable<AppSold>();
                LicenseTable = client.GetTable<Licence>();
                PromoCodeTable = client.GetTable<PromoCode>();
            }
            catch (Exception exc)
            {
                // Any failure while creating the client or the table handles is rethrown as a
                // plain Exception that carries only the message, so the original exception type is
                // lost.
                throw new Exception("AzureHelper error: " + exc.Message);
            }
        }

        MobileServiceClient client;

        

        /// <summary>
        /// Returns true when at least one AppSold row for this app and device has a Note that is
        /// not blank after trimming. Add2AppSold writes an empty Note, so only a row written by
        /// RedeemOldUnlockCode counts here. When offline the method returns false, but a service
        /// failure is rethrown, so callers must handle exceptions.
        /// </summary>
        public async Task<bool> IsUnlocked()
        {
            try
            {
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return false;

                string appName = "MovieMaker";
                HardwareToken hwToken = HardwareIdentification.GetPackageSpecificToken(null);
                string deviceId = CryptographicBuffer.EncodeToBase64String(hwToken.Id);

                // Take(1) limits how many rows are transferred, while IncludeTotalCount asks the
                // server for the full number of matches, which is then read through
                // ITotalCountProvider.
                IMobileServiceTableQuery<AppSold> query = AppSoldTable.Take(1).Where(
                        x => x.AppName == appName && x.DeviceUniqueId == deviceId && x.Note != string.Empty && x.Note.Trim() != ""
                    ).IncludeTotalCount();

                IEnumerable<AppSold> enumerable = await query.ToEnumerableAsync();

                var cw = (Microsoft.WindowsAzure.MobileServices.ITotalCountProvider)enumerable;

                return cw.TotalCount > 0;
            }
            catch(Exception exc)
            {
                throw new Exception("IsUnlocked error: " + exc.Message);
            }  
        }

        public enum LicenseStatus { Undefined = 0, NotFound = 1, Found = 2, Used = 3, JustAdded = 4, SoldOut = 5, OtherProduct = 6, NetworkError = 7, Invalid = 8 };

        /// <summary>
        /// Clears LastRedeemCodeProductId first, so an offline call leaves it empty. It is set to
        /// the code's product as soon as a code is found, even when redemption then fails. Any
        /// exception, not only loss of network, comes back as NetworkError.
        /// </summary>
        public async Task<LicenseStatus> RedeemCode(string promoCode, IAPHelper.ProductId Id)
        {
            try
            {
                App.IAP.LastRedeemCodeProductId = string.Empty;
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return LicenseStatus.NetworkError;
                string deviceId = Utils.DeviceUId();

                List<PromoCode> ret = await PromoCodeTable.Where(x => x.Code == promoCode).ToListAsync();
                if (ret.Count == 0) return LicenseStatus.NotFound;

                // Only the first matching row is used when several rows share the same code.
                PromoCode finalRet = ret[0];
                App.IAP.LastRedeemCodeProductId = finalRet.ProductId;
                // check : if a different product than buyed, try upgrade
                if (finalRet.ProductId != Id.ToString())
                {
                    // A code for a different product is accepted only when it belongs to
                    // SlotCoinsX5 or SlotCoinsX5_Review. Id is then switched to that product, so
                    // the licence lookup and insert below use it. For example, a request for
                    // another product with a SlotCoinsX5 code continues as SlotCoinsX5.
                    if (finalRet.ProductId == global::Ralrevia.IAPTools.IAPHelper.ProductId.SlotCoinsX5.ToString())
                        Id = global::Ralrevia.IAPTools.IAPHelper.ProductId.SlotCoinsX5;
                    else if (finalRet.ProductId == global::Ralrevia.IAPTools.IAPHelper.ProductId.SlotCoinsX5_Review.ToString())
                        Id = global::Ralrevia.IAPTools.IAPHelper.ProductId.SlotCoinsX5_Review;
                    else return LicenseStatus.OtherProduct;
                }
                    
                
                List<Licence> licences = await LicenseTable.Where(x => x.UID == deviceId && x.ClientKey == promoCode && x.ProductId == Id.ToString()).ToListAsync();


                // An existing licence for this device, code and product means the code was already
                // redeemed here. A reusable code reports Found again without using up capacity,
                // and a OneTime code reports Used.
                if (licences.Count >= 1)
                {
                    if (!finalRet.OneTime) return LicenseStatus.Found;
                    else return LicenseStatus.Used;
                }
                // controllo Max raggiunto
                if (finalRet.Max <= finalRet.Generated)
                    return LicenseStatus.SoldOut;

                
                // Reached only when Generated is below Max. For example, with Max 10 and Generated
                // 9 the licence is created, Generated becomes 10, and the next new redemption
                // returns SoldOut.
                Licence lic = new Licence
                {
                    ClientKey = promoCode,
                    ProductId = Id.ToString(),
                    Price = 0,
                    Note = "PromoCode - MovieMaker"
                };

                await LicenseTable.InsertAsync(lic);


                // check max level	
                finalRet.Generated += 1;
                // Sends the whole PromoCode row back with the raised Generated count. The licence
                // is already written at this point, so a failure here still returns NetworkError.
                await PromoCodeTable.UpdateAsync(finalRet);

                return LicenseStatus.Found;
            }
            catch (Exception exc)
            {
                return LicenseStatus.NetworkError;
            }  
        }

        /// <summary>
        /// Returns "OK", "NETWORKERR", "SOLDOUT" or an exception message. If this device already
        /// has an AppSold row for the app whose Note equals the code, it succeeds without writing
        /// anything. Otherwise it counts every row using the code and, if that count is under the
        /// limit, inserts a new row for this device.
        /// </summary>
        public async Task<string> RedeemOldUnlockCode(string keycode)
        {
            try
            {
                HardwareToken hwToken = HardwareIdentification.GetPackageSpecificToken(null);
                string deviceId = CryptographicBuffer.EncodeToBase64String(hwToken.Id);

                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return "NETWORKERR";

                string appName = "MovieMaker";

                
                List<AppSold> ret = await AppSoldTable.Where(
                    x => x.AppName == appName && x.DeviceUniqueId == deviceId && x.Note == keycode // MovieMaker è lo stesso Product_Key per MM e Mumu
                    ).ToListAsync();

                // ok : è un device già adottato
                if (ret.Count >= 1) return "OK";

                
                // se non trovo nessun AppSold conto le vendite sulla dbo.AppSold : se sono > 100, ritorna "SOLDOUT"

                IMobileServiceTableQuery<AppSold> query = AppSoldTable.Take(1).Where(
                        x => x.AppName == appName && x.Note == keycode
                    ).IncludeTotalCount();

                

                IEnumerable<AppSold> enumerable = await query.ToEnumerableAsync();

                var cw = (Microsoft.WindowsAzure.MobileServices.ITotalCountProvider)enumerable;
               
                // The limit is 100 rows per code, or 50 for "_paracelso". For example, a count of
                // 60 rejects "_paracelso" but accepts any other code, and a count of 100 rejects
                // every code.
                long t0 = cw.TotalCount;
                /* limite di licenze unlock codes */
                if (t0 >= 100 || (t0 >= 50 && keycode == "_paracelso") )
                {
                    return "SOLDOUT";
                }

                // The code is stored as Note, which IsUnlocked needs to be non-blank, so a blank
                // keycode registers the device without unlocking it. IsPaid stays false.
                AppSold toAdd = new AppSold
                {
                    AppName = appName,
                    DeviceUniqueId = deviceId,
                    DeviceName = "",
                    InsertDate = DateTime.Now,
                    OSVersion = "",
                    Note = keycode,
                    Culture = System.Globalization.CultureInfo.CurrentCulture.Name,
                    ReinstallationCounter = 0,
                    AppVersion = Utils.Appversion(),
                    IsPaid = false,
                    WPVersion = "8.1"
                };


                await AppSoldTable.InsertAsync(toAdd);
                return "OK";
            }
            catch (Exception exc)
            {
               // Any failure returns the raw exception text, so any result other than the fixed
               // strings is an error description.
               return exc.Message;
            }
            
        }

        /// <summary>
        /// Registers this device once per app. If any AppSold row for the app and device already
        /// exists, it returns true without changing it, so IsPaid is never updated on an existing
        /// row. It returns false when offline or on any exception.
        /// </summary>
        public async Task<bool> Add2AppSold(bool isTrial)
        {
            try
            {
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return false;

                string appName = "MovieMaker";
                HardwareToken hwToken = HardwareIdentification.GetPackageSpecificToken(null);
                string deviceId = CryptographicBuffer.EncodeToBase64String(hwToken.Id);

                List<AppSold> ret = await AppSoldTable.Where(
                        x => x.AppName == appName && x.DeviceUniqueId == deviceId
                    ).ToListAsync();

                // il device è già nel database
                if (ret.Count >= 1) return true;

                // AppVersion is the package version joined as Major.Minor.Build.Revision, for
                // example 1.2.0.5. Note stays empty, so this row alone never satisfies IsUnlocked.
                AppSold toAdd = new AppSold
                {
                    AppName = appName,
                    DeviceUniqueId = deviceId,
                    DeviceName = "",
                    InsertDate = DateTime.Now,
                    OSVersion = "8.1",
                    Note = "",
                    Culture = System.Globalization.CultureInfo.CurrentCulture.Name,
                    ReinstallationCounter = 0,
                    AppVersion = Windows.ApplicationModel.Package.Current.Id.Version.Major + "."
                                  + Windows.ApplicationModel.Package.Current.Id.Version.Minor + "."
                                  + Windows.ApplicationModel.Package.Current.Id.Version.Build + "."
                                  + Windows.ApplicationModel.Package.Current.Id.Version.Revision,
                    IsPaid = !isTrial,
                    WPVersion = "8.1"
                };
                await AppSoldTable.InsertAsync(toAdd);

                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first-use date, preferring the server value and caching it in local settings
        /// under TimeUnlock_firstUsage as DateTime.ToBinary text. When offline it returns the local
        /// value. Any exception is shown through App.DisplayMessage, and the method then returns
        /// the current time.
        /// </summary>
        public async Task<DateTime> CheckFirstAppUsage()
        {
            try
            {
                DateTime firstUsage = DateTime.Now;

                string appName;

                string deviceId = Utils.DeviceUId();

                DateTime lastPresentInLocalSettings = DateTime.Now;


                long longFromLocalSets = 0;
                // A missing or unparsable setting leaves 0, which is treated as a first launch,
                // and the current time is stored.
                long.TryParse(Utils.GetSettings("TimeUnlock_firstUsage", "0", false), out longFromLocalSets);
                if (longFromLocalSets == 0)
                {
                    // prima apertura di MovieMaker
                    lastPresentInLocalSettings = DateTime.Now;
                    Utils.SaveSettings("TimeUnlock_firstUsage", DateTime.Now.ToBinary().ToString());
                }
                else lastPresentInLocalSettings = DateTime.FromBinary(longFromLocalSets);

                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) return lastPresentInLocalSettings;

                
                appName = "MovieMaker";


                // Licence rows whose ProductId equals the app name and whose UID is this device
                // hold the first-use record. The first row returned is used.
                List<Licence> ret3 = await LicenseTable.Where(
                       x => x.ProductId == appName && x.UID == deviceId // ProductID : per MM e Mumu è sempre il medesimo
                   ).ToListAsync();

                //dati in Azure non presenti : nuova installazione
                if (ret3.Count == 0)
                {
                    Licence testNew = new Licence
                    {
                        ProductId = appName,
                        Note = "TimeUnlock_firstUsage",
                        Price = 0,
                    };

                    await LicenseTable.InsertAsync(testNew);
                    // Takes LastAccessdate from the inserted object, so the result is whatever
                    // value the object holds once InsertAsync completes.
                    firstUsage = testNew.LastAccessdate;
                }
                else
                {
                    Licence test = ret3[0];
                    firstUsage = test.LastAccessdate;
                }

                // dati presente su Azure nella cella di data non corrispondente al valore salvato in localsettings
                if (firstUsage != lastPresentInLocalSettings)
                {
                    // aggiorno il valore nelle local
                    Utils.SaveSettings("TimeUnlock_firstUsage", firstUsage.ToBinary().ToString());
                }
                // When the server date differs from the cached one, the cache has already been
                // overwritten, so later offline calls return the server date.
                return firstUsage;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "CheckFirstAppUsage");
                return DateTime.Now;
            }
        }
    }
}
