/*
 * A pending payment record that is read from a JSON stream and can write its own properties
 * through the project's JsonSerializer. The constructor starts notify as an empty list.
 */
using RennoNo.lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace RennoNo.model
{
    [DataContract]
    public sealed partial class PendingPayment2 : ISerializer
    {
        public PendingPayment2()
        {
            notify = new List<ResponseParameter>();
        }
        public static PendingPayment2 Deserialize(Object stream)
        {
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(PendingPayment2));
            // DataContractJsonSerializer creates the object without running the constructor, so
            // notify can be null afterwards; PaymentCompletedArgs checks for that.
            return deserializer.ReadObject(stream as Stream) as PendingPayment2;
        }

        public void Serialize(JsonSerializer serializer)
        {
            serializer.SerializeProperties(this);
        }
    }
}
