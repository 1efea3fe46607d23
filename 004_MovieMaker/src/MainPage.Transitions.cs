/*
 * Starts the three transitions that sit between two clips, and shows transcoding progress on the
 * page. Each transition first needs at least two clips and a true result from
 * PrepareForStaticTransition, which leaves the two static frames in clip1StaticFrame and
 * clip2StaticFrame. Zoom hands both frames to ZoomRotatePage. Twist and Fold pass them to
 * Sampler.Transition_Static, with a duration chosen by device memory. If a transition fails, the
 * exception is shown and exitSamplerElaboration is called.
 */
using MovieMaker.Models;
using static MovieMaker.Sampler;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using System.Threading.Tasks;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private async Task OpenZoomTransition()
        {
            try
            {
                if (movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }
                // A false result stops the transition quietly, with no message here.
                if (!await PrepareForStaticTransition())
                    return;
                // Zoom does no sampling on this page, so the elaboration flag is cleared before
                // navigating.
                samplerIsElaborating = false;
                // Records which tool opened ZoomRotatePage, before the navigation takes place.
                currentToolboxItem = ToolBarItemEnum.ZoomRotate_TR;
                await App.SecureNavigate(typeof(ZoomRotatePage),new List<ImageStream>() { clip1StaticFrame, clip2StaticFrame });
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OpenZoomTransition");
                exitSamplerElaboration();
            }

        }
        private async Task AddTwistTransition()
        {
            try
            {
                if (movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }
                // Low-RAM devices get a shorter transition, 1500 ms instead of 2000 ms, which is
                // stored in the shared duration_ms field.
                if (Utils.IsLowRamDevice()) duration_ms = 1500; else duration_ms = 2000;
                if ((await PrepareForStaticTransition()))
                {
                    Sampler.Transition_Static(TransitionsStatic.Twist, clip1StaticFrame, clip2StaticFrame, duration_ms, samplerFps, null);
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "AddTwistTransition");
                exitSamplerElaboration();
            }
        }
        private async Task AddFoldTransition()
        {
            try
            {
                if (movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }
                // Uses the same duration rule as the twist transition.
                if (Utils.IsLowRamDevice()) duration_ms = 1500; else duration_ms = 2000;
                if ((await PrepareForStaticTransition()))
                {
                    Sampler.Transition_Static(TransitionsStatic.Fold, clip1StaticFrame, clip2StaticFrame, duration_ms, samplerFps, null);
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "AddFoldTransition");
                exitSamplerElaboration();
            }

        }

        /// <summary>
        /// The transcoding progress is mapped into the last part of the loading percentage, which
        /// runs from 77% to 100%.
        /// </summary>
        private async void TranscodeProgress(IAsyncOperationWithProgress<TranscodeFailureReason, double> asyncInfo, double progress)
        {
            try
            {
                // An error status becomes an exception, and the empty catch absorbs it, so the
                // label is not updated.
                if (asyncInfo.Status == AsyncStatus.Error) throw new Exception("Encoding error");
                // The label is a UI element, so the update is marshalled to the UI thread through
                // the page dispatcher.
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    // Example: a progress of 50 gives 12.5 + 77 = 89.5, which is shown as "89%". A
                    // progress of 100 gives 102, which is capped at 100.
                    double percentage = progress / 4d;
                    percentage += 77d;
                    if (percentage > 100d) percentage = 100d;
                    MainLoadingPercentage.Text = ((int)percentage).ToString() + "%";
                });
            }
            catch (Exception)
            {
            }
        }

    }
}
