/*
 * Describes the device and environment details attached to a payment session under the key "i".
 * There is no logic here. Members with a Name in their DataMember are written under that short
 * key: ts, scw, sch, sim, nfc, b and v. Every other member is written under its own property name.
 */
using System.Runtime.Serialization;

namespace RennoNo.model
{
    [DataContract()]
    internal sealed class PaymentInfo
    {
        [DataMember(Name = "ts")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Screen size is written as two doubles, scw for width and sch for height.
        /// </summary>
        [DataMember(Name = "scw")]
        public double ScreenWidth { get; set; }

        [DataMember(Name = "sch")]
        public double ScreenHeight { get; set; }

        /// <summary>
        /// memory and memory_usage are plain longs with no unit conversion in this class.
        /// </summary>
        [DataMember()]
        public long memory { get; set; }

        [DataMember()]
        public long memory_usage { get; set; }

        [DataMember(Name = "sim")]
        public bool HasSim { get; set; }

        [DataMember(Name = "nfc")]
        public bool HasNfc { get; set; }

        [DataMember()]
        public bool roaming_enabled { get; set; }

        [DataMember()]
        public bool network_available { get; set; }

        [DataMember()]
        public bool touch { get; set; }

        [DataMember()]
        public string model { get; set; }

        [DataMember()]
        public string osversion { get; set; }

        [DataMember()]
        public string osbuild { get; set; }

        [DataMember()]
        public string locale { get; set; }

        [DataMember()]
        public string package { get; set; }

        [DataMember()]
        public string network { get; set; }

        [DataMember()]
        public string service_id { get; set; }

        /// <summary>
        /// Bundle and ApiVersion go out under the one-letter keys b and v.
        /// </summary>
        [DataMember(Name = "b")]
        public string Bundle { get; set; }

        [DataMember(Name = "v")]
        public string ApiVersion { get; set; }

        [DataMember()]
        public string brand { get; set; }

        [DataMember()]
        public string anid { get; set; }

        [DataMember()]
        public string location { get; set; }

        [DataMember()]
        public string mo_operator { get; set; }

        [DataMember()]
        public string hardware { get; set; }

        [DataMember()]
        public string publisher { get; set; }

        [DataMember()]
        public string publisher_id { get; set; }

        [DataMember()]
        public string package_id { get; set; }

        [DataMember()]
        public string timezone { get; set; }

        [DataMember()]
        public string plugin { get; set; }

        [DataMember()]
        public string user_id { get; set; }
    }
}
