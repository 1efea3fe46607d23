/*
 * Saves the current still frame to the Pictures library and starts movie encoding. On save, a
 * still frame is read into a buffer and, if a filter is chosen, filtered at a size from
 * GetOptimalImageSize. That size is capped by the composition's default encoding profile, or by
 * 1280x720 on low-RAM devices. EncodeToDisk clears the last encoded path and pauses playback. It
 * then warns on an empty movie, extracts MP3 for audio-only movies, or opens the encoder page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.Store;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using MovieMaker.Models;
using MovieMaker.Pages;
using VideoEffects;
using MediaElement = Windows.UI.Xaml.Controls.MediaElement;
using DataTemplate = Windows.UI.Xaml.DataTemplate;
using ListBox = Windows.UI.Xaml.Controls.ListBox;
using MediaPlayer = Windows.Media.Playback.MediaPlayer;
using Panel = Windows.UI.Xaml.Controls.Panel;
using Size = Windows.Foundation.Size;
using Clipboard = Windows.ApplicationModel.DataTransfer.Clipboard;

namespace MovieMaker
{
    /// <summary>
    /// Main page.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {


        private async void AppBarButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the still-frame tool saves here; any other tool falls through to the
                // overlay button update.
                if (currentToolboxItem == ToolBarItemEnum.Still_Frame)
                {
                    var imageBuffer = await currentImageFile.ToBuffer();
                    if (currentFilter != LumiaFilters.None)
                    {
                        // The filter is applied at a downscaled size; if sizing fails, the size
                        // passed is (0,0).
                        var sizeInfo = await GetOptimalImageSize(imageBuffer);
                        imageBuffer = await filterEngine.ApplyFilter(imageBuffer, sizeInfo, currentFilter.ToString());
                    }
                    // A GUID name keeps the source extension, so each save makes a new file.
                    // currentImageFile then points at the saved copy, so later work starts from
                    // the filtered result.
                    currentImageFile = await KnownFolders.PicturesLibrary.CreateFileAsync(Guid.NewGuid() + Path.GetExtension(currentImageFile.Name),
                        CreationCollisionOption.ReplaceExisting);
                    await ImageManipulator.SaveBitmapAsync(imageBuffer.ToStream(), currentImageFile);
                    await App.DisplayMessage("Frame saved to Pictures gallery.");
                    return;
                }
                UpdateOverlayButtons(sender);

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSave_Click");
            }

        }

        /// <summary>
        /// Scales the image to fit the bound while keeping its aspect ratio; the arithmetic is in
        /// doubles, so it does not truncate.
        /// </summary>
        private async Task<Size> GetOptimalImageSize(IBuffer buffer)
        {
            try
            {
                var bmp = new BitmapImage();
                await bmp.SetSourceAsync(buffer.ToStream());
                if (bmp == null)
                    return new Size();
                var optimalImageSize = new Size(bmp.PixelWidth, bmp.PixelHeight);
                // On normal devices the bound is the width and height of the composition's default
                // encoding profile.
                if (!Utils.IsLowRamDevice())
                {

                    var profile = movieMaker.GetComposition().CreateDefaultEncodingProfile();
                    var props = profile.Video;
                    // The width cap applies only to landscape images; taller or narrower images
                    // are bounded by height in the else-if branch.
                    if (bmp.PixelWidth > props.Width && bmp.PixelWidth > bmp.PixelHeight)
                    {
                        optimalImageSize.Width = props.Width;
                        optimalImageSize.Height = optimalImageSize.Width * bmp.PixelHeight / bmp.PixelWidth;
                    }
                    else if (bmp.PixelHeight > props.Height)
                    {
                        optimalImageSize.Height = props.Height;
                        optimalImageSize.Width = optimalImageSize.Height * bmp.PixelWidth / bmp.PixelHeight;
                    }
                }
                else
                {
                    // Low-RAM example: 4000x3000 exceeds 1280 and is landscape, so it becomes 1280
                    // by 1280*3000/4000 = 960.
                    if (bmp.PixelWidth > 1280 && bmp.PixelWidth > bmp.PixelHeight)
                    {
                        optimalImageSize.Width = 1280;
                        optimalImageSize.Height = optimalImageSize.Width * bmp.PixelHeight / bmp.PixelWidth;
                    }
                    else if (bmp.PixelHeight > 720)
                    {
                        optimalImageSize.Height = 720;
                        optimalImageSize.Width = optimalImageSize.Height * bmp.PixelWidth / bmp.PixelHeight;
                    }

                }
                return optimalImageSize;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "GetOptimalImageSize");
                // On error the size is (0,0) and the message is shown.
                return new Size();
            }
        }

        private async Task EncodeToDisk(bool skipDialogs = false)
        {
            try
            {
                // Cleared first, so a path from an earlier encode is not left behind when this run
                // stops at the empty-movie message or fails.
                App.LastEncodedMoviePath=string.Empty;
				if (mediaPlayer.CurrentState == MediaElementState.Playing)
				    PauseMedia();
                // The checks run in order: no clips shows a message, audio-only extracts MP3, and
                // anything else opens EncoderPage.
                if (movieMaker.Clips.Count == 0)
                    await
                        App.DisplayMessage(
                            "A Movie must contains almost one track, please tap the '+ add media' button to add a video or an image track.");
                else if (movieMaker.IsAudioOnly)
                    await ExtractMp3();
                else
                    await App.SecureNavigate(typeof(EncoderPage));
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user with the method name as context and are not
                // passed to the caller.
                App.DisplayMessage(e, "EncodeToDisk");
            }
        }

		public AudioEncodingFormat lastAudioEncodingFormat;
        public AudioEncodingQuality lastAudioEncodingQuality;

    }
}
