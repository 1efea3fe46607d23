/*
 * Handles request paths for a file-browsing web UI by serving custom pages in place of ordinary
 * files. rewrite checks the path against fixed prefixes. A movie-maker conversion prefix calls
 * html.movie_maker.generateWlmp. A movie-maker prefix resolves the named file and renders
 * movie_maker.html. The audio and video play prefixes resolve the file and stream it with
 * server.downloadFile. Resolution reads the shared static state in html.files: an empty currentDir
 * means the file is looked up in a storage folder chosen by html.files.type, and otherwise the
 * file name is joined onto currentDir.
 */
using EasyHttpServer.Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Storage;
using Windows.Storage.AccessCache;

namespace RemoteDesktopManager.Http
{
    public class CustomPage : CustomPageInterface
    {
        /// <summary>
        /// Returns true only when a matched branch finishes. Paths that match no prefix, and
        /// branches whose steps throw, end in false.
        /// </summary>
        public async override System.Threading.Tasks.Task<bool> rewrite(Stream resp, string path, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            // Conversion needs no file lookup, because generateWlmp writes its output straight to
            // the response stream.
            if (path.StartsWith("html\\movie_maker_convert\\"))
            {
                await html.movie_maker.generateWlmp(resp);
                return true;
            }
            if (path.StartsWith("html\\movie_maker\\"))
            {
                // Any exception while resolving or rendering is caught, and control continues, so
                // the method ends by returning false.
                try
                {
                    string mmfilepath = "";
                    // An empty currentDir means the file must be found through the Storage API
                    // under a root folder instead of by joining a plain path.
                    if (html.files.currentDir.Equals(""))
                    {
                        StorageFolder baseStorageFolder = null;
                        // type selects the root folder: "0" the camera roll, "1" pictures, "2"
                        // music, "3" the first folder under removable devices, and "9" a
                        // future-access-list folder chosen below.
                        switch (html.files.type)
                        {
                            case "9":
                                break;
                            case "0":
                                baseStorageFolder = KnownFolders.CameraRoll;
                                break;
                            case "1":
                                baseStorageFolder = KnownFolders.PicturesLibrary;
                                break;
                            case "2":
                                baseStorageFolder = KnownFolders.MusicLibrary;
                                break;
                            case "3":
                                StorageFolder folder = KnownFolders.RemovableDevices;
                                IReadOnlyList<StorageFolder> list = await folder.GetFoldersAsync();
                                StorageFolder firstFolder = list.FirstOrDefault();
                                baseStorageFolder = firstFolder;
                                break;
                        }

                        if (html.files.type.Equals("9"))
                        {
                            if (parameters.ContainsKey("f2"))
                            {
                                List<AccessListEntry> entries = StorageApplicationPermissions.FutureAccessList.Entries.ToList();
                                // f2 is parsed as an integer index into the current
                                // FutureAccessList entries. For example, f2=1 picks the second
                                // entry, and that entry's token reopens its folder.
                                string token = entries[Convert.ToInt32(parameters["f2"])].Token;
                                StorageFolder newBase = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(token);
                                baseStorageFolder = newBase;
                            }
                        }
                        // Only the last path segment is used, with %20 turned back into a space.
                        // So html\movie_maker\My%20Clip.wmv looks up My Clip.wmv, and the
                        // StorageFile's Path supplies the full filesystem path.
                        var sampleFile = await baseStorageFolder.GetFileAsync(Path.GetFileName(path).Replace("%20", " "));
                        mmfilepath = sampleFile.Path;
                    }
                    else
                    {
                        // Adding the separator changes the shared currentDir itself, so this
                        // request and later ones join names onto C:\Videos\ rather than producing
                        // C:\VideosMy Clip.wmv.
                        if (!html.files.currentDir.EndsWith("\\")) html.files.currentDir += "\\";
                        mmfilepath = html.files.currentDir + Path.GetFileName(path).Replace("%20", " ");
                    }
                    // The resolved path is stored in a static field before loadPage runs, so it is
                    // already assigned while the page is generated.
                    html.movie_maker.mmfilepath = mmfilepath;
                    await server.loadPage("html\\movie_maker.html", "html\\movie_maker.html", new html.movie_maker(), resp, parameters, values);
                    return true;
                }
                catch
                {

                }
            }
            // Playback uses the same lookup as the movie-maker branch, but the resolved full path
            // replaces path and the file is sent as-is.
            if (path.StartsWith("html\\play_mp3\\") || path.StartsWith("html\\play_avi\\"))
            {
                try
                {
                    if (html.files.currentDir.Equals(""))
                    {
                        StorageFolder baseStorageFolder = null;
                        switch (html.files.type)
                        {
                            case "9":
                                break;
                            case "0":
                                baseStorageFolder = KnownFolders.CameraRoll;
                                break;
                            case "1":
                                baseStorageFolder = KnownFolders.PicturesLibrary;
                                break;
                            case "2":
                                baseStorageFolder = KnownFolders.MusicLibrary;
                                break;
                            case "3":
                                StorageFolder folder = KnownFolders.RemovableDevices;
                                IReadOnlyList<StorageFolder> list = await folder.GetFoldersAsync();
                                StorageFolder firstFolder = list.FirstOrDefault();
                                baseStorageFolder = firstFolder;
                                break;
                        }

                        if (html.files.type.Equals("9"))
                        {
                            if (parameters.ContainsKey("f2"))
                            {
                                List<AccessListEntry> entries = StorageApplicationPermissions.FutureAccessList.Entries.ToList();
                                string token = entries[Convert.ToInt32(parameters["f2"])].Token;
                                StorageFolder newBase = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(token);
                                baseStorageFolder = newBase;
                            }
                        }
                        var sampleFile = await baseStorageFolder.GetFileAsync(Path.GetFileName(path).Replace("%20", " "));
                        path = sampleFile.Path;
                    }
                    else
                    {
                        if (!html.files.currentDir.EndsWith("\\")) html.files.currentDir += "\\";
                        path = html.files.currentDir + Path.GetFileName(path).Replace("%20", " ");
                    }
                    // downloadFile receives the resolved filesystem path here, not the request
                    // path.
                    await server.downloadFile(resp, path);
                    return true;
                }
                catch
                {

                }
            }
            return false;
        }
    }
}
