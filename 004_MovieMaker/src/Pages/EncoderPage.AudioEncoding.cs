/*
 * Renders the current movie's audio to a file in the chosen folder and can show information about
 * the composition. EncodeAudio checks the destination, the content and the purchase state, builds
 * a file name and a MediaEncodingProfile from the audio combo boxes, creates the file and passes
 * both to ExtractMp3. ExtractMp3 locks the page and replaces the clips with one black clip. It
 * renders through the renderOperation field while updating the status bar, and in its finally
 * block it reopens the undo level saved on entry. The play or share dialog appears only after
 * ExtractMp3 returns true.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Ralrevia.IAPTools;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using Windows.Graphics.Display;
using Windows.Media.Transcoding;
using Windows.UI.Xaml.Input;

namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        private async Task EncodeAudio()
        {
            try
            {
                if (selectedFolder == null)
                {
                    await App.DisplayMessage("please select the destination folder");
                }
                else if (App.movieMaker.IsEmpty || (App.movieMaker.BackgroundAudioTracks.Count == 0 && (from x in App.movieMaker.Clips select x.Volume).Sum() == 0))
                {
                    // Reached when the movie is empty, or when there are no background tracks and
                    // the clip volumes sum to 0; an empty Clips list also sums to 0, so it stops
                    // here before the check below.
                    await App.DisplayMessage("All clips are muted, please add a background audio first.");
                }
                else if (App.movieMaker.Clips.Count == 0)
                {
                    await App.DisplayMessage("A Movie must contains almost one track, please tap the '+ add media' button to add a video or an image track.");
                }
                else if (await App.IAP.CanUseIAP(IAPHelper.ProductId.TimeUnlock, 0, 7, true, false))
                {
                    // Moves focus off TextBoxFileName before its text is read; the finally block
                    // does the same on every exit.
                    ButtonBrowseDestinationFolder.Focus(FocusState.Pointer);

                    // Vérif du nom du fichier et création
                    var filename = TextBoxFileName.Text.ToLower();
                    // Removes the substrings mp3, .wav, .wma and .m4a and then every dot, so
                    // "Song.MP3" becomes "song." and then "song", ready for the extension chosen
                    // below.
                    filename = filename.Replace("mp3", "").Replace(".wav", "").Replace(".wma", "").Replace(".m4a", "").Replace(".", "");

                    if (filename.Length == 0)
                        filename = DateTime.Now.ToString("MM_dd_HH_mm_ss");

                    TextBoxFileName.Text = filename;

                    // Mp3
                    var encAudio = "auto";
                    // These defaults apply when IsMp3 is false: encAudio stays "auto", which falls
                    // to the MP3 case of the switch, with Auto quality, two channels and 16 bits.
                    AudioEncodingQuality encQuality = AudioEncodingQuality.Auto;
                    int encNbChannels = 2;
                    int encBit = 16;

                    if (IsMp3)
                    {
                        // Every setting comes from the Tag of the selected ComboBoxItem; a missing
                        // selection or a non-numeric Tag throws and is reported by the catch
                        // below.
                        encAudio = ((ComboBoxAudioFormat.SelectedItem as ComboBoxItem).Tag).ToString();
                        encQuality = (AudioEncodingQuality)(((ComboBoxAudioQuality.SelectedItem as ComboBoxItem).Tag));
                        encNbChannels = int.Parse(((ComboBoxAudioChannels.SelectedItem as ComboBoxItem).Tag).ToString());
                        double encSampleRate = double.Parse(((ComboBoxAudioSampleRate.SelectedItem as ComboBoxItem).Tag).ToString());
                        encBit = int.Parse(((ComboBoxAudioBit4Sample.SelectedItem as ComboBoxItem).Tag).ToString());
                    }

                    MediaEncodingProfile encoder = MediaEncodingProfile.CreateM4a(AudioEncodingQuality.High);

                    // The tag text must equal M4a, Wav or Wma exactly; any other value gives an
                    // MP3 profile and extension.
                    switch (encAudio)
                    {
                        case "M4a":
                            filename += ".m4a";
                            encoder = MediaEncodingProfile.CreateM4a(encQuality);
                            break;

                        case "Wav":
                            filename += ".wav";
                            encoder = MediaEncodingProfile.CreateWav(encQuality);
                            break;

                        case "Wma":
                            filename += ".wma";
                            encoder = MediaEncodingProfile.CreateWma(encQuality);
                            break;

                        default:
                            filename += ".mp3";
                            encoder = MediaEncodingProfile.CreateMp3(encQuality);
                            break;
                    }

                    TextBoxFileName.Text = filename;
                    // The channel count and bit depth are applied after the profile is created, so
                    // they override the values that the CreateM4a, CreateWav, CreateWma or CreateMp3
                    // presets set.
                    encoder.Audio.ChannelCount = (uint)encNbChannels;
                    encoder.Audio.BitsPerSample = (uint)encBit;

                    // ReplaceExisting silently overwrites a file of the same name in the folder.
                    StorageFile destFile = await selectedFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                    // On false, ExtractMp3 has already reported any error, so nothing more is
                    // shown here.
                    if (await ExtractMp3(destFile, encoder))
                    {
                        var textInfos = await Utils.GetAudioInfos(destFile);

                        ContentDialog dialog = new ContentDialog()
                        {
                            Title = "Encoding complete",
                            Content = textInfos,
                            PrimaryButtonText = "Play",
                            SecondaryButtonText = "Share"
                        };

                        ContentDialogResult result = await dialog.ShowAsync();

                        if (result == ContentDialogResult.Primary)
                        {
                            LauncherOptions options = new LauncherOptions();
                            // Lets the user pick the app that opens the file instead of launching
                            // the default handler.
                            options.DisplayApplicationPicker = true;
                            await Windows.System.Launcher.LaunchFileAsync(destFile, options);
                        }
                        else if (result == ContentDialogResult.Secondary)
                        {
                            // MainPage's share handler shares App.LastEncodedMoviePath, so it names the file just written.
                            App.LastEncodedMoviePath = destFile.Path;
                            DataTransferManager.ShowShareUI();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "EncodeAudio");
            }
            finally
            {
                ButtonBrowseDestinationFolder.Focus(FocusState.Pointer);
            }
        }

        private async Task<bool> ExtractMp3(StorageFile destFile, MediaEncodingProfile encoder)
        {
            // Captured before the clips are replaced so the finally block can return the project
            // to this level.
            int saveUndoLevel = App.movieMaker.CurrentUndoLevel;
            try
            {

                if (destFile != null && App.movieMaker.IsEmpty == false)
                {
                    // Desactivation des boutons de l'ui
                    LayoutRoot.Opacity = 0.3;
                    // Turning off hit testing blocks input to the page while rendering; the
                    // finally block turns it back on whatever the outcome.
                    LayoutRoot.IsHitTestVisible = false;
                    AppBarButtonAccept.IsEnabled = false;

                    // Envoi de la progress bar
                    statusBar.ProgressIndicator.ProgressValue = 0;
                    await statusBar.ProgressIndicator.ShowAsync();
                    await statusBar.ShowAsync();

                    // create a black background with the total movie duration and remove all others tracks
                    App.movieMaker.Clips.Insert(0, MediaClip.CreateFromColor(Colors.Black, App.movieMaker.Duration));
                    // The loop deletes from the end down to index 1, so the remaining indices stay
                    // valid and the black clip inserted at index 0 is the only clip left, with the
                    // movie's full Duration.
                    for (var i = App.movieMaker.Clips.Count - 1; i > 0; i--)
                    {
                        App.movieMaker.Clips.RemoveAt(i);
                    }

                    // renderOperation is a field, so the running render is reachable outside this
                    // method; a cancelled render ends in the TaskCanceledException handler.
                    renderOperation = App.movieMaker.GetComposition().RenderToFileAsync(destFile, MediaTrimmingPreference.Precise, encoder);

                    statusBar.ProgressIndicator.Text = "Encoding...";
                    renderOperation.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>(async (info, progress) =>
                    {
                        // The progress handler is not guaranteed to run on the UI thread, so the
                        // status bar is updated through the Dispatcher. Progress 0–100 is mapped
                        // to 50–100 and then to a fraction: 40 becomes 70, which sets
                        // ProgressValue to 0.7.
                        await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => { progress = 50 + (progress / 2); statusBar.ProgressIndicator.ProgressValue = progress / 100; });
                    });



                    TranscodeFailureReason renderResult = await renderOperation;
                    // An exception raised on this result goes to the general catch, and the method
                    // then returns false.
                    renderResult.ThrowIfRenderFailed();

                    await App.HideStatusBar();

                    int mp3Counter = 0;
                    // EncodeCounter is kept in roaming settings as a string; a missing key counts
                    // from 0, and each successful render writes it back increased by one.
                    if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("EncodeCounter"))
                    {
                        mp3Counter = int.Parse(ApplicationData.Current.RoamingSettings.Values["EncodeCounter"].ToString());
                    }
                    ApplicationData.Current.RoamingSettings.Values["EncodeCounter"] = (mp3Counter + 1).ToString();


                    // restauration de l'ui
                    await Task.Delay(2000);
                    // The finally block still runs after this return, restoring the page and the
                    // undo level before the caller opens its dialog.
                    AppBarButtonAccept.IsEnabled = true;
                    return true;

                }

            }
            catch (TaskCanceledException)
            {
                LayoutRoot.Opacity = 1;
                LayoutRoot.IsHitTestVisible = true;
                AppBarButtonAccept.IsEnabled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ExtractMp3");
            }
            finally
            {
                App.HideStatusBar();

                LayoutRoot.Opacity = 1;
                LayoutRoot.IsHitTestVisible = true;
                AppBarButtonAccept.IsEnabled = true;
                // OpenUndo is called with the level saved on entry on success, failure and
                // cancellation alike, pairing with the clip replacement above.
                App.movieMaker.OpenUndo(saveUndoLevel, true);
            }

            // Reached after an exception or a cancellation, or when destFile is null or the movie
            // is empty, in which case nothing was rendered.
            return false;
        }



        /// <summary>
        /// As an async void handler it must catch its own exceptions; it shows the composition's
        /// video information in a message.
        /// </summary>
        private async void AppBarVideoInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var textInfo = Utils.GetVideoInfos(App.movieMaker.GetComposition());
                await App.DisplayMessage(textInfo, "File Info");
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarVideoInfo_Click");
            }
        }
    }
}
