using LorenzRoxSoftware.Audio.MovieMaker;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Media.Editing;
using Windows.Media.Core;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;
using Windows.Media.Effects;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Input;
using YouTubeEngine;
using Ralrevia.Base;
using Windows.System.Threading;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Check if the current clip is indeed the first in the composition and if its image is placed at the start of the sampled video.
        /// </summary>
        public async Task AddFadeVideoTransition()
        {
            // All durations are in milliseconds. Low-RAM devices get a shorter transition, which
            // means fewer sampled frames are held in memory at samplerFps.
            try
            {
                // DURATION FOR LOW RAM DEVICES
                if ( Utils.IsLowRamDevice() ) this.duration_ms = 1500;
                else this.duration_ms = 2000;

                // GET CURRENT CLIP POSITION
                TimeSpan currentClipPosition = this.mediaPlayer.Position;

                // DISABLE THE OK BUTTON
                this.AppBarButtonOk.IsEnabled = false;

                //TRANSITION AT THE START OF THE VIDEOCLIP (PLAYBACK is 0)
                if ( ( this.currentClip.IndexInComposition() == 0 ) && ( currentClipPosition <= TimeSpan.FromMilliseconds(this.currentClip.TrimmedDuration.TotalMilliseconds / 2 ) ) )
                {
                    // ENABLE SPLASHSCREEN
                    this.samplerIsElaborating = true;
                    this.MainLoadingPanel.Visibility = Visibility.Visible;
                    this.MainLoadingPercentage.Text = string.Empty;
                    this.MainLoadingPercentage.Visibility = Visibility.Visible;
                    this.MainLoadingText.Visibility = Visibility.Collapsed;

                    // INITIALIZATIONS
                    this.lastSampleType = Sampler.SampleTypes.SingleClipStart;
                    // Frames and clips left over from an earlier transition are cleared first, so
                    // the sampler never receives a frame from a different clip.
                    this.clip1StaticFrame = null;
                    this.clip2StaticFrame = null;
                    this.transitionClip1 = this.currentClip;
                    // A single-clip transition has no second clip, so the sampler is passed null
                    // as the second frame.
                    this.transitionClip2 = null;

                    // EXTRACT THE STATIC IMAGE FOR THE CURRENT FRAME
                    if (this.transitionClip1 != null)
                    {
                        this.commandBar.IsEnabled = false;
                        // The command bar stays disabled while the frame is extracted, so no other
                        // command can start during the await. If extraction throws, the bar stays
                        // disabled, because the catch below does not re-enable it.
                        this.clip1StaticFrame = await this.movieMaker.ExtractFirstClipFrame(this.transitionClip1, SamplerMaxWidth, SamplerMaxHeight);
                        this.commandBar.IsEnabled = true;
                    }

                    // CREATE THE VIDEO TRANSITION FADE IN
                    this.Sampler.Transition_Static(Sampler.TransitionsStatic.FadeIn, this.clip1StaticFrame, null, this.duration_ms, this.samplerFps);

                }
                //TRANSITION AT THE END OF THE VIDEOCLIP (PLAYBACK is THE CLIP DURATION - TRANSITION DURATION)
                else if ((this.currentClip.IndexInComposition() == this.movieMaker.Clips.Count() - 1 ) && (currentClipPosition > this.movieMaker.Duration - TimeSpan.FromMilliseconds(this.currentClip.TrimmedDuration.TotalMilliseconds / 2 )) )
                {
                    // ENABLE SPLASHSCREEN
                    this.samplerIsElaborating = true;
                    this.MainLoadingPanel.Visibility = Visibility.Visible;
                    this.MainLoadingPercentage.Text = string.Empty;
                    this.MainLoadingPercentage.Visibility = Visibility.Visible;
                    this.MainLoadingText.Visibility = Visibility.Collapsed;

                    // INITIALIZATIONS
                    this.lastSampleType = Sampler.SampleTypes.SingleClipEnd;
                    this.clip1StaticFrame = null;
                    this.clip2StaticFrame = null;
                    this.transitionClip1 = this.currentClip;
                    this.transitionClip2 = null;

                    // EXTRACT THE STATIC IMAGE FOR THE CURRENT FRAME
                    if (this.transitionClip1 != null)
                    {
                        this.commandBar.IsEnabled = false;
                        this.clip1StaticFrame = await this.movieMaker.ExtractLastClipFrame(this.transitionClip1, SamplerMaxWidth, SamplerMaxHeight);
                        this.commandBar.IsEnabled = true;
                    }

                    // CREATE THE VIDEO TRANSITION
                    this.Sampler.Transition_Static(Sampler.TransitionsStatic.FadeOut, this.clip1StaticFrame, null, this.duration_ms, this.samplerFps);
                }
                //TRANSITION INSIDE THE VIDEOCLIP
                else 
                {
                    // Every other position counts as a clip-to-clip fade.
                    // PrepareForStaticTransition sets lastSampleType again and shows its own
                    // loading screen, and it also rejects compositions with fewer than two clips.
                    this.lastSampleType = Sampler.SampleTypes.Clip2Clip;
                    
                    // The sampler is started only when both frames were prepared. When preparation
                    // returns false, it has already hidden the loading screen and shown an error,
                    // so nothing more is done here.
                    if ( await this.PrepareForStaticTransition() == true ) 
                        this.Sampler.Transition_Static(Sampler.TransitionsStatic.Fade, this.clip1StaticFrame, this.clip2StaticFrame, this.duration_ms, this.samplerFps);
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported, and exitSamplerElaboration then leaves the sampling
                // state that may have been set above.
                App.DisplayMessage(ex, "AddFadeVideoTransition");
                this.exitSamplerElaboration();
            }
        }

        /// <summary>
        /// Add a new clip from the current clip and the next one and apply the cross fade transition in this new clip.
        /// </summary>
        public async Task AddCrossFadeVideoTransition()
        {
            try
            {
                // CHECK IF THERE ARE AT LEAST 2 CLIPS
                if (this.movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }

                // DURATION FOR LOW RAM DEVICES
                if ( Utils.IsLowRamDevice() ) this.duration_ms = 1500;
                else this.duration_ms = 2000;

                if (await this.PrepareForStaticTransition() == true)
                    this.Sampler.Transition_Static(Sampler.TransitionsStatic.CrossFade, this.clip1StaticFrame, this.clip2StaticFrame, this.duration_ms, this.samplerFps);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AddCrossFadeVideoTransition");
                this.exitSamplerElaboration();
            }
        }

        /// <summary>
        /// Add a new clip from the current clip and the next one and apply the slide left transition in this new clip.
        /// </summary>
        public async Task AddSlideTransition()
        {
            try
            {
                // CHECK IF THERE ARE AT LEAST 2 CLIPS
                if (this.movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }

                // DURATION FOR LOW RAM DEVICES
                if (Utils.IsLowRamDevice()) this.duration_ms = 1000;
                else this.duration_ms = 2000;

                if (await this.PrepareForStaticTransition() == true)
                    this.Sampler.Transition_Static(Sampler.TransitionsStatic.SlideLeft, this.clip1StaticFrame, this.clip2StaticFrame, this.duration_ms, this.samplerFps);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AddSlideTransition");
                this.exitSamplerElaboration();
            }
        }

        /// <summary>
        /// Add a new clip from the current clip and the next one and apply the stripe right transition in this new clip.
        /// </summary>
        public async Task AddStripeTransition()
        {
            try
            {
                // CHECK IF THERE ARE AT LEAST 2 CLIPS
                if (this.movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return;
                }

                // DURATION FOR LOW RAM DEVICES
                if (Utils.IsLowRamDevice()) this.duration_ms = 1500;
                else this.duration_ms = 2000;

                if (await this.PrepareForStaticTransition() == true)
                    this.Sampler.Transition_Static(Sampler.TransitionsStatic.Stripes, this.clip1StaticFrame, this.clip2StaticFrame, this.duration_ms, this.samplerFps);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AddStripeTransition");
                this.exitSamplerElaboration();
            }
        }

        /// <summary>
        /// Prepare all the variables for the transition that takes from one video clip to the next one
        /// </summary>
        /// <remarks>
        /// Retrieve the clip where the mediaplayer playback is and extract the first and the last ImageStream from it.
        /// </remarks>
        /// <returns>False is the transition cannot be done, true if all things went right</returns>
        public async Task<bool> PrepareForStaticTransition()
        {
            try
            {
                // CHECK IF THERE ARE AT LEAST 2 CLIPS
                if (this.movieMaker.Clips.Count < 2)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please add another image/video to your movie.", "", "ok");
                    return false;
                }

                // ENABLE SPLASHSCREEN
                this.samplerIsElaborating = true;
                // The loading screen and the disabled OK button remain in place after a successful
                // return. They are reset only in the catch block below.
                this.MainLoadingPanel.Visibility = Visibility.Visible;
                this.MainLoadingPercentage.Text = string.Empty;
                this.MainLoadingPercentage.Visibility = Visibility.Visible;
                this.MainLoadingText.Visibility = Visibility.Collapsed;
                this.AppBarButtonOk.IsEnabled = false;

                this.lastSampleType = Sampler.SampleTypes.Clip2Clip;

                // Both the static frames and the frame sets are dropped before extraction. If
                // extraction fails partway, no frame from an earlier transition can be paired with
                // a new one.
                if (this.clip1StaticFrame != null) this.clip1StaticFrame = null;
                if (this.clip2StaticFrame != null) this.clip2StaticFrame = null;
                this.clip1Frames = null;
                this.clip2Frames = null;

                this.transitionClip1 = null;
                this.transitionClip2 = null;

                // CORRECT EVEN CLIP POSITION
                TimeSpan position = this.mediaPlayer.Position;
                // Moves the playback position by a 250 ms margin before the clips are searched, so
                // a position sitting on or near a clip boundary resolves the same way every time.
                position = this.movieMaker.AdjustClipPosition(position, 250);

                // Picks the clip that contains the adjusted position, with the start inclusive and
                // the end exclusive. When clips overlap, LastOrDefault after ordering by start
                // time prefers the one that began latest.
                this.transitionClip1 = this.movieMaker.Clips.OrderBy(clip => clip.StartTimeInComposition).LastOrDefault(c => (position >= c.StartTimeInComposition) && (position < c.EndTimeInComposition));

                //Go in search of a previous clip for position == this.movieMaker.Duration where all the ended otherwise
                if (this.transitionClip1 == null) this.transitionClip1 = this.movieMaker.Clips.OrderBy(clip => clip.StartTimeInComposition).FirstOrDefault(c => (position > c.StartTimeInComposition) && (position <= c.EndTimeInComposition));

                // If no clip contains the position, the method throws here. The catch block then
                // reports the error and returns false rather than letting the exception escape.
                if (this.transitionClip1 == null) throw new Exception("transitionClip1 not found");

                // The next clip must start strictly after the position, so the clip found above is
                // never picked again. If nothing follows, the user is told so, and the catch block
                // restores the page and returns false.
                this.transitionClip2 = this.movieMaker.Clips.OrderBy(clip => clip.StartTimeInComposition).FirstOrDefault(c => (c.StartTimeInComposition > position) && (c.EndTimeInComposition > position));
                if (this.transitionClip2 == null)
                {
                    await App.DisplayMessage("This transition is applied between two clips: please move the playhead to a clip that another image/video follows.", "", "ok");
                    throw new Exception("transitionClip2 not found");
                }

                // EXTRACT THE STATIC IMAGE FOR THE CURRENT FRAME
                if (this.transitionClip1 != null)
                {
                    // The outgoing clip contributes its last frame and the incoming clip
                    // contributes its first frame, so the transition joins the two clips exactly
                    // at the cut.
                    this.clip1StaticFrame = await this.movieMaker.ExtractLastClipFrame(this.transitionClip1, SamplerMaxWidth, SamplerMaxHeight);
                }

                // EXTRACT THE STATIC IMAGE FOR THE NEXT FRAME
                if (this.transitionClip2 != null)
                {
                    this.clip2StaticFrame = await this.movieMaker.ExtractFirstClipFrame(this.transitionClip2, SamplerMaxWidth, SamplerMaxHeight);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PrepareForStaticTransition");
                // This undoes the loading-screen state set above, so the page becomes usable again
                // after a failure.
                this.samplerIsElaborating = false;
                this.MainLoadingPanel.Visibility = Visibility.Collapsed;
                this.MainLoadingPercentage.Text = string.Empty;
                this.MainLoadingPercentage.Visibility = Visibility.Collapsed;
                this.MainLoadingText.Visibility = Visibility.Collapsed;
                this.AppBarButtonOk.IsEnabled = true;
                return false;
            }
        }
    }
}
