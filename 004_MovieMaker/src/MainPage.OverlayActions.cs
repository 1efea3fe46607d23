/*
 * Routes taps on the page's overlay menu list to editing, import, navigation, upload and export
 * actions. Playback is paused and its position is stored in App.currentPosition before the
 * selected OverlayButton is read and switched on by its Key. Most editing and export branches
 * first check movieMaker for an empty movie or too few clips, and show a message instead of
 * acting. Upload branches set App.FlagU2IG or App.FlagU2YT before awaiting EncodeToDisk(true). Any
 * exception is caught at the end and reported through App.DisplayMessage with the handler's name.
 */
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Microsoft.WindowsAzure.MobileServices;
using MovieMaker.Models;
using MovieMaker.Pages;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.Background;
using Windows.ApplicationModel.DataTransfer;
using Windows.Devices.Power;
using Windows.Foundation;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;
using Windows.Networking.BackgroundTransfer;
using Windows.Networking.Connectivity;
using Windows.Phone.UI.Input;
using Windows.Security.Cryptography;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.System;
namespace MovieMaker
{
  public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
  {
    /// <summary>
    /// Because this is an async void event handler, nothing awaits it, so the whole body sits
    /// inside one try whose catch shows the error.
    /// </summary>
    private async void OverlayButtons_Tapped(object sender, TappedRoutedEventArgs e)
    {
      try
      {
        // Playback is paused before any dialog or navigation can open, so the movie does not keep
        // playing behind them.
        if (mediaPlayer.CurrentState == MediaElementState.Playing)
        { PauseMedia(); }
        // Save player position
        App.currentPosition = mediaPlayer.Position;

        // The direct cast throws if the sender is not a ListBox, and the outer catch handles that.
        // A null sender casts to null and returns through the check below.
        var dataSender = (ListBox)sender;
        // With no items or no selection, the tap is ignored without a message.
        if (dataSender == null || dataSender.Items.Count == 0 || dataSender.SelectedItem == null)
        { return; }
        else
        {
          var selectedAppBarMenu = (OverlayButton)dataSender.SelectedItem;

          switch (selectedAppBarMenu.Key)
          {
            // A single clip counts as nothing to mute, and so does an audio-only movie. Only the
            // dialog's primary button lets MuteAllClips run.
            case OverlayButtonEnum.muteAllClips:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }
              if (movieMaker.Clips.Count <= 1 || movieMaker.IsAudioOnly)
              {
                await App.DisplayMessage("There are no clips to mute, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              var okToMuteAllClips = await App.OkCancelDialog("Mute all clips ?", "Mute clips");

              if (okToMuteAllClips != ContentDialogResult.Primary)
              {
                break;
              }
              movieMaker.MuteAllClips();
              await App.DisplayMessage("All clips muted.", string.Empty, "ok");

              break;

            case OverlayButtonEnum.changeAllImageDurations:
              // At least two clips are needed, and at least one of them must be an image.
              if (movieMaker.IsEmpty || movieMaker.Clips.Count <= 1 || movieMaker.Clips.FirstOrDefault(x => x.MediaType() == MediaTypeEnum.Image) == null)
              {
                await App.DisplayMessage("There are no pictures on the movie.", string.Empty, "ok");
                break;
              }

              // The input box starts with the first image's trimmed duration, rounded to two
              // decimals. For example, 3.456 s shows as "3.46". The 2.0 is used only when no image
              // clip is found.
              var selectedImageDuration = 2.0;
              var selectedClip = movieMaker.Clips.FirstOrDefault(x => x.MediaType() == MediaTypeEnum.Image);

              if (selectedClip != null)
              {
                selectedImageDuration = selectedClip.TrimmedDuration.TotalSeconds;
              }

              var duration = await App.InputBox("Modify the duration of all images to (sec): ", Math.Round(selectedImageDuration, 2).ToString(), InputScopeNameValue.Number);

              // Commas become dots and the text is parsed with the invariant culture, so "1,5"
              // gives 1.5 seconds. Empty, unparsable, zero or negative input leaves every duration
              // unchanged.
              if (double.TryParse(duration.Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out selectedImageDuration) && selectedImageDuration > 0)
              {
                await movieMaker.ChangeAllImageDuration(TimeSpan.FromSeconds(selectedImageDuration));
              }
              // An undo step is recorded whether or not the durations changed.
              await AddUndo();

              break;

            case OverlayButtonEnum.mergeAllClips:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video or an image cl.", string.Empty, "ok");
                break;
              }
              if (movieMaker.Clips.Count <= 1 || movieMaker.IsAudioOnly)
              {
                await App.DisplayMessage("There are no clips to merge.", string.Empty, "ok");
                break;
              }
              var okToMergeClips = await App.OkCancelDialog("Merge all video clips into one single trk ?", "Merge clips");

              if (okToMergeClips != ContentDialogResult.Primary)
              {
                break;
              }
              else
              {
                // The merge writes into a new .mp4 in the movie's temporary folder. The file has a
                // GUID name, and GenerateUniqueName resolves any collision.
                var generatedFile = await movieMaker.TemporaryFolder.CreateFileAsync((Guid.NewGuid()).ToString() + ".mp4", CreationCollisionOption.GenerateUniqueName);
                await MergeAllVideoClips(generatedFile);
              }
              break;

            case OverlayButtonEnum.addClipFromPhone:
              BrowseForNewClip();
              break;

            case OverlayButtonEnum.addClip:
              // Both addClip and addTrack mark the tap handled and hand the selected button to
              // UpdateOverlayButtons, which redraws the overlay for that choice.
              e.Handled = true;
              UpdateOverlayButtons(selectedAppBarMenu);
              break;

            case OverlayButtonEnum.addTrackFromPhone:
              BrowseForNewTrack();
              break;

            case OverlayButtonEnum.addTrack:
              e.Handled = true;
              UpdateOverlayButtons(selectedAppBarMenu);
              break;

            // Voice note and title do not open a dialog here. They only show their panels, and the
            // tap is marked handled.
            case OverlayButtonEnum.voiceNote:
              e.Handled = true;
              ShowVoiceRecorderPanel();
              break;

            case OverlayButtonEnum.addTitle:
              e.Handled = true;
              ShowTitlePanel();
              break;

            case OverlayButtonEnum.videoCamera:
              ShowCameraUI();
              break;

            case OverlayButtonEnum.YouTubeDownloadVideo:
              // Network availability is checked only for this video download. The track download
              // below opens the same page, passing true as its parameter, without that check.
              if (NetworkInterface.GetIsNetworkAvailable())
                await App.SecureNavigate(typeof(DownloadVideoPage), null);
              else
              {
                await App.DisplayMessage("Please check your internet connection and retry.", string.Empty, "ok");
                break;
              }
              break;

            // The three library entries just navigate to their pages with no parameter and no
            // checks.
            case OverlayButtonEnum.TrackLibrary:
              await App.SecureNavigate(typeof(TrackLibraryPage), null);
              break;

            case OverlayButtonEnum.AudioSoundLibrary:
              await App.SecureNavigate(typeof(SoundsPage), null);
              break;

            case OverlayButtonEnum.ExclusiveTrackLibrary:
              await App.SecureNavigate(typeof(SoundTracksPage), null);
              break;

            case OverlayButtonEnum.YouTubeDownloadTrack:
              await App.SecureNavigate(typeof(DownloadVideoPage), true);
              break;

            #region Instagram preparation for upload
            // Instagram upload needs a non-empty movie and an available network before
            // PrepareUploadToInstagram runs.
            case OverlayButtonEnum.InstagramUpload:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }
              if (NetworkInterface.GetIsNetworkAvailable() == false)
              {
                await App.DisplayMessage("Please check your internet connection and retry.", string.Empty, "ok");

                break;
              }

              // A false result from the preparation step stops the upload before any encoding
              // starts.
              var shouldProceedWithUpload2IG = await PrepareUploadToInstagram();
              if (shouldProceedWithUpload2IG == false)
                break;

              // The Instagram flag is set before encoding starts.
              App.FlagU2IG = true;
              await EncodeToDisk(true);

              break;
            #endregion

            #region YouTube preparation for upload
            // YouTube upload follows the same order as Instagram: empty check, network check,
            // preparation, then flag and encode. The empty-movie check appears twice.
            case OverlayButtonEnum.YouTubeUpload:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }
              if (NetworkInterface.GetIsNetworkAvailable() == false)
              {
                await App.DisplayMessage("Please check your internet connection and retry.", string.Empty, "ok");

                break;
              }
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              var shouldProceedWithUpload2YT = await PrepareUploadToYouTube();
              if (shouldProceedWithUpload2YT == false)
                break;

              // The plugin notice is shown once. After that, the "OldYTUWarningShowed" key in
              // roaming settings suppresses it on later uploads.
              if (roamingSettings.Values.ContainsKey("OldYTUWarningShowed") == false)
              {
                await App.DisplayMessage("You can now upload your video to YouTube without leaving Movie Maker,"
                  + " thanks to the super fast new embedded plugin !!\r\n\r\nFor 'Upload to YouTube' owners:\r\n"
                  + " it's still available! Just tap the 'share' button and select the app from the list.", "NEW PLUGIN", "ok");
                roamingSettings.Values["OldYTUWarningShowed"] = "1";
              }

              // The YouTube flag is set before encoding starts.
              App.FlagU2YT = true;
              await EncodeToDisk(true);

              break;
            #endregion

            // Saving a project, grabbing the MP3 and running the console each need a non-empty
            // movie, and nothing more is checked here.
            case OverlayButtonEnum.saveProject:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }
              await SaveProject();

              break;

            case OverlayButtonEnum.grabMp3:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              await ExtractMp3();

              break;

            case OverlayButtonEnum.MMConsole:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              await RunConsole();

              break;

            // Plain export calls EncodeToDisk with false. The upload and share paths pass true.
            case OverlayButtonEnum.encodeVideo:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              await EncodeToDisk(false);

              break;

            case OverlayButtonEnum.share:
              if (movieMaker.IsEmpty)
              {
                await App.DisplayMessage("Empty movie, please tap the '+ add media' button to add a video.", string.Empty, "ok");
                break;
              }

              // Sharing needs an encoded movie first. With no recorded path, the movie is encoded
              // with true and the share UI is not opened in this call.
              if (string.IsNullOrEmpty(App.LastEncodedMoviePath))
              {
                await EncodeToDisk(true);
              }
              else
              {
                // ShowShareUI raises the DataRequested event for the current view, and the shared
                // content is supplied there.
                DataTransferManager.ShowShareUI();
              }
              break;
          }
        }
      }
      catch (Exception ex) { App.DisplayMessage(ex, "OverlayButtons_Tapped"); }
    }
  }
}
