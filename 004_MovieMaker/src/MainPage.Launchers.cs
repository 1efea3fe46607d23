/*
 * Handles the ways the app can be started with content, and a one-time registration with a cloud
 * backend. HandleLaunchers checks three pending activation slots on App in a fixed order (share
 * target, file, protocol) and handles only the first one that is set. It either opens a project or
 * copies and imports the carried files through AddNewMedia, then clears that slot. The protocol
 * path can also restore the last saved undo state and bring back the path of the last encoded
 * movie, which ShareStorageItemsHandler later offers to the share UI. AzureRegister reports a
 * purchase state until roaming settings record a success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.Serialization.Json;

using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Resources.Core;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.DataTransfer;

using Microsoft.WindowsAzure.MobileServices;
using LorenzRoxSoftware.Audio.MovieMaker;
using Ralrevia.Base;


using YouTubeEngine;
using Lumia.Imaging;

using Windows.ApplicationModel.Store;
using Windows.Services.Store;
using Windows.UI.Core;
using Ralrevia.IAPTools;
using Windows.ApplicationModel.ExtendedExecution;
using System.Collections.Concurrent;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Returns true when a share or file launch was consumed, when a file launch carried no
        /// files, or when a protocol launch stopped early. It returns false when no slot was
        /// pending, when a protocol launch ran through to adding media, or when an exception was
        /// caught.
        /// </summary>
        public async Task<bool> HandleLaunchers()
        {
            try
            {
                if(App.shareTargetActivated != null)
                {
                    // Every shared item is copied into the project's temporary folder, replacing a
                    // copy with the same name, so the media added below are these copies.
                    var files = (await App.shareTargetActivated.ShareOperation.Data.GetStorageItemsAsync()).Cast<StorageFile>();
                    List<StorageFile> mediaStorageFiles = new List<StorageFile>();
                    foreach (var file in files)
                    {
                        var copyFile = await file.CopyAsync(movieMaker.TemporaryFolder, file.Name, NameCollisionOption.ReplaceExisting);
                        mediaStorageFiles.Add(copyFile);
                    }

                    // The copies are inserted at App.currentPosition with the media type left
                    // undefined.
                    await AddNewMedia(mediaStorageFiles, App.currentPosition, MediaTypeEnum.Undefined);

                    // The slot is cleared only after the import succeeds; if anything above
                    // throws, the catch returns false and the slot stays set.
                    App.shareTargetActivated = null;

                    return true;
                }
                else if(App.fileActivated != null)
                {
                    IReadOnlyList<IStorageItem> fileList = App.fileActivated.Files;
                    if(fileList == null || fileList.Count == 0) // User closed dialog
                        return true;

                    IEnumerable<StorageFile> files = fileList.Cast<StorageFile>();
                    // Only the first activated file is used, and the extension checks below ignore
                    // case.
                    var file = files.First();
                    if(file.Name.ToLower().EndsWith(".mm"))
                    {
                        await movieMaker.OpenProject(file, false, true);
                    }
                    // Exporting project with name having ed .mp4.mm extension and importing in now fails so keep two options
                    else if(file.Name.ToLower().EndsWith(".mp4mm")) 
                    {
                        // Rename and add as media
                        await file.RenameAsync(file.Name.Substring(0, file.Name.Length - 2), NameCollisionOption.GenerateUniqueName);

                        // The last two characters are removed, so "clip.mp4mm" becomes "clip.mp4",
                        // or a generated unique name if that name is taken. The renamed file is
                        // then added at the current position. Files with any other extension are
                        // skipped, but the slot is still cleared.
                        await AddNewMedia(new List<StorageFile>() { file }, App.currentPosition, MediaTypeEnum.Undefined);
                    }

                    App.fileActivated = null;

                    return true;
                }
                else if(App.protocolActivatedEventArgs != null)
                {
                    TimeSpan mediaPosition = TimeSpan.Zero;
                    int mediaPositionMilliseconds = 0;
                    // Uri.Query keeps its leading '?' or is empty. For "moviemaker:clip.mp4?1500"
                    // it is "?1500", which gives a position of 1500 ms.
                    var query = App.protocolActivatedEventArgs.Uri.Query;
                    if(!string.IsNullOrEmpty(query))
                    {
                        // The query after its '?' must parse as an int for a position to be taken.
                        // Any other text leaves the position at zero, so the file is added as new
                        // media.
                        if(int.TryParse(query.TrimStart('?'), out mediaPositionMilliseconds))
                            mediaPosition = TimeSpan.FromMilliseconds(mediaPositionMilliseconds);
                    }
                    // The file name is the lowercased URI after "moviemaker:".
                    string str = App.protocolActivatedEventArgs.Uri.OriginalString.ToLower().Substring("moviemaker:".Length);
                    // Taken: cleared now, so an early return or a failure below does not leave it
                    // pending for every later OnNavigatedTo.
                    App.protocolActivatedEventArgs = null;
                    // Continuing the example, lowercasing gives "clip.mp4?1500", and removing the
                    // query's length from the end leaves "clip.mp4".
                    str = str.Substring(0, str.Length - query.Length); // Truncate query part
                    Windows.Storage.StorageFile storageFile = null;
                    // The extension chooses the library to search. An unrecognized extension ends
                    // the call with true, and the slot was already cleared above.
                    if(str.EndsWith(".mp4"))
                        storageFile = await KnownFolders.VideosLibrary.GetFileAsync(str);
                    else if(str.EndsWith(".jpg") || str.EndsWith(".bmp") || str.EndsWith(".gif") || str.EndsWith(".png"))
                        storageFile = await KnownFolders.PicturesLibrary.GetFileAsync(str);
                    else if(str.EndsWith(".mp3") || str.EndsWith(".wav"))
                        storageFile = await KnownFolders.MusicLibrary.GetFileAsync(str);
                    else
                        return true;
                    if(storageFile != null)
                    {
                        // Without a position the file is added as new media
                        if(mediaPositionMilliseconds == 0)
                        {
                            await AddNewMedia(new List<StorageFile>() { storageFile }, App.currentPosition, MediaTypeEnum.Undefined);
                        }
                        else // Undo
                        {
                            // A nonzero position reopens the last saved undo state and inserts the
                            // file at that exact position. If the undo state cannot be opened,
                            // nothing is added.
                            var result = await movieMaker.OpenLastSavedUndo(false);

                            if(result == true)
                            {
                                // The kind of media comes from ContentType, not from the
                                // extension. Video becomes a clip, an image becomes a one-second
                                // still clip, and anything else is added as a background audio
                                // track.
                                if(storageFile.ContentType.ToLower().Contains("video"))
                                {
                                    currentClip = await MediaClip.CreateFromFileAsync(storageFile);
                                    currentClip.AddOrUpdateFilePath(storageFile.Path);
                                    movieMaker.AddClip(currentClip, mediaPosition, MediaTypeEnum.Video, false, 100);
                                    // For clips the clip bar is selected. The audio branch below
                                    // shows TrackBar and deselects the clip bar instead.
                                    IsClipBarSelected = true;
                                }
                                else if(storageFile.ContentType.ToLower().Contains("image"))
                                {
                                    currentClip = await MediaClip.CreateFromImageFileAsync(storageFile, TimeSpan.FromSeconds(1)); 
                                    currentClip.AddOrUpdateFilePath(storageFile.Path);
                                    movieMaker.AddClip(currentClip, mediaPosition, MediaTypeEnum.Image, false, 100);
                                    IsClipBarSelected = true;
                                }
                                else
                                {
                                    currentTrack = await BackgroundAudioTrack.CreateFromFileAsync(storageFile);
                                    currentTrack.AddOrUpdateFilePath(storageFile.Path);
                                    currentTrack.AddOrUpdateType(MediaTypeEnum.Track);
                                    await movieMaker.AddTrack(currentTrack, mediaPosition, false, 100);
                                    TrackBar.Visibility = Visibility.Visible;
                                    IsClipBarSelected = false;
                                }
                                // The stored path is copied to App.LastEncodedMoviePath. It is
                                // blanked if the file no longer exists; otherwise the share button
                                // is shown, and ShareStorageItemsHandler reads that path.
                                if(ApplicationData.Current.RoamingSettings.Values.ContainsKey("LastEncodedMoviePath"))
                                {
                                    var lastEncodedMoviePath = App.LastEncodedMoviePath = ApplicationData.Current.RoamingSettings.Values["LastEncodedMoviePath"].ToString();
                                    if(!string.IsNullOrEmpty(lastEncodedMoviePath))
                                    {
                                        bool fileExists = await Utils.FileExists(lastEncodedMoviePath);
                                        if(!fileExists)
                                            App.LastEncodedMoviePath = string.Empty; 
                                        else
                                            AppBarButtonShare.Visibility = Visibility.Visible; // Show last encoded movie
                                    }
                                }
                            }
                        }
                    }
                    else
                        return true;
                }

                // Reached when no activation slot was pending, or after a protocol launch reached
                // the add or undo step.
                return false;
            }
            catch(Exception exc)
            {
                // Failures are shown to the user and reported as not handled.
                App.DisplayMessage(exc, "HandleLaunchers");
                return false;
            }
        }


        /// <summary>
        /// Answers a DataTransferManager data request by attaching the last encoded movie as a
        /// storage item, with fixed title and description properties.
        /// </summary>
        async void ShareStorageItemsHandler(DataTransferManager sender, DataRequestedEventArgs e)
        {
            try
            {
                DataPackage requestData = e.Request.Data;
                requestData.Properties.Title = "MovieMaker";
                requestData.Properties.Description = "MovieMaker";
                // The deferral keeps the request open while the file is loaded asynchronously.
                var deferral = e.Request.GetDeferral();
                try
                {
                    StorageFile storageFile = null;
                    try
                    {
                        // If this lookup fails, the package is left without storage items and the
                        // error is displayed.
                        storageFile = await StorageFile.GetFileFromPathAsync(App.LastEncodedMoviePath);
                        List<IStorageItem> storageItems = new List<IStorageItem>();
                        storageItems.Add(storageFile);
                        requestData.SetStorageItems(storageItems);
                    }
                    catch(Exception exc)
                    {
                        App.DisplayMessage(exc, "ShareStorageItemsHandler(1)");
                    }
                    finally
                    {
                        // Completed in finally, so the request is released whether or not the file
                        // was attached.
                        deferral.Complete();
                    }
                }
                catch(Exception exc)
                {
                    App.DisplayMessage(exc, "ShareStorageItemsHandler");
                }
            }
            catch(Exception exc)
            {
                App.DisplayMessage(exc, "ShareStorageItemsHandler");
            }
        }

        /// <summary>
        /// Registration is skipped when roaming settings already hold "1" or no network is
        /// available. It sends whether the TimeUnlock product was bought to Add2AppSold.
        /// </summary>
        async Task AzureRegister()
        {
            // Read from roaming settings
            if(ApplicationData.Current.RoamingSettings.Values.ContainsKey("registered")) // app_1.11
            {
                var sregistered = ApplicationData.Current.RoamingSettings.Values["registered"].ToString();
                // Any stored value other than "1" lets registration be tried again.
                if(sregistered == "1")
                    return;
            }
            if(NetworkInterface.GetIsNetworkAvailable() == false)
                return;

            try
            {
                var azureHelper = new AzureHelper();
                var registered = await azureHelper.Add2AppSold(App.IAP.IsBuyed(global::Ralrevia.IAPTools.IAPHelper.ProductId.TimeUnlock)); // app_1.11

                // "1" is stored only when Add2AppSold returns true. A false result or a swallowed
                // exception leaves the setting unchanged, so the next call tries again.
                if(registered) // App_1.11
                    ApplicationData.Current.RoamingSettings.Values["registered"] = "1"; // New device or register call succeeded
            }
            catch(Exception)
            {
            }
        }
    }
}
