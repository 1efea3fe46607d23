using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.Devices.Sensors;
using Windows.Foundation;
using Windows.Networking.Proximity;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Profile;
using Windows.UI.Core;
using Windows.UI.Xaml;
using RennoNo.lib;
using RennoNo.model;
using PaymentInfo = RennoNo.model.PaymentInfo;

namespace RennoNo.lib.wutlar
{
    /// <summary>
    /// Static entry point for building payment analytics sessions and sending them to the report
    /// URL.
    /// </summary>
    static class Wutlar
    {  
        /// <summary>
        ///  Current started payment session, may be null if not started yet
        /// </summary>
        public static PaymentSession CurrentSession { get; private set; }
        
        /// <summary>
        ///  Begin a new payment session and return that as a session object.
        /// </summary>
        public static PaymentSession BeginSession(bool isWindowsWrapperPayment)
        {
            // The new session replaces any earlier CurrentSession, whether or not that one was
            // sent.
            var session = CurrentSession = new PaymentSession();
            session.router = isWindowsWrapperPayment;
            session.mobile_payment_id = Payment2.CurrentPaymentPublicID;
            session.product_id = Payment2.CurrentPaymentProductID;
            // "N" gives 32 hex digits with no hyphens.
            session.guid = Guid.NewGuid().ToString("N");
            session.plugin = null;

            session.Info = GetInfo();
            session.Events = new List<PaymentEvent>();
            session.Properties = new Dictionary<string, string>();
            session.status = PaymentStatuses.pending;
            var parameters = Payment2.ViewModel.parameters;
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    // Dictionary.Add throws ArgumentException if the parameters contain a repeated
                    // key.
                    session.Properties.Add(param.Key, param.Value);
                }
            }

