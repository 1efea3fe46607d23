/*
 * Static helpers for the server: emptying a folder tree, sending a usage-statistics request with
 * device and app details, and building raw HTTP response header text for a redirect, a 404 and a
 * Content-Type line chosen by file extension. The header builders return complete CRLF-terminated
 * strings. The static fields hold a list of IP strings and a fixed timestamp.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;
using Windows.System.Profile;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Networking.PushNotifications;
using System.Globalization;
 
namespace EasyHttpServer.Utils
{
    public class Util
    {
        /// <summary>
        /// Starts empty; as a static list it is shared by all code in the process, with no locking
        /// here.
        /// </summary>
        public static List<String> authorizedIp = new List<String>() { };
        public static DateTime lastModified = new DateTime(2014, 5, 7, 23, 16, 0); 

        /// <summary>
        /// Deletes every file in folder, then empties each subfolder recursively before deleting
        /// it, so the folder passed in is kept. Each deletion is awaited in turn, so an exception
        /// stops the walk part way through.
        /// </summary>
        public static async Task DeleteFolderContentsAsync(StorageFolder folder, StorageDeleteOption option)
        {
            IReadOnlyList<StorageFile> allFiles = await folder.GetFilesAsync();
            foreach (StorageFile file in allFiles)
                await file.DeleteAsync(option);
            IReadOnlyList<StorageFolder> allSubFolders = await folder.GetFoldersAsync();
            foreach (StorageFolder subFolder in allSubFolders)
            {                
                await DeleteFolderContentsAsync(subFolder, option);
                await subFolder.DeleteAsync(option);
            }
        }

        /// <summary>
        /// Builds a query string from the hardware ID, culture, package version and license state,
        /// and sends it with an HTTP GET. The request is not awaited, so the method returns before
        /// it finishes; the empty catch discards exceptions thrown while gathering the values or
        /// starting the call.
        /// </summary>
        public static void sendStats(String guid)
        {
            try
            {
                String hardwareId = GetHardwareId();
                String osVersion = "8.1";
                String culture = CultureInfo.CurrentCulture.Name;
                // Version formatted as Major.Minor.Build.Revision, for example 1.2.0.0.
                String appVersion = Windows.ApplicationModel.Package.Current.Id.Version.Major + "." + Windows.ApplicationModel.Package.Current.Id.Version.Minor + "." + Windows.ApplicationModel.Package.Current.Id.Version.Build + "." + Windows.ApplicationModel.Package.Current.Id.Version.Revision;
                // True when the store license is not a trial.
                bool paid = !Windows.ApplicationModel.Store.CurrentApp.LicenseInformation.IsTrial;
                HttpClient client = new HttpClient();
                client.GetStringAsync(new Uri("http://stats-service.example/stats.aspx?app="+guid+"&device="+hardwareId+"&os="+osVersion+"&cu="+culture+"&v="+appVersion+"&paid="+paid));
            }
            catch 
            {            
            }
        }
        /// <summary>
        /// Copies the package-specific hardware token into a byte array and formats it as
        /// hyphen-separated hex pairs; for example, bytes 0x0A and 0xFF become "0A-FF".
        /// </summary>
        private static string GetHardwareId()
        {
            var token = HardwareIdentification.GetPackageSpecificToken(null);
            var hardwareId = token.Id;
            var dataReader = Windows.Storage.Streams.DataReader.FromBuffer(hardwareId);

            byte[] bytes = new byte[hardwareId.Length];
            dataReader.ReadBytes(bytes);

            return BitConverter.ToString(bytes);
        }

        /// <summary>
        /// Complete 302 response with an empty body; path goes into the Location header unchanged,
        /// and the final blank line ends the headers.
        /// </summary>
        public static String getRedirectHeader(String path)
        {
            return "HTTP/1.1 302 Found Elsewhere\r\nContent-Length:0\r\nLocation: " + path + "\r\nConnection: close\r\n\r\n";
        }

        /// <summary>
        /// Content-Length 0 and Connection close tell the client that no body follows.
        /// </summary>
        public static String get404Header()
        {
            return "HTTP/1.1 404 Not Found\r\nContent-Length:0\r\nConnection: close\r\n\r\n";
        }

        /// <summary>
        /// Returns a whole Content-Type header line ending in CRLF, or an empty string for an
        /// unlisted extension or a name without one. The extension is lowercased first, so
        /// "Photo.JPG" gives ".jpg" and then image/jpeg.
        /// </summary>
        public static String getContentType(String filename)
        {
            String ret = "";
            switch (System.IO.Path.GetExtension(filename).ToLower())
            {
                case ".pdf": ret = "Content-Type: application/pdf\r\n"; break;
                case ".html": ret = "Content-Type: text/html\r\n"; break;
                case ".htm": ret = "Content-Type: text/html\r\n"; break;
                case ".css": ret = "Content-Type: text/css\r\n"; break;
                case ".bmp": ret = "Content-Type: image/bmp\r\n"; break;
                case ".gif": ret = "Content-Type: image/gif \r\n"; break;
                case ".jpe": ret = "Content-Type: image/jpeg\r\n"; break;
                case ".jpeg": ret = "Content-Type: image/jpeg\r\n"; break;
                case ".jpg": ret = "Content-Type: image/jpeg\r\n"; break;
                case ".jfif": ret = "Content-Type: image/jpeg\r\n"; break;
                case ".svg": ret = "Content-Type: image/svg+xml\r\n"; break;
                case ".doc": ret = "Content-Type: application/msword\r\n"; break;
                case ".docx": ret = "Content-Type: application/msword\r\n"; break;
                case ".xls": ret = "Content-Type: application/vnd.ms-excel\r\n"; break;
                case ".zip": ret = "Content-Type: application/zip\r\n"; break;
                case ".rar": ret = "Content-Type: application/octet-stream\r\n"; break;
                case ".mp4": ret = "Content-Type: video/mp4\r\n"; break;
                case ".mp3": ret = "Content-Type: audio/mpeg\r\n"; break;
                case ".wma": ret = "Content-Type: audio/x-ms-wma\r\n"; break;
            }
            return ret;
        }
    }
}
