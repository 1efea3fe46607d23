/*
 * Turns the movie composition held in App.movieMaker into an MP4 in the folder the user picked,
 * with settings taken from the page's combo boxes, slider and file name box. EncodeVideo first
 * checks for a folder, at least one clip and either an upload flag or a passing in-app purchase
 * check. It then builds an encoding profile and hands it, with the destination and a temporary
 * file, to RenderFile or SaveMediaToDiskSquared. On success it records the output path and either
 * opens an upload page or shows a Play/Share dialog.
 */
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Transforms;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;


namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page 
    {
        private async Task EncodeVideo()
        {
            try
            {
                // Each guard returns before any file is created, so a failed check leaves the
                // destination folder untouched.
                if (selectedFolder == null)
                {
                    await App.DisplayMessage("please select the destination folder", "", "ok");
                    return;
                }
                if (App.movieMaker.Clips.Count == 0)
                {
                    await App.DisplayMessage("A movie must contains almost one clip, please tap the '+ add media' button to add a video or an image.", "", "ok");
                    return; //no clip...
                }
                // When either upload flag is set, the purchase check is skipped; only the YouTube
                // flag adds a duration rule.
                if (App.FlagU2YT || App.FlagU2IG)
                {
                    if (App.FlagU2YT && App.movieMaker.Duration < TimeSpan.FromSeconds(3))
                    {
                        await App.DisplayMessage("Min video length for YouTube is 3 seconds, just add a title, an image or a new video.", "", "ok");
                        return;
                    }
                }
                else
                {
                    // Plain saves to disk must pass this purchase check; a false result ends the
                    // method with no further message from here.
                    if (!await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.TimeUnlock, 0, 7, true, false))
                    {
                        return;
                    }
                    
                }
                // Focus is moved onto the browse button before the file name box is read; the
                // finally block does the same on every exit path.
                ButtonBrowseDestinationFolder.Focus(Windows.UI.Xaml.FocusState.Pointer);
                //composition editing
                var fileName = TextBoxFileName.Text;
                // The extension test ignores case, so "clip.MP4" is kept as is and "clip" becomes
                // "clip.mp4".
                if (!fileName.ToLower().EndsWith(".mp4"))
                    fileName = fileName + ".mp4";
                // A length of 4 can only mean the box held nothing but the extension, e.g. ""
                // becomes ".mp4", which is replaced by a name built from the current time as
                // MM_dd_HH_mm_ss.mp4.
                if (fileName.Length ==  4)
                    fileName = DateTime.Now.ToString("MM_dd_HH_mm_ss") + ".mp4";

                TextBoxFileName.Text = fileName;
                // The quality item's Tag must be a string naming a MediaTrimmingPreference member,
                // and the rate item's Tag a string of digits; a bad value throws and lands in the
                // catch below.
                var trimmingPreference = (MediaTrimmingPreference)Enum.Parse(typeof(MediaTrimmingPreference), (ComboBoxQuality.SelectedItem as ComboBoxItem).Tag.ToString());
                var path = TextBoxDestinationFolder.Text;
                var srcBitRate = int.Parse((ComboBoxRate.SelectedItem as ComboBoxItem).Tag.ToString());
                var fps = (int)SliderFps.Value;
                var encodingQuality = VideoEncodingQuality.Auto;
                var squareSize = 640;
                bool customized = App.FlagU2IG;

                bool isUhd4K = false;
                bool isQhd = false;
                // This Tag is unboxed straight to int, so the format items must carry boxed int
                // tags, unlike the string tags above.
                var formatTag = (int)(ComboBoxFormat.SelectedItem as ComboBoxItem).Tag;
                // Square formats keep the composition's default profile (customized stays true)
                // and only record the side length used later by SaveMediaToDiskSquared.
                if (formatTag == (int)QualitySq612x612)
                {
                    customized = true;//instagram resolution  612x612
                    squareSize = 612;
                    encodingQuality = VideoEncodingQuality.HD720p;
                }
                else if (formatTag == (int)QualitySq640x640)
                {
                    customized = true;//instagram resolution 640x640
                    squareSize = 640;
                    encodingQuality = VideoEncodingQuality.HD720p;
                }
                else if (formatTag == (int)QualitySq720x720)
                {
                    customized = true;//instagram resolution 720x720
                    squareSize = 720;
                    encodingQuality = VideoEncodingQuality.HD720p;
                }
                else if (formatTag == (int)QualitySq800x800)
                {
                    customized = true;//instagram resolution 800x800
                    squareSize = 800;
                    encodingQuality = VideoEncodingQuality.HD720p;
                }
                else if (formatTag == (int)QualitySq1080x1080)
                {
                    customized = true;//instagram resolution 1080x1080
                    squareSize = 1080;
                    encodingQuality = VideoEncodingQuality.HD720p;
                }
                else if (formatTag == (int)QualityUhd4K)
                {
                    isUhd4K = true;
                    encodingQuality = VideoEncodingQuality.HD1080p;
                }
                else if (formatTag == (int)QualityQhd)
                {
                    isQhd = true;
                    encodingQuality = VideoEncodingQuality.HD1080p;
                }
                else
                {
                    // Any other tag is taken as a VideoEncodingQuality value as it stands.
                    encodingQuality = (VideoEncodingQuality)formatTag;
                }

                var prof = App.movieMaker.GetComposition().CreateDefaultEncodingProfile();

                // With the cloud flag set or Auto quality, the UI frame rate and bitrate are never
                // applied; the profile stays the composition default.
                if (!App.FlagU2IG && encodingQuality != VideoEncodingQuality.Auto)
                {
                    if (!customized)
                    {
                        // Only non-square formats get a fresh MP4 profile; UHD and QHD start from
                        // the 1080p profile and have their size overwritten below.
                        prof = MediaEncodingProfile.CreateMp4(encodingQuality);
                    }
                    // The slider value becomes a whole-number rate, e.g. 30 gives 30/1.
                    prof.Video.FrameRate.Numerator = (uint)fps;
                    prof.Video.FrameRate.Denominator = 1;
                    prof.Video.Bitrate = (uint)srcBitRate;
                    if (isUhd4K)
                    {
                        prof.Video.Width = 3840;//UHD-4K resolution 
                        prof.Video.Height = 2160;
                    }
                    else if (isQhd)
                    {
                        prof.Video.Width = 2048;//QHD-2K resolution 
                        prof.Video.Height = 1440;
                    }

                }

                // ReplaceExisting means an existing file of the same name in the chosen folder is
                // overwritten.
                var dstFile = await selectedFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                var srcFile = dstFile;
                // A GUID name in the app's temporary folder gives each run its own scratch file.
                var tmpFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4", CreationCollisionOption.GenerateUniqueName);
                if (!customized)
                {
                    // A null profile tells RenderFile to use the default it chooses, not a
                    // 1080p or 720p one.
                    if (encodingQuality == VideoEncodingQuality.Auto)
                        prof = null;
                    if (await RenderFile(srcFile, tmpFile, prof, trimmingPreference) == false)
                        return;
                }
                else if (!App.FlagU2IG)
                {
                    if (await SaveMediaToDiskSquared(srcFile, tmpFile, prof, squareSize, trimmingPreference) == false)
                        return;
                }
                else
                {
                    //resize dimesions
                    squareSize = 640;//force 640x640
                    // For cloud uploads the audio is held to at most mono, 16-bit and 44100 Hz,
                    // whatever the default profile proposed.
                    if (prof.Audio.ChannelCount > 1)
                        prof.Audio.ChannelCount = 1;
                    if (prof.Audio.BitsPerSample > 16)
                        prof.Audio.BitsPerSample = 16;
                    if (prof.Audio.SampleRate > 44100)
                        prof.Audio.SampleRate = 44100;
                    if (trimmingPreference == MediaTrimmingPreference.Precise)
                    {
                        // Precise trimming allows up to 3 Mbps; any other preference is held to
                        // 1.5 Mbps below.
                        if (prof.Video.Bitrate > 3000000)
                            prof.Video.Bitrate = 3000000;
                        // The rate test uses integer division, so 30000/1001 gives 29, which is
                        // above 25 and is replaced by 25/1.
                        if (prof.Video.FrameRate.Numerator / prof.Video.FrameRate.Denominator > 25)
                        {
                            prof.Video.FrameRate.Numerator = 25;
                            prof.Video.FrameRate.Denominator = 1;
                        }
                    }
                    else
                    {
                        if (prof.Video.Bitrate > 1500000)
                            prof.Video.Bitrate = 1500000;
                    }
                    // In this branch squareSize is always 640, so the chosen square size is
                    // ignored for cloud uploads.
                    if (encodingQuality == VideoEncodingQuality.Auto)
                    {
                        //instagram resolution 640x640
                        prof.Video.Width = (uint)squareSize;
                        prof.Video.Height = (uint)squareSize;
                        // For Auto quality the 640x640 size is set on the profile itself;
                        // otherwise SaveMediaToDiskSquared receives the size as a separate
                        // argument.
                        if (await RenderFile(srcFile, tmpFile, prof, trimmingPreference) == false)
                            return;
                    }
                    else
                    {
                        if (await SaveMediaToDiskSquared(srcFile, tmpFile, prof, squareSize, trimmingPreference) == false)
                            return;
                      
                    }
                }
                // The output path is kept both in memory and in roaming settings under
                // "LastEncodedMoviePath", so it outlives this session.
                App.LastEncodedMoviePath = srcFile.Path;
                ApplicationData.Current.RoamingSettings.Values["LastEncodedMoviePath"] = srcFile.Path;
                // YouTube is tested first, so with both upload flags set the YouTube page wins.
                if (App.FlagU2YT)
                    await App.SecureNavigate(typeof(Plugins.Uploader.YU), null);//upload to youtube
                else if (App.FlagU2IG)
                    await App.SecureNavigate(typeof(Plugins.Uploader.U), null);//upload to cloud
                else
                {
                    //MetaData movie infos
                    string info = await Utils.GetVideoInfos(srcFile);

                    // The dialog body is the metadata text returned by Utils.GetVideoInfos for the
                    // new file.
                    ContentDialog contentDialog = new ContentDialog();
                    contentDialog.Title = "Encoding complete";
                    contentDialog.Content = info;

                    contentDialog.PrimaryButtonText = "Play";
                    contentDialog.SecondaryButtonText = "Share";

                    var dialogResult = await contentDialog.ShowAsync();

                    if (dialogResult == ContentDialogResult.Primary)
                    {
                        // DisplayApplicationPicker makes the system ask which app should play the
                        // file instead of opening the default one.
                        var launcherOptions = new Windows.System.LauncherOptions();
                        launcherOptions.DisplayApplicationPicker = true;
                        await Windows.System.Launcher.LaunchFileAsync(srcFile, launcherOptions);
                    }
                    else if (dialogResult == ContentDialogResult.Secondary)
                    {
                        // Share only opens the system share pane; closing the dialog with neither
                        // button does nothing more.
                        DataTransferManager.ShowShareUI();
                    }

                }
            }
            catch (Exception exp)
            {
                // Any exception from the checks, parsing, file creation or rendering is reported
                // with the method name as context.
                App.DisplayMessage(exp, "EncodeVideo");
            }
            finally
            {
                ButtonBrowseDestinationFolder.Focus(Windows.UI.Xaml.FocusState.Pointer);
            }
        }

    }
}
