/*
 * Turns a JSON string into a ZenbedorWebResponse2 with DataContractJsonSerializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace RennoNo.lib
{
    using global::RennoNo.model;

    sealed class ResponseParser
    {
        public static ZenbedorWebResponse2 deserializeString(String jsonString)
        {
            // The string is encoded as UTF-16 little-endian, which the serializer's JSON reader
            // detects from the bytes.
            using (var input = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
            {
                var serializer = new DataContractJsonSerializer(typeof(ZenbedorWebResponse2));
                var response = (ZenbedorWebResponse2)serializer.ReadObject(input);
                return response;
            }
        }
    }
}
