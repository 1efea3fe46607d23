/*
 * Builds the frames needed to preview a transition at the player's current position.
 * PrepareForTransition shows the loading panel, disables OK and discards earlier frames and clips.
 * It then calls GetTransitionFrames only when the position lies more than 250 ms inside the media.
 * GetTransitionFrames picks the clips on either side of the position and samples the tail of the
 * first and the head of the second. CaptureToStreamAsync separately encodes a rendered XAML
 * element into a stream, and the click handlers navigate or launch a link, reporting failures
 * through App.DisplayMessage.
 */
using System;
using System.Linq;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using VideoEffects;
using Ralrevia.Base;
using MovieMaker.Pages;
using Windows.Storage.Provider;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.UI.StartScreen;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.System;
using Windows.Devices.Geolocation;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Input;
using Windows.UI.ViewManagement;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private static async Task<RenderTargetBitmap> CaptureToStreamAsync(FrameworkElement uielement, IRandomAccessStream stream, Guid encoderId)
        {
            try
            {
                // Renders the element at its current layout size; the pixels come back as BGRA8,
                // matching the format given to the encoder below.
                var renderTargetBitmap = new RenderTargetBitmap();
                await renderTargetBitmap.RenderAsync(uielement);

                var pixels = await renderTargetBitmap.GetPixelsAsync();
                var logicalDpi = DisplayInformation.GetForCurrentView().LogicalDpi;

                var encoder = await BitmapEncoder.CreateAsync(encoderId, stream);
                // Alpha is ignored, so the encoded image is opaque, and the logical DPI of the
                // current view is written as both horizontal and vertical resolution.
                encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore, (uint)renderTargetBitmap.PixelWidth, (uint)renderTargetBitmap.PixelHeight, logicalDpi, logicalDpi, pixels.ToArray());
                // The encoded image reaches the stream only after this flush completes.
                await encoder.FlushAsync();

                // The bitmap is returned as well, so a caller can reuse the render; on any failure
                // the error is shown and null is returned instead.
                return renderTargetBitmap;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "CaptureToStreamAsync");
            }

            return null;
        }

        private async Task<bool> PrepareForTransition(int duration)
        {
            try
            {
                samplerIsElaborating = true;
                MainLoadingPanel.Visibility = Visibility.Visible;
                MainLoadingPercentage.Text = string.Empty;
                MainLoadingPercentage.Visibility = Visibility.Visible;
                MainLoadingText.Visibility = Visibility.Collapsed;
                AppBarButtonOk.IsEnabled = false;

                // A non-positive length falls back to one second, so a duration of 0 samples 1000
                // ms from each clip.
                if (duration <= 0)
                    duration = 1000;

                // Lists are emptied and then dropped, so if sampling fails the frame fields stay
                // null rather than holding stale frames.
                if (clip1Frames != null)
                    clip1Frames.Clear();
                if (clip2Frames != null)
                    clip2Frames.Clear();

                clip1Frames = null;
                clip2Frames = null;

                transitionClip1 = null;
                transitionClip2 = null;

                var position = mediaPlayer.Position;
                // Example: with a 10 s media, only positions strictly between 0.25 s and 9.75 s
                // sample frames; otherwise false is returned without sampling.
                if (position > TimeSpan.FromMilliseconds(250) && position < mediaPlayer.NaturalDuration - TimeSpan.FromMilliseconds(250))
                {
                    await GetTransitionFrames( position, duration, samplerFps );
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Only this failure path hides the loading panel, clears the flag and re-enables
                // OK.
                App.DisplayMessage(ex, "PrepareForTransition");
                samplerIsElaborating = false;
                MainLoadingPanel.Visibility = Visibility.Collapsed;
                MainLoadingPercentage.Text = string.Empty;
                MainLoadingPercentage.Visibility = Visibility.Collapsed;
                MainLoadingText.Visibility = Visibility.Collapsed;
                AppBarButtonOk.IsEnabled = true;
                return false;
            }
        }
        
        private async Task GetTransitionFrames(TimeSpan position, int duration, int fps)
        {
            try
            {
                // Ordered by start, then the last clip whose end is strictly before the position.
                // Example: clips A 0–4 s and B 4–9 s with position 5 s gives A.
                transitionClip1 =
                    movieMaker.Clips
                .OrderBy( x => x.StartTimeInComposition )
                .LastOrDefault(x => x.EndTimeInComposition < position)
                    ;

                // The first clip ending at or after the position; with the same example, B. A clip
                // ending exactly at the position lands here, not in transitionClip1.
                transitionClip2 =
                    movieMaker.Clips
                .OrderBy(x => x.StartTimeInComposition)
                .FirstOrDefault(x => x.EndTimeInComposition >= position)
                    ;

                // Takes the last duration ms of the outgoing clip's trimmed length, at the
                // sampler's size limits and frame rate.
                clip1Frames = await movieMaker.ExtractClipFrames(transitionClip1, transitionClip1.TrimmedDuration - TimeSpan.FromMilliseconds(duration), TimeSpan.FromMilliseconds(duration), MainPage.SamplerMaxWidth, MainPage.SamplerMaxHeight, fps);

                // Takes the first duration ms of the incoming clip, starting from its trimmed
                // start.
                clip2Frames = await movieMaker.ExtractClipFrames(transitionClip2, TimeSpan.Zero, TimeSpan.FromMilliseconds(duration), MainPage.SamplerMaxWidth, MainPage.SamplerMaxHeight, fps);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "GetTransitionFrames");
            }
        }

        private async void AppBarButtonSlot_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                // Any navigation failure is shown to the user rather than thrown out of this async
                // void handler.
                await App.SecureNavigate(typeof(MovieMaker.Pages.FeelingLuckyPage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSlot_Click");
            }
        }

        private async void AppBarExtraContent_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                await App.SecureNavigate(typeof(StorePage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarExtraContent_Click");
            }
        }

        private async void Link_Customize( object sender, TappedRoutedEventArgs e )
        {
            try
            {
                // Marks the tap handled so it does not bubble to parent elements.
                e.Handled = true;
                await Launcher.LaunchUriAsync( new Uri( "http://ad.apps.fm/NGV0-ASHxXkzOuLPMJbkVG57kbhTUI_kR12tnKkQtIGI3Ya9k6g5GFB8XT_0ph6DoV-EC0drXsL0OIhN7nQ7isPyWZryvK0HgRV8Rz9Qh-xMl-YdbQE5Tx7-He_7xtAfQaZBlaZLgQ41OKANJyHpDqVkHuq9_63WrRi4N8xy06k" ) );
            }
            catch ( Exception )
            {
            }

            // Launch failures are silently ignored, so a failed launch gives the user no feedback.
            return;
        }
    }
}
