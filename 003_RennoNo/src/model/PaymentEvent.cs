/*
 * Describes one timestamped action with an optional data string. It is stored in a session's event
 * list under the short JSON names ts and e, and ToString gives "action:data".
 */
using System.Runtime.Serialization;

namespace RennoNo.model
{
    [DataContract()]
    internal sealed class PaymentEvent
    {

        [DataMember(Name = "ts")]
        public long Timestamp { get; set; }

        [DataMember(Name = "e")]
        public string Action { get; set; }

        [DataMember()]
        public string data { get; set; }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Action, data);
        }
    }
}
