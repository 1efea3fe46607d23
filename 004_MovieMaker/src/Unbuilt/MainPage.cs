using System;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;

using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Navigation;

using Windows.Devices.Sensors;
using Windows.Graphics.Display;
using Windows.System.Display;
using Windows.Storage;
using Windows.ApplicationModel.Activation;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Controls;
using System.CodeDom.Compiler;
using Microsoft.Xaml.Interactivity;
using Telerik.Core.Data;
using Telerik.Data.Core;
using Windows.System;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private async Task<RenderTargetBitmap> CaptureToStreamAsync(FrameworkElement uielement, IRandomAccessStream stream, Guid encoderId)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap();
            await rtb.RenderAsync(uielement);
            var pixels = await rtb.GetPixelsAsync();
            var decoder = await BitmapDecoder.CreateAsync(stream);
            var encoder = await BitmapEncoder.CreateForTranscodingAsync(stream, decoder);
            // RenderTargetBitmap returns premultiplied BGRA8 pixels at 96 DPI. The transcoding
            // encoder rewrites the image already in the stream, so the stream must hold a
            // decodable image before this call.
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied,(uint)rtb.PixelWidth, (uint)rtb.PixelHeight, 96.0, 96.0, pixels.ToArray());
            await encoder.FlushAsync();
            return rtb;
        }

        private async void AppBarExtraContent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AppBarButton btn = (AppBarButton)sender;
                if (btn == null)
                    return;
                switch (btn.Tag.ToString())
                {
                    case "button_filters_add":
                        await ExitDialog();
                        break;
                    case "title_delete":
                        this.Title = null;
                        bool retTitle = await GoToNextFrame();
                        break;
                    case "title_preview":
                        break;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSave_Click");
            }
        }

        private async void AppBarButtonSlot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                // The slot number is the last character of the button name, counted from 1.
                // "Slot3" selects index 2. A name ending in a non-digit throws, and the catch
                // below shows the error.
                String s = btn.Name[btn.Name.Length - 1].ToString();
                Int32 index = Convert.ToInt32(s) - 1;
                this.PanoramaMovieSideStoryBoard.SelectedIndex = index;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSlot_Click");
            }
        }

        #region Frame Creation

        async Task GetTransitionFrames(TimeSpan position, int duration, int fps)
        {
            await Task.Factory.StartNew(() => { });
            int frames = duration * fps;
            RenderTargetBitmap src = new RenderTargetBitmap();
            // The source image is the currently visible item, and the destination image is the one
            // after it. The container must be re-rendered after each index change.
            this.PanoramaMovieStoryBoard.SelectedIndex = (int)this.Composition.currentVisibleContentItemIndex; 
            await src.RenderAsync(this.pnlVideoContainerInterim);   
            // Only a transition starting at zero stores its rendered images in the filters
            // dictionary.
            if (position == TimeSpan.Zero)
                ImageFiltersDictionary.AddItem(Guid.NewGuid(), src);
            Int32 width = src.PixelWidth;
            Int32 height = src.PixelHeight;
            IBuffer ibuf = await src.GetPixelsAsync();
            Byte[] srcFrame = ibuf.ToArray();
            //Image Source start
            var destRect = new Rect { X = 0, Y = 0, Width = width, Height = height };
            Point point = new Point(0 - destRect.X, 0 - destRect.Y);
            this.PanoramaMovieStoryBoard.SelectedIndex = (int)this.Composition.currentVisibleContentItemIndex + 1;
            Canvas.SetZIndex(this.pnlVideoContainerInterim, 9999);
            await src.RenderAsync(this.pnlVideoContainerInterim);
            if (position == TimeSpan.Zero)
                ImageFiltersDictionary.AddItem(Guid.NewGuid(), src);
            // The frame size comes from the second render, so both renders are assumed to have the
            // same pixel size.
            width = src.PixelWidth;
            height = src.PixelHeight;
            IBuffer ibufDest = await src.GetPixelsAsync();
            Byte[] destFrame = ibufDest.ToArray();
            //Image Source end           
            byte[] frame = new byte[width * height * 4 * frames];
            Task render = Task.Factory.StartNew(() =>
            {
                Parallel.For(0, frames, v =>
                {
                    // Each parallel iteration writes only its own slice starting at v × width ×
                    // height × 4, so the iterations never touch the same bytes.
                    byte[] sequence = Render(width, height, v, frames, srcFrame, destFrame);
                    for (int n = 0; n < sequence.Length; ++n)
                        frame[v * width * height * 4 + n] = sequence[n];
                });
            });
            //Load Image Filters Lib.
            var x = TelraRio.Audio.MovieMaker.LoaderFilters.Instance;
            await render;
        } 
        async Task<bool> PrepareForDynamicTransition(int duration)
        {
            TimeSpan startPosition;
            if (this.MediaPlayer.Position != null)
                startPosition = this.MediaPlayer.Position;
            else startPosition = TimeSpan.Zero;
            // Playback is stopped while frames are rendered, then restarted. The saved position is
            // applied after Play so it is not reset by the restart.
            this.MediaPlayer.Stop();
            await GetTransitionFrames(TimeSpan.Zero, duration, 25);
            this.MediaPlayer.Play();
            this.MediaPlayer.Position = startPosition;
            return true;
        }
        async Task<bool> PrepareForStaticTransition()
        {
            await Task.Factory.StartNew(() => { });
            // A five-second start is used only when the player reports no position.
            TimeSpan startPosition = TimeSpan.Parse("00:00:05");
            if (this.MediaPlayer.Position != null)
                startPosition = this.MediaPlayer.Position;

            if (this.MediaPlayer.IsPlaying())
            {
                // If pausing fails, the transition is abandoned and false is returned before any
                // frames are built.
                if (await this.MediaPlayer.Pause() == false)
                    return false;
            }
            await PrepareForDynamicTransition(1);
            this.MediaPlayer.Position = startPosition;
            return true;
        }
        async Task AddFadeVideoTransition()
        {
            // The end-of-media handler runs the effect once the clip finishes. The frames are
            // prepared before playback resumes.
            this.MediaPlayer.MediaEnded += MediaElement_Fade_MediaEnded;
             await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }      
        async Task AddCrossFadeVideoTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_CrossFade_MediaEnded;
            // The position is captured before preparation because preparing moves the player. It
            // is restored once playback restarts.
            TimeSpan p = this.MediaPlayer.Position;            
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
            this.MediaPlayer.Position = p;
            GetTransitionFrames(p, 1, 25);
        }
        async Task AddSlideTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_Slide_MediaEnded;
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }
        async Task AddStripeTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_Stripe_MediaEnded;
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }
        async Task OpenZoomTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_Zoom_MediaEnded;
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }
        async Task AddTwistTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_Twist_MediaEnded;
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }
        async Task AddFoldTransition()
        {
            this.MediaPlayer.MediaEnded += MediaElement_Fold_MediaEnded;
            await PrepareForStaticTransition();
            this.MediaPlayer.Play();
        }

        #endregion

        private async void Sampler_Completed(object sender, EventArgs e)
        {
            try
            {
                exitSamplerElaboration();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OK_Click");
            }
        }
    }
}