            return session;
        }

        /// <summary>
        ///  Returns session object that the public_id in session responses matches.
        ///  This is used when resuming a payment session to continue logging after
        ///  starting a new app instance related to the payment. A session returned
        ///  by this method is not started, so don't use AddEvent, AddEvents,
        ///  UpdateStatus, etc.
        /// </summary>
        public static PaymentSession GetSession(string publicID)
        {
            return WutlarStorage.FindItemByPaymentPublicID(publicID);
        }

        /// <summary>
        ///  Begin a task to send data about this session to Wutlar.
        /// </summary>
        internal static void SendSessionData(PaymentSession session)
        {
            if (session != null)
            {
                // CurrentSession is cleared before sending, so it never points to a session
                // already handed off for reporting.
                if (session == Wutlar.CurrentSession)
                {
                    Wutlar.CurrentSession = null;
                }
                WutlarCommunication.TryBeginSendDataToWutlar(Payment2.ViewModel.eventReportBaseURL, session);
            }
        }

        /// <summary>
        ///  Begin a task to send data from other sessions to Wutlar.
        /// </summary>
        internal static void SendSessionData()
        {
            WutlarCommunication.TryBeginSendDataToWutlar(Payment2.ViewModel.eventReportBaseURL);
        }

        /// <summary>
        ///  Quick method, add event with only action and optionally data
        /// </summary>
        internal static void AddEvent(PaymentSession session, string action, string data = "")
        {
            if (session != null)
            {
                session.AddEvent(action, data);
            }
        }

        /// <summary>
        ///  Quick method, add event with only action and textual key-values
        /// </summary>
        /// <param name="session">Session object or null (no event created in the latter case)</param>
        /// <param name="action">Action</param>
        /// <param name="keyvals">Textual key-values</param>
        internal static void AddEvent(PaymentSession session, string action, params string[] keyvals)
        {
            if (session != null)
            {
                session.AddEvent(action, JsonSerializer.KeyVals(keyvals));
            }
        }

        /// <summary>
        ///  Updates status to the event (if the event triggers a status update to happen)
        ///  and to the session.
        /// </summary>
        internal static void UpdateStatus(PaymentSession session, string status)
        {
            if (session != null)
            {
                session.UpdateStatus(status);
            }
        }

        /// <summary>
        ///  Return a hardware ID useful for identifying the device
        /// </summary>
        private static string GetHardwareID()
        {
            // We take HarwareToken.Id in this example but it could be any of HardwareToken.* property.
            var token = HardwareIdentification.GetPackageSpecificToken(null);
            // The token bytes are copied out of the buffer. BitConverter.ToString gives uppercase
            // hex pairs joined by hyphens, so bytes 0x0A, 0xFF become "0A-FF".
            var idBuffer = token.Id;
            var reader = DataReader.FromBuffer(idBuffer);
            var arr = new byte[idBuffer.Length];
            reader.ReadBytes(arr);
            return BitConverter.ToString(arr);
        }

        /// <summary>
        ///  Return the version as major.minor.build.
        /// </summary>
        private static String GetVersion()
        {
            var winmd = new AssemblyName(typeof(Payment2).GetTypeInfo().Assembly.FullName);
            var version = winmd.Version;
            return version.Major + "." + version.Minor + "." + version.Build;
        }

        /// <summary>
        ///  Return a bunch of information about the device, app and payment
        /// </summary>
        private static model.PaymentInfo GetInfo()
        {
            model.PaymentInfo i = new PaymentInfo();
            // Any exception stops filling and returns the object as far as it got. Later fields
            // keep their defaults.
            try
            {
                ProximityDevice proximity = null;
                try
                {
                    // A failure to get the proximity device is treated the same as having none, so
                    // HasNfc becomes false.
                    proximity = ProximityDevice.GetDefault();
                }
                catch (Exception exceptionn0)
                {
                }
                // These fields are set to fixed values, not read from the device.
                i.HasSim = true;
                i.memory = 0L;
                i.memory_usage = 0L;
                i.anid = null;
                i.mo_operator = DeviceInfo2.MobileOperator;
                i.roaming_enabled = false;
                i.network = "wifi";
                i.Timestamp = DeviceInfo2.TimeStamp;
                var scrSize = GetScreenSize();
                i.ScreenWidth = scrSize.Width;
                i.ScreenHeight = scrSize.Height;
                i.osbuild = "8";
                i.osversion = null;
                i.HasNfc = proximity != null;

                // locale holds the region's display name and location holds its code. Both come
                // from the region setting, not the UI language.
                var geo = new Windows.Globalization.GeographicRegion();
                var eas = new EasClientDeviceInformation();
                i.model = eas.SystemProductName;
                i.brand = eas.SystemManufacturer;
                i.locale = geo.DisplayName;
                i.location = geo.Code;

                var attrs = GetAppAttributes();
                i.package = attrs.Title;
                i.service_id = Payment2.ViewModel.serviceID;
                i.Bundle = attrs.Version;
                i.ApiVersion = GetVersion();
                i.network_available = NetworkInterface.GetIsNetworkAvailable();
                i.hardware = GetHardwareID();
                i.publisher = attrs.Publisher;
                i.publisher_id = attrs.PublisherID;
                i.package_id = attrs.ProductID;
                i.timezone = System.TimeZoneInfo.Local.DisplayName;
                i.touch = true;
                i.user_id = DeviceInfo2.UserId;
            }
            catch (Exception)
            {
            }

            return i;
        }

        private struct ScreenSize
        {
            public double Width;
            public double Height;
        }

        private static ScreenSize GetScreenSize()
        {
            var size = new ScreenSize();
            try
            {
                // Window.Current is read on the UI thread. size is captured by the lambda, so its
                // writes land in the returned local. If an exception occurs, width and height stay
                // 0.
                Payment2.ExecuteOnUIThread(() =>
                {
                    var bounds = Window.Current.Bounds;
                    size.Width = bounds.Width;
                    size.Height = bounds.Height;
                });
            }
            catch (Exception)
            {
            }
            return size;
        }

        private class AppAttributes
        {
            public String Title;
            public String Version;
            public String Publisher;
            public String PublisherID;
            public String ProductID;
        }

        /// <summary>
        /// An exception leaves the remaining fields null.
        /// </summary>
        private static AppAttributes GetAppAttributes()
        {
            var size = new AppAttributes();
            try
            {
                Package package = Package.Current;
                PackageId packageId = package.Id;
                PackageVersion packageVersion = packageId.Version;

                size.Title = packageId.Name;
                var version = packageVersion.ToString();
                size.Version = String.Format("{0}.{1}.{2}.{3}",
                    packageVersion.Major,
                    packageVersion.Minor,
                    packageVersion.Revision,
                    packageVersion.Build);
                size.Publisher = packageId.Publisher;
                size.PublisherID = packageId.PublisherId;
                size.ProductID = packageId.ResourceId;
            }
            catch (Exception)
            {
            }
            return size;
        }

    }
}
