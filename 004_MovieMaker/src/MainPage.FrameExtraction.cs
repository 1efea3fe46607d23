/*
 * Works on the clip shown in the page's player: it rotates it into a new temporary file, renders
 * an image at reduced opacity into a JPEG stream, and pulls a still frame at the player's position
 * into the image editor. While a frame is extracted, the player and command bar are dimmed and
 * disabled, then restored whether extraction succeeds or fails. The frame is then saved to a
 * uniquely named temporary JPEG kept in currentImageFile before the editor opens. Rotation and
 * extraction report errors through App.DisplayMessage, while the faded-image helper returns null
 * instead.
 */
using MovieMaker.Common;
using System;
using System.Threading.Tasks;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using VideoEffects;
using Windows.UI.Xaml.Media.Imaging;
using Microsoft.WindowsAzure.MobileServices;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Popups;
using MovieMaker.Models;
using Windows.UI.Xaml.Input;
using Windows.Storage.AccessCache;
using Windows.Foundation;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Artistic;
using Lumia.Imaging;
using Windows.Storage.Streams;
using Color = Windows.UI.Color;
using Windows.Storage.Search;
using System.Linq.Expressions;
using Windows.UI.Xaml.Media.Animation;
using YouTubeEngine;
using Windows.Foundation.Collections;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.Media.Playback;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Shapes;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.UI.Text;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private async Task Rotate_Click()
        {
            try
            {
                // A new GUID name gives each rotation its own output file, so ReplaceExisting only
                // matters on a name collision.
                StorageFile file = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".mp4", CreationCollisionOption.ReplaceExisting);

                MediaClip rotatedClip = await movieMaker.RotateClip(currentClip, file, false);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "RotateClip");
            }
        }

        /// <summary>
        /// Builds an off-screen Image of the given size at opacity 0.2 and captures it as JPEG; any
        /// exception yields null, so callers must check the result.
        /// </summary>
        private async Task<InMemoryRandomAccessStream> CreateFadedImageStreamAsync(IRandomAccessStream imageStream, int width, int height)
        {
            try
            {
                Windows.UI.Xaml.Controls.Image image = new Windows.UI.Xaml.Controls.Image();
                // Stretch.None draws the picture at its natural size, so a larger image is clipped
                // to width by height and a smaller one does not fill it.
                image.Stretch = Stretch.None;
                image.Width = width;
                image.Height = height;
                image.Source = imageStream.ToImageSource();
                image.Opacity = 0.2;
                image.Visibility = Visibility.Visible;
                // Runs a layout pass so the element has its size before it is captured.
                image.UpdateLayout();

                InMemoryRandomAccessStream stream = await image.CaptureToStreamAsync(BitmapEncoder.JpegEncoderId);

                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task ExtractFrame()
        {
            try
            {
                StatusBar.ProgressIndicator.Text = "Extracting video frame...";
                StatusBar.ProgressIndicator.ProgressValue = 0;
                await StatusBar.ShowAsync();
                await StatusBar.ProgressIndicator.ShowAsync();

                // Input is blocked during extraction so no other command or interaction with the
                // player can start meanwhile.
                this.commandBar.IsEnabled = false;

                this.PanelMovieplayer.Opacity = 0.3;
                this.PanelMovieplayer.IsHitTestVisible = false;

                // The frame is taken at the player's current position.
                ImageStream outputStream = await movieMaker.ExtractSingleClipFrame(mediaPlayer.Position, 0, 0);

                var buffer = await outputStream.ToBuffer();

                // The UI is restored here on success; if extraction throws, the catch below hides
                // the progress indicator, re-enables the command bar and undims the player.
                await StatusBar.ProgressIndicator.HideAsync();
                await StatusBar.HideAsync();

                this.commandBar.IsEnabled = true;

                this.PanelMovieplayer.Opacity = 1;
                this.PanelMovieplayer.IsHitTestVisible = true;

                // currentImageFile is page state that the editor opened below works on.
                currentImageFile = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid().ToString() + ".jpg", CreationCollisionOption.ReplaceExisting);

                var stream = await ImageManipulator.SaveBitmapAsync(buffer.ToStream(), currentImageFile, null);

                // The extracted frame enters the editor as a Still_Frame item with duration 1.
                await ShowImageEditor(currentImageFile, duration: 1, editType: ToolBarItemEnum.Still_Frame);
            }
            catch (Exception ex)
            {
                // If the failure comes after the UI was already restored, such as while saving or
                // opening the editor, these restore steps run a second time.
                await StatusBar.ProgressIndicator.HideAsync();
                await StatusBar.HideAsync();

                this.commandBar.IsEnabled = true;

                this.PanelMovieplayer.Opacity = 1;
                this.PanelMovieplayer.IsHitTestVisible = true;

                App.DisplayMessage(ex, "ExtractFrame");
            }
        }     
    }
}
