/*
 * Response data holding a list of key/value parameters. GetValue searches the list in order and
 * returns the value of the first entry whose key matches exactly. It returns null when no entry
 * matches.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Windows.UI.Xaml.Controls;

namespace RennoNo.model
{
    [DataContract]
    [KnownType(typeof(List<ResponseParameter>))]
    public sealed partial class ZenbedorWebResponse2
    {
        public string GetValue(string key)
        {
            foreach(var param in data)
            {
                if(param.key == key)
                {
                    return param.value;
                }
            }
            return null;
        }
    }
}
