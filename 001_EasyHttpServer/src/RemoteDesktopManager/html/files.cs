/*
 * Serves a web file browser for device storage through the HTTP server's page pipeline. init sends
 * a file when pd names one, and renderHeader and renderFooter drop the page chrome for the
 * plain-text d and dir requests. render picks a root folder from f and hands it to writeHtml, or
 * lists the roots when f is absent. writeHtml can switch to the folder in p, record it in
 * currentDir and HttpServer.lastFolder, apply posted uploads and folder creation, then list its
 * contents. The static pageHistory is shared by every request and supplies the back link.
 */
using EasyHttpServer.Server;
using EasyHttpServer.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.AccessCache;

namespace RemoteDesktopManager.html
{
    public class files : PageInterface
    {

        /// <summary>
        /// Paths of pages visited since the last root listing, oldest first. Because it is static,
        /// all requests and clients share one trail. render trims and extends it, and writeHtml
        /// reads the second-to-last entry as the back link.
        /// </summary>
        public static List<String> pageHistory = new List<string>();
        /// <summary>
        /// Path of the folder last shown by writeHtml. It is written into hidden path inputs so
        /// forms post back to that folder.
        /// </summary>
        public static String currentDir = "";
        /// <summary>
        /// Last value of the f parameter seen by render.
        /// </summary>
        public static String type = "";

        public override bool isLoginPage()
        {
            return false;
        }
        public override bool isLogoutPage()
        {
            return false;
          
        }

        /// <summary>
        /// Returns false when pd is present, after the download, and also when the download throws.
        /// Otherwise it returns true. pd carries the full file path that fileLink builds for files
        /// with no player route.
        /// </summary>
        public override async Task<bool> init(Dictionary<string, string> parameters, List<PostParameter> values)
        {
            try
            {

                if (parameters.ContainsKey("pd"))
                {

                    await this.httpServer.downloadFile(resp, parameters["pd"]);
                    return false;
                }
            }
            catch
            {

                return false;
            }

            return true;
        }

