/*
 * A key/value pair from a payment response; ToString formats it as "key = value".
 */
using System.Runtime.Serialization;

namespace RennoNo.model
{
    [DataContract]
    public sealed partial class ResponseParameter
    {
        public override string ToString()
        {
            return string.Format("{0} = {1}", key, value);
        }
    }
}