namespace MovieMaker
{
    // The first commit's body of imageBanner_Tapped, a banner slideshow player written for another design
    // (StorableBitmapSourceFactory, mediaService, Composition, slideShowTimer); the built handler opens the store.
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private async void imageBanner_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // Taps less than 300 ms after the last accepted tap are ignored, so a double tap
                // does not restart the clip twice.
                const Int64 latencyInMilliseconds = 300;
                bool exec = true;
                if (this.lastBannerTapped == null) this.lastBannerTapped = DateTime.UtcNow;
                else
                {
                    if (this.lastBannerTapped.AddMilliseconds(latencyInMilliseconds) < DateTime.UtcNow)
                    {
                        // The timestamp moves only when a tap is accepted, so a steady stream of
                        // fast taps keeps being ignored.
                        this.lastBannerTapped = DateTime.UtcNow;
                        exec = true;

                    }
                    else
                    {
                        exec = false;
                    }
                }
                if (exec)
                {
                    Point point = e.GetPosition(((Image)sender));
                    // Each 100-pixel band across the banner picks one sample clip, so a tap at X =
                    // 250 picks index 2. Anything left of 100 picks 0.
                    UInt32 index = (point.X < 100) ? (UInt32)0 : (UInt32)(point.X / 100);
                    StorageFile bannerFile = await StorableBitmapSourceFactory.GetBannerMovieFile(index);
                    // The player is stopped first so the new source starts from the beginning
                    // instead of resuming where the old clip was.
                    if (this.MediaPlayer.CurrentState == MediaElementState.Playing || this.MediaPlayer.CurrentState == MediaElementState.Paused)
                        this.MediaPlayer.Stop();

                    // When no banner clip exists for that index, the player falls back to the
                    // composition's exported video.
                    this.mediaService.FileSource = bannerFile != null ? bannerFile : this.Composition.Export_Video_FileStorage;
                    if (this.MediaPlayer.CurrentState != MediaElementState.Playing)
                        this.MediaPlayer.Play();

                    // A running slideshow is switched off by calling the toggle handler with the
                    // ON button as sender, the same path a user tap takes.
                    if (this.slideShowTimer != null && this.slideShowTimer.Enabled == true)
                        this.btnSlideshowPlay_Click(this.btnSlideshowPlay_ON, null);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSlot_Click");
            }
        }
    }
}
