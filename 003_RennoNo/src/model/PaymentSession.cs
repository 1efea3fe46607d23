/*
 * A payment session record holding identifiers, status, device info, an event list and extra
 * properties; it is stored and uploaded as JSON. Adding or clearing events saves the whole session
 * into WutlarStorage, replacing the entry with the same mobile_payment_id. Changing the status
 * alone only updates memory until the next event change saves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using RennoNo.lib;

namespace RennoNo.model
{
    [DataContract()]
    [KnownType(typeof(PaymentInfo))]
    [KnownType(typeof(List<PaymentEvent>))]
    internal sealed class PaymentSession
    {

        [DataMember]
        public bool router { get; set; }

        [DataMember()]
        public string mobile_payment_id { get; set; }

        [DataMember()]
        public string product_id { get; set; }

        [DataMember()]
        public string guid { get; set; }

        [DataMember()]
        public string plugin { get; set; }

        [DataMember(Name = "i")]
        public PaymentInfo Info { get; set; }

        [DataMember()]
        public string status { get; set; }

        [DataMember(Name = "l")]
        public IList<PaymentEvent> Events { get; set; }

        [DataMember(Name = "p")]
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Returns the session as JSON bytes for the upload body, or null if serialization throws.
        /// </summary>
        public byte[] Serialize()
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PaymentSession));
                MemoryStream memStream = new MemoryStream();
                serializer.WriteObject(memStream, this);
                return memStream.ToArray();
            }
            catch (Exception)
            {
            }
            return null;
        }

        public override string ToString()
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PaymentSession));
                MemoryStream memStream = new MemoryStream();
                serializer.WriteObject(memStream, this);
                memStream.Position = 0;
                return new StreamReader(memStream).ReadToEnd();
            }
            catch (Exception)
            {
            }
            return null;
        }

        public void AddEvent(string action, string data = "")
        {
            // Storage and upload are keyed by mobile_payment_id, and sessions without one are
            // dropped before sending, so a missing id is filled from the current payment's public
            // id.
            if (string.IsNullOrEmpty(mobile_payment_id) && !string.IsNullOrEmpty(Payment2.CurrentPaymentPublicID))
                mobile_payment_id = Payment2.CurrentPaymentPublicID;
            // Events must be non-null here. The action gets a fixed prefix, for example "open"
            // becomes "windows_sdk.open".
            var pe = new PaymentEvent { Timestamp = (long)DeviceInfo2.TimeStamp, Action = "windows_sdk." + action, data = data };
            Events.Add(pe);
            WutlarStorage.AddOrUpdateSession(this);
        }

        public void AddEvent(string action, params string[] keyvals)
        {
            // The key/value array is turned into the event's data string by
            // JsonSerializer.KeyVals.
            AddEvent(action, JsonSerializer.KeyVals(keyvals));
        }

        public void ClearEvents()
        {
            Events.Clear();
            WutlarStorage.AddOrUpdateSession(this);
        }

        public void UpdateStatus(string newStatus)
        {
            // Not saved here; storage sees the new status only when AddEvent or ClearEvents next
            // runs.
            status = newStatus;
        }
    }
}
