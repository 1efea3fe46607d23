/*
 * Supplies the device and environment values that Payment2 copies into its shared view model.
 * These are a cached user identifier built from the hardware token and the account display name,
 * fixed OS strings, the SDK version read from the assembly name, an empty operator name, a
 * millisecond timestamp and an internet check.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Windows.Storage.Streams;
using Windows.System.UserProfile;
using Windows.System.Profile;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.UI;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace RennoNo
{
    public sealed class DeviceInfo2
    {
        private static string UserName = null;
        /// <summary>
        /// Holds the result of UserId once it is built, so later reads skip the token read and the
        /// display-name lookup.
        /// </summary>
        private static string UserIdentifier = null;

        public static string UserId
        {
            get
            {
                if (!string.IsNullOrEmpty(UserIdentifier)) { return UserIdentifier; }

                // GetPackageSpecificToken with a null nonce returns an identifier tied to this app
                // package and the device hardware.
                IBuffer hwPkgToken = HardwareIdentification.GetPackageSpecificToken(null).Id;
                DataReader reader = DataReader.FromBuffer(hwPkgToken);
                byte[] idBuffer = new byte[hwPkgToken.Length - 4]; // the last 4 bytes of the token are left out
                reader.ReadBytes(idBuffer);
                // For example, a 20-byte token keeps 16 bytes, and Base64 turns them into 24
                // characters ending in "==".
                string uid = Convert.ToBase64String(idBuffer);

                if (String.IsNullOrEmpty(UserName))
                {
                    // display name of the main user account on the device
                    Task<string> task = Task.Run<string>(async () => { return await UserInformation.GetDisplayNameAsync(); });
                    task.Wait(100);
                    // GetResult waits for the task to finish and rethrows any exception from the
                    // display-name lookup.
                    UserName = task.GetAwaiter().GetResult();
                }
               
                // If UserName is null, nothing is added after the underscore, so the identifier
                // ends in "_".
                uid = uid + "_" + UserName;

                UserIdentifier = uid;
                return UserIdentifier;
            }
        }

        public static string OSName
        {
            get
            {
                return "winphone";
            }
        }
        public static string OSVersion
        {
            get
            {
                return "8.1";
            }
        }
        public static string SDKVersion
        {
            get
            {
                // Attempt to load SDKVersion 
                string fqVSN = typeof(Payment2).AssemblyQualifiedName;

                string pattern = "Version=(?<version>[0-9.]*)";
                Regex re = new Regex(pattern);
                Match m = re.Match(fqVSN);
                if (!m.Success)
                {
                    return "";
                }
                else return m.Groups["version"].Value;
            }
        }
        public static string MobileOperator
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Tick count of 1 January 1970, used as the base for TimeStamp and parsed once when the
        /// class is first used.
        /// </summary>
        private static long LegacyEpoch = System.DateTime.Parse("01/01/1970 00:00:00").Ticks;
        public static long TimeStamp
        {
            // Ticks are 100 ns each, so dividing by 10000 gives milliseconds since 1970. For
            // example, 1.5 s after the epoch is 15,000,000 ticks, which gives 1500.
            get { return ((System.DateTime.UtcNow.Ticks - LegacyEpoch) / 10000); }
        }

        public DeviceInfo2()
        {

        }

        public static bool IsNetworkConnectionAvailable
        {
            get
            {
                // This is null when the device has no internet profile, and then the property
                // returns false.
                ConnectionProfile connectionProfile = NetworkInformation.GetInternetConnectionProfile();
                // Only full InternetAccess counts; local-only or constrained connectivity gives
                // false.
                return (connectionProfile != null &&
                        connectionProfile.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess);
            }
        }
    }
}