        public override async Task<string> renderHeader(string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {

            // For d and dir requests the header is dropped, so the response is only the plain list
            // that render or writeHtml produce.
            if ((parameters.ContainsKey("d")) || (parameters.ContainsKey("dir")))
            {
                html = "";
            }
            return html;
        }

        public override async Task<string> renderFooter(string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            if ((parameters.ContainsKey("d")) || (parameters.ContainsKey("dir")))
            {
                html = "";
            }
            else
            {

                // Appends a script after the closing body tag that turns forms into AJAX
                // submissions with a progress bar. When a submission completes it reloads the
                // page, so the listing shows uploaded or created items.
                html = html.Replace("</body>", "</body><script>(function() {var progress = $('.progress');var bar = $('.bar');var percent = $('.percent');var status = $('#status');$('form').ajaxForm({beforeSend: function() {progress.show(); status.empty();var percentVal = '0%';bar.width(percentVal);percent.html(percentVal);},uploadProgress: function(event, position, total, percentComplete) {var percentVal = percentComplete + '%';bar.width(percentVal);percent.html(percentVal);},success: function() {var percentVal = '100%';bar.width(percentVal);percent.html(percentVal);},complete: function(xhr) {location.reload();}}); })();</script>");
            }
            return html;
        }

        public override async Task<string> render(string filepath, string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            if (parameters.ContainsKey("f"))
            {

                type = parameters["f"];

            }

            // Cuts the trail back when a page is revisited. The loop leaves x at the last index
            // equal to path, and everything from there on is removed. Example: history [a, b, c]
            // with path b gives x = 1 and leaves [a], then the next step adds b back to give [a,
            // b].
            if (pageHistory.Contains(path))
            {
                int i = 0, x = 0;
                foreach (var item in pageHistory)
                {
                    if (item.Equals(path))
                    {
                        x = i;
                    }
                    i++;
                }
                pageHistory.RemoveRange(x, pageHistory.Count - x);

            }

            // After the trim above the path is no longer in the list, so it is appended as the
            // newest entry.
            if (!pageHistory.Contains(path))
            {
                pageHistory.Add(path);
            }

            // A bare request, or one carrying only dir, is the root view and restarts the trail
            // with just this page.
            if ((parameters.Count == 0) || ((parameters.Count == 1) && (parameters.ContainsKey("dir"))))
            {
                pageHistory.Clear();
                pageHistory.Add(path);


                if (parameters.ContainsKey("dir"))
                {

                    StringBuilder sb;
                    sb = new StringBuilder();

                    html = "";

                    // Plain-text root list with one url|name pair per line, separated by </br>. An
                    // exception appends its message after the lines already written.
                    try
                    {

                        sb.Append("files.html?f=0|" + KnownFolders.CameraRoll.DisplayName + "</br>");
                        sb.Append("files.html?f=1|" + KnownFolders.PicturesLibrary.DisplayName + "</br>");
                        // The music library has its own try, so a failure there skips only that
                        // entry and the rest of the list still builds.
                        try
                        {
                            sb.Append("files.html?f=2|" + KnownFolders.MusicLibrary.DisplayName + "</br>");
                        }

                        catch
                        {

                        }
                        sb.Append("files.html?f=4|" + ApplicationData.Current.TemporaryFolder.DisplayName + "</br>");
                        var folder = KnownFolders.RemovableDevices;
                        var folders = await folder.GetFoldersAsync();
                        var item = folders.FirstOrDefault();
                        // The SD card entry appears only if the removable devices folder has at
                        // least one subfolder. Case 3 later opens that first subfolder.
                        if (item!=null) 
                        sb.Append("files.html?f=3|SD Card</br>");

                        var ret = StorageApplicationPermissions.FutureAccessList.Entries.ToList();

                        // i is the entry's position in FutureAccessList.Entries and is sent as f2.
                        // Case 9 indexes the same list, so a link points at the intended folder
                        // only while the list order is unchanged.
                        int i = 0;
                        foreach (var item2 in ret)
                        {
                            string token = item2.Token;


                            var folder9 = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(token);

                            sb.Append("files.html?f=9&f2=" + i +"|" + folder9.Name + "</br>");

                            i++;
                        }
                    }
                   
                    catch (Exception ex)
                    {
                        
                        sb.Append(ex.Message);
                    }

                    html = sb.ToString();
                }
                else
                {

                    // HTML root list: each root becomes an icon link inserted right after the
                    // bs-icons div marker in the template. Unlike the dir branch, nothing here
                    // catches exceptions, and the SD card link comes after the access list
                    // entries.
                    string folderList = "<p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=0'>" + KnownFolders.CameraRoll.DisplayName + "</a></p><p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=1'>" + KnownFolders.PicturesLibrary.DisplayName + "</a></p><p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=2'>" + KnownFolders.MusicLibrary.DisplayName + "</a></p><p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=4'>" + ApplicationData.Current.TemporaryFolder.DisplayName + "</a></p>";



                    var ret = StorageApplicationPermissions.FutureAccessList.Entries.ToList();

                    int i = 0;

                    foreach (var item in ret)
                    {
                        string token = item.Token;


                        var ok = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(token);


                        folderList += "<p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=9&f2=" + i + "'>" + ok.Name + "</a></p>";
                        i++;
                    }


                    StorageFolder folder1 = KnownFolders.RemovableDevices;
                    var folders1 = await folder1.GetFoldersAsync();
                    var item2 = folders1.FirstOrDefault();
                    if (item2!=null) folderList += "<p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=3'>Sd card</a></p>";
                    html = html.Replace("<div class=\"row-fluid bs-icons\">", "<div class=\"row-fluid bs-icons\">" + folderList);
                }


            }
            else
            {
                StorageFolder ok;
                ok = null;

                if (parameters["f"] != null)
                {
                    // Each f value maps to one root folder. Any other value leaves html untouched,
                    // so only the <%path%> removal at the end applies.
                    switch (parameters["f"])
                    {
                        case "0":
                            {

                                ok = KnownFolders.CameraRoll;
                                var ret = await writeHtml(filepath, html, ok, parameters, values);
                                html = ret;
                                break;
                            }
                        case "1":
                            {
                                ok = KnownFolders.PicturesLibrary;
                                var ret = await writeHtml(filepath, html, ok, parameters, values);
                                html = ret;
                                break;
                            }
                        case "2":
                            {
                                ok = KnownFolders.MusicLibrary;
                                var ret = await writeHtml(filepath, html, ok, parameters, values);
                                html = ret;
                                break;

                            }
                        case "3":
                            {
                                // Opens the first folder under removable devices, the same one
                                // whose presence made the SD card link appear.
                                ok = KnownFolders.RemovableDevices;
                                var folders = await ok.GetFoldersAsync();
                                var item = folders.FirstOrDefault();

                                ok = item;
                                var ret = await writeHtml(filepath, html, ok, parameters, values);
                                html = ret;
                                break;
                            }

                        case "4":
                            {
                                ok = ApplicationData.Current.TemporaryFolder;
                                var ret = await writeHtml(filepath, html, ok, parameters, values);
                                html = ret;
                                break;
                            }

                        case "9":
                            {
                                StorageFolder folder = null;
                                if (parameters.ContainsKey("f2"))
                                {
                                    {
                                        var ret = StorageApplicationPermissions.FutureAccessList.Entries.ToList();

                                        // f2 is parsed as an int index into the access list
                                        // entries, matching the i numbering used when the links
                                        // were built. Without f2, folder stays null.
                                        string token = ret[Convert.ToInt32(parameters["f2"])].Token;


                                        var ok1 = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(token);


                                        folder = ok1;
                                    }
                                }

                                var ret2 = await writeHtml(filepath, html, folder, parameters, values);
                                html = ret2;

                                break;
                            }
                    }
                }
            }
            // When a folder was shown, writeHtml has already replaced this marker. The replacement
            // here clears it for the root views and for unmatched f values.
            html = html.Replace("<%path%>", "");
            return html;
        }

        private async Task<string> writeHtml(string filepath, string html, StorageFolder f, Dictionary<string, string> parameters, List<PostParameter> values)
        {


            // A p parameter replaces the root with the folder at that path, which is how subfolder
            // links navigate while keeping f. The sequences %22 and %5C are turned into
            // backslashes before the lookup.
            if (parameters.ContainsKey("p"))
            {
                f = await StorageFolder.GetFolderFromPathAsync(parameters["p"].Replace("%22", "\\").Replace("%5C", "\\"));



            }


            // Both are shared static fields, so each request overwrites the folder that the
            // previous one left there.
            EasyHttpServer.Server.HttpServer.lastFolder = f;
            currentDir = f.Path;

            // Swaps the template marker for a hidden input holding the current folder path.
            html = html.Replace("<%path%>", "<input type='hidden' name='path' value='" + currentDir + "'>");

            // d returns plain text with each file's full path on its own line. If an error occurs,
            // the paths already written stay and the message is added.
            if (parameters.ContainsKey("d"))
            {

                StringBuilder sb;
                sb = new StringBuilder();

                html = "";
                try
                {
                    var files = await f.GetFilesAsync();

                    foreach (var item in files)
                    {
                        sb.Append(item.Path + "</br>");

                    }
                }
                catch
                (Exception e)
                {
                    sb.Append(e.Message);
                }

                html = sb.ToString();
            }

            else if (parameters.ContainsKey("dir"))
            {

                // dir returns subfolders as url|name lines. Each url keeps the current f and adds
                // the subfolder path as p, the same form as the HTML links below.
                StringBuilder sb;
                sb = new StringBuilder();

                html = "";

                try
                {
                    var folders = await f.GetFoldersAsync();

                    foreach (var item in folders)
                    {
                        sb.Append("files.html?f=" + parameters["f"] + "&p=" + item.Path + "|" + item.Name + "</br>");

                    }
                }
                catch
                (Exception e)
                {
                    sb.Append(e.Message);
                }

                html = sb.ToString();

            }

            else
            {
                StringBuilder sb;
                sb = new StringBuilder();


                // Heading with the full path of the folder being shown.
                sb.Append("<p><b>" + f.Path + "</b></p>");

                try
                {
                    // Back link to the previous page in the trail. With fewer than two entries the
                    // index is negative, so the indexer throws and the empty catch leaves the link
                    // out.
                    sb.Append("<p><i class=\"glyphicons-icon folder_open\"></i><a href='" + pageHistory[pageHistory.Count - 2] + "'>...</a></p>");
                }
                catch
                {

                }


                try
                {
                    // Posted fields are processed before listing, so a new folder or uploaded file
                    // shows up in the same response. A submit_create field triggers a scan for
                    // create_dir, whose value names the folder. OpenIfExists makes an existing
                    // name a no-op rather than an error.
                    foreach (var item in values)
                    {

                        if (item.name != null)
                            if (item.name.Equals("submit_create"))
                            {

                                foreach (var item2 in values)
                                {
                                    if (item.name != null)
                                        if (item2.name.Equals("create_dir"))
                                        {
                                            html += "<input type='hidden' name='path' value='" + currentDir + "'>";
                                            await f.CreateFolderAsync(item2.value, CreationCollisionOption.OpenIfExists);
                                        }
                                }


                            }

                        // Each uploaded file is moved into the folder under the file-name part of
                        // its field value, replacing any file of that name. For example, a value
                        // of C:\x\photo.jpg is stored as photo.jpg.
                        if (item.contentFile != null)
                        {
                            await item.contentFile.MoveAsync(f, Path.GetFileName(item.value), NameCollisionOption.ReplaceExisting);
                        }


                    }




                    // The same folder creation, driven by query-string parameters instead of
                    // posted fields.
                    if (parameters.ContainsKey("submit_create"))
                    {

                        if (parameters.ContainsKey("create_dir"))
                        {
                            html += "<input type='hidden' name='path' value='" + currentDir + "'>";
                            await f.CreateFolderAsync(parameters["create_dir"], CreationCollisionOption.OpenIfExists);
                        }

                    }



                }


                catch (UnauthorizedAccessException)
                {
                }

                catch
                (Exception e)
                {
                    // writeError returns the alert followed by a fresh bs-icons div, so the marker
                    // survives and the listing below still finds its insertion point. Access
                    // denial is caught above without showing any alert.
                    string t = writeError(e.Message);
                    html = html.Replace("<div class=\"row-fluid bs-icons\">", t);


                }


                IReadOnlyList<StorageFolder> folders;
                try
                {
                    // Subfolders are listed before files. Each link keeps f and passes the
                    // subfolder path as p, which writeHtml resolves on the next request.
                    folders = await f.GetFoldersAsync();

                    foreach (var item in folders)
                    {

                        sb.Append("<p><i class=\"glyphicons-icon folder_open\"></i><a href='files.html?f=" + parameters["f"] + "&p=" + item.Path + "'>" + item.Name + "</a></p>");

                    }

                    foreach (var item in await f.GetFilesAsync())
                    {
                        // Each file link comes from fileLink, so media files open a player route
                        // and other files go back through init as a pd download.
                        sb.Append("<p><i class=\"glyphicons-icon file\"></i><a href='" + fileLink(item.Name, item.Path) + "'>" + item.Name + "</a></p>");
                    }
                }
                catch
                (Exception e)
                {
                    // Any listing error is appended after the entries already written, and the
                    // partial list is still inserted below.
                    sb.Append(e.Message);
                }
                html = html.Replace("<div class=\"row-fluid bs-icons\">", "<div class=\"row-fluid bs-icons\">" + sb.ToString());

            }

            return html;
        }





        /// <summary>
        /// Where a listed file leads: a project to its page, a song or video to its player route,
        /// any other file to its download.
        /// </summary>
        internal static string fileLink(string name, string path)
        {
            // The extension is lowercased first, so Clip.AVI gives play_avi/Clip.AVI. A name with
            // no extension yields an empty string and falls to the download link, which uses the
            // full path rather than the name.
            switch (Path.GetExtension(name).ToLower())
            {
                case ".mm": return "movie_maker/" + name;
                case ".mp3": return "play_mp3/" + name;
                case ".mp4":
                case ".avi":
                case ".wmv":
                case ".mov": return "play_avi/" + name;
                default: return "files.html?pd=" + path;
            }
        }

        /// <summary>
        /// Builds an error alert with the message inserted as-is. It ends with a reopened bs-icons
        /// div, so callers can substitute it for that marker without losing it.
        /// </summary>
        string writeError(string p)
        {
            string ret = "<div class=\"span12\">" +
                        "<div class=\"alert alert-error\">" +
                        "<button type=\"button\" class=\"close\" data-dismiss=\"alert\">×</button>" +
                        "<strong>Error</strong> " + p +
                        "</div>" +
                    "</div>" +
                    "<div class=\"row-fluid bs-icons\">";
            return ret;

        }
    }
}
