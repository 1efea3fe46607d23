/*
 * Two data records, one for an install and one for a licence, fill their device- and app-derived
 * fields in their constructors. Every other property keeps its default until the caller sets it.
 */
using System;

namespace MovieMaker
{
    public class AppSold
    {
        public int Id { set; get; }
        public string DeviceName { set; get; }
        public string DeviceUniqueId { set; get; }
        public string OSVersion { set; get; }
        public string Culture { set; get; }
        public string AppName { set; get; }
        public string Note { set; get; }
        public int ReinstallationCounter { set; get; }
        public DateTime InsertDate { set; get; }
        public bool IsPaid { set; get; }
        public string AppVersion { set; get; }
        public string WPVersion { set; get; }

        public AppSold()
        {
            // Asks the in-app purchase helper once, at construction, whether the time-unlock
            // product is owned, so a purchase made later is not reflected in an existing object.
            IsPaid = App.IAP.IsBuyed(global::Ralrevia.IAPTools.IAPHelper.ProductId.TimeUnlock);
            // Takes the name of the current culture at creation time, such as en-US.
            Culture = System.Globalization.CultureInfo.CurrentCulture.Name;
            AppName = "MovieMaker";
            AppVersion = Utils.Appversion();
        }
    }

    public class Licence
    {
        public int Id { set; get; }
        public string ProductId { set; get; }
        public string UID { set; get; }
        public string ClientKey { set; get; }
        public bool Enabled { set; get; }
        public int LicenceType { set; get; }
        public string Version { set; get; }
        public DateTime InsertDate { set; get; }
        public string Note { set; get; }
        public string Culture { set; get; }
        public string DeviceName { set; get; }
        public string Platform { set; get; }
        public int Price { set; get; }
        public string DisabledMessage { set; get; }
        public DateTime LastAccessdate { set; get; }

        public Licence()
        {
            // Id, ProductId, Enabled, LicenceType and Price stay 0, null or false until assigned.
            UID = Utils.DeviceUId();
            ClientKey = "MovieMaker";
            Culture = System.Globalization.CultureInfo.CurrentCulture.Name;
            Platform = "8.1";
            Version = Utils.Appversion();
            // Both timestamps are local time from two separate DateTime.Now calls, so they can
            // differ by a few ticks.
            InsertDate = DateTime.Now;
            LastAccessdate = DateTime.Now;
        }
    }
}
