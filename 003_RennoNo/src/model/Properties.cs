using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RennoNo.model
{
    /// <summary>
    /// The status server's reply for one payment; also the stored form of a pending payment.
    /// </summary>
    public sealed partial class PendingPayment2
    {
        [DataMember]
        public string public_id { get; set; }

        [DataMember]
        public string product_id { get; set; }

        [DataMember]
        public string status { get; set; }

        [DataMember]
        public bool retry { get; set; }

        [DataMember]
        public string retry_after { get; set; }

        [DataMember]
        public DateTimeOffset created { get; set; }

        [DataMember]
        public List<ResponseParameter> notify { get; set; }
    }

    public sealed partial class ResponseParameter
    {
        [DataMember]
        public string key { get; set; }

        [DataMember]
        public string value { get; set; }
    }

    /// <summary>
    /// A message of the payment page: method is paymentInit, sendSMS, statusChange or close.
    /// </summary>
    public sealed partial class ZenbedorWebResponse2
    {
        [DataMember]
        public string method { get; set; }

        [DataMember]
        public List<ResponseParameter> data { get; set; }
    }

    public sealed partial class MainViewModel2
    {
        internal string serviceID { get; set; }
        internal string serviceSecret { get; set; }
    }
}
