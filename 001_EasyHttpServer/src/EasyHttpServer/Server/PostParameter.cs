/*
 * One POST parameter: a name, a text value, or a StorageFile with its content.
 */
using Windows.Storage;
 
namespace EasyHttpServer.Server
{
    public class PostParameter
    {
        public string name { get; set; }
        public string value { get; set; }
        public StorageFile contentFile { get; set; }
    }
}
