/*
 * Holds settings and extra query parameters for a payment page and builds its signed URL. The URL
 * starts from fixed default parameters and adds caller parameters whose keys are not already
 * present. It then adds country_code when it is set and not already given. The pairs are sorted by
 * key, escaped into a query string, and signed with a lowercase MD5 of the unescaped pairs
 * followed by serviceSecret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoNo.lib;

namespace RennoNo.model
{
    public sealed partial class MainViewModel2
    {
        /// <summary>
        /// AddParameter keeps these keys unique, but the setter accepts any list, including one
        /// with repeated keys.
        /// </summary>
        private List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public string baseDomain { get { return "https://w.paygate.example"; } }
        public string paymentSessionBaseURL { get { return "https://w.paygate.example/api/in-app-payments/windows/1/"; } }
        public string eventReportBaseURL { get { return "https://w.paygate.example/api/in-app-payments/windows/2/"; } }
        public string baseURL { get { return "https://w.paygate.example/api/in-app-payments/windows/1/new/"; } }
        internal string userIdentifier { get; set; }
        internal string SDKVersion { get; set; }
        internal string OSName { get; set; }
        internal string OSVersion { get; set; }
        internal string MobileOperator { get; set; }
        internal string CountryCode { get; set; }
        internal string checkStatusBaseURL
        {
            get { return baseDomain + "/api/in-app-payments/windows/1/"; }
        }
        public double showSuccessSeconds { get { return 1; } }

        /// <summary>
        /// Orders by key only, using string.CompareTo, which compares with the current culture
        /// rather than ordinally.
        /// </summary>
        private static int CompareKeys(KeyValuePair<string, string> a, KeyValuePair<string, string> b)
        {
            return a.Key.CompareTo(b.Key);
        }

        public IList<KeyValuePair<string, string>> parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                // Copying into a new list means later changes to the caller's collection do not
                // affect this one.
                _parameters = value.ToList();
            }
        }

        /// <summary>
        /// Replaces the value of the first entry with this key and keeps its position; otherwise
        /// appends a new entry.
        /// </summary>
        public void AddParameter(string key, string value)
        {
            for(int i = 0, j = _parameters.Count; i < j; i++)
            {
                if(_parameters[i].Key == key)
                {
                    _parameters[i] = new KeyValuePair<string, string>(key, value);
                    return;
                }
            }
            _parameters.Add(new KeyValuePair<string, string>(key, value));
        }

        public string URL
        {
            get
            {
                var paramsList = new List<KeyValuePair<String, String>>();
                paramsList.Add(new KeyValuePair<String, String>("callback_url", "http://native"));
                paramsList.Add(new KeyValuePair<String, String>("user_identifier", userIdentifier));
                paramsList.Add(new KeyValuePair<String, String>("os", OSName));
                paramsList.Add(new KeyValuePair<String, String>("os_version", OSVersion));
                paramsList.Add(new KeyValuePair<String, String>("sdk_version", SDKVersion));
                paramsList.Add(new KeyValuePair<String, String>("mo_operator", MobileOperator));
                // "v" is not in defaultKeys, so a caller parameter named "v" is added alongside
                // this one.
                paramsList.Add(new KeyValuePair<String, String>("v", "win8"));
                var defaultKeys = new[] { "callback_url", "user_identifier", "os", "os_version", "sdk_version", "mo_operator" };
                var currentKeys = new List<String>(defaultKeys);
                foreach (var param in parameters)
                {
                    // Caller parameters cannot override the defaults. When keys repeat, the first
                    // occurrence wins.
                    if (!currentKeys.Contains(param.Key))
                    {
                        paramsList.Add(param);
                        currentKeys.Add(param.Key);
                    }
                }
                if (CountryCode != null && !currentKeys.Contains("country_code"))
                    paramsList.Add(new KeyValuePair<string, string>("country_code", CountryCode));
                paramsList.Sort(CompareKeys);
                var data = "";
                var url = baseURL + serviceID;
                var prefix = "?";
                foreach (var pair in paramsList)
                {
                    // Uri.EscapeDataString throws on null, so every value, including
                    // userIdentifier and the OS fields, must be non-null.
                    var value = Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value);
                    url += prefix + value;
                    prefix = "&";
                    // The signed string uses raw, unescaped pairs with no separators. For example,
                    // a=1 and b=2 give "a=1b=2", and the hash is taken over "a=1b=2" plus the
                    // secret.
                    data += pair.Key + "=" + pair.Value;
                }
                String hash = MD5Core.GetHashString(data + serviceSecret);
                // At least seven pairs are always present, so the query has already started and
                // "&" is correct here; sig is never part of the sorted or signed data.
                return url + "&sig=" + hash.ToLower();
            }
        }
    }
}
