/*
 * Applies the pending edit when the timeline editor's accept button is pressed. It first checks
 * whether a feature used in an open transition page may be used, and undoes that feature if not.
 * It then runs the branch for the active tool: render a title, place a voice note, re-create an
 * edited image, add an image or still frame, or apply a general update. Last, it records an undo
 * step and restores the default toolbars. Shared page state drives it: noChangeFlag says whether
 * anything is pending, currentToolboxItem picks the branch, and App.currentPosition is the
 * insertion point.
 */
#region

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Phone.UI.Input;
using Windows.Media.Editing;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Windows.Data.Xml.Dom;
using MovieMaker.Models;
using Ralrevia.IAPTools;

#endregion

namespace MovieMaker
{
    public sealed partial class MainPage
    {
        #region HANDLERS

        #region AppBarButtonAccept_Click
        /// <summary>
        ///     AppBarButtonAccept_Click event. Finalize the actual work done on the timeline
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            // Any exception is caught below, reset to "change pending" and reported, and the
            // finally block re-enables the page on every exit, including the early returns.
            try
            {
                //if we were in an open transition page and its feature can't be used, revert it
                if (ToolBoxcategoryOpened && undoLevelBeforeEnteringTR != 0 && !noChangeFlag)
                {
                    // The SKU follows the open item: Transitions_Category maps to FxTrBasePack and
                    // AudioFade_TR to AudioFadeTR. Any other item throws, and the catch reports
                    // that.
                    var productSKU = IAPHelper.ProductId.FxTrBasePack;
                    if (currentToolboxItem == ToolBarItemEnum.Transitions_Category) productSKU = IAPHelper.ProductId.FxTrBasePack;
                    else if (currentToolboxItem == ToolBarItemEnum.AudioFade_TR) productSKU = IAPHelper.ProductId.AudioFadeTR;
                    else throw new Exception("Unexpected id");

                    // This runs only when a toolbox category is open, an undo level was saved on
                    // entry, and something changed.
                    var canAdd = await App.IAP.CanUseIAP(productSKU);

                    if (!canAdd)
                    {
                        // Rolls the movie back to the undo level saved on entry, discarding the
                        // feature's work. The method returns without touching noChangeFlag or
                        // adding an undo step.
                        await App.movieMaker.OpenUndo(undoLevelBeforeEnteringTR);
                        undoLevelBeforeEnteringTR = 0;
                        return;
                    }
                }

                // With no active tool and an empty movie, the accept is treated as an image add.
                if (currentToolboxItem == ToolBarItemEnum._Undefined &&
                    movieMaker.IsEmpty) currentToolboxItem = ToolBarItemEnum._ImageAdd;


                // If no change is applied, return without changing the movie
                if (noChangeFlag)
                {
                    // Nothing to apply, so the cancel handler does the cleanup. The finally block
                    // still runs afterwards.
                    AppBarButtonCancel_Click(sender, e);
                    return;
                }

                // The flag is set back to "no change" before the work starts. The next accept or
                // cancel then sees a clean state once this one has applied its work.
                noChangeFlag = true;
                justSaved = false;
                // Playback is paused before the composition changes underneath the player.
                PauseMedia();


                // Holds the duration in seconds used by the image branches. The image-add branch
                // parses the text again in its own way.
                var dur = 0.0;
                // If the text box can't be parsed in the current culture, the duration slider's
                // value is used instead.
                if (!double.TryParse(TextBoxImageDuration.Text.Trim(), out dur))
                    dur = SliderDuration.Value;

                // Read once so that every branch inserts at the playhead position as it was at
                // accept time.
                var insertPosition = App.currentPosition;

                switch (currentToolboxItem)
                {
                    // Renders the off-screen title element to a JPEG and adds it as an image clip
                    // at the insertion point.
                    case ToolBarItemEnum._Add_Title:
                        {
                            //let's disable this panel
                            TextBoxImageDuration.IsTapEnabled = false;
                            // Dims the page and blocks taps while rendering. The finally block
                            // restores both.
                            Opacity = 0.3;
                            IsTapEnabled = false;

                            //we need to append the current image into composition
                            var imageRet = new Windows.Storage.Streams.InMemoryRandomAccessStream();

                            // When the capture returns null, no clip is added, but the method
                            // still goes on to add an undo step.
                            var renderedBitmap =
                                await
                                CaptureToStreamAsync(OffscreenTitleRecorder, imageRet,
                                    Windows.Graphics.Imaging.BitmapEncoder.JpegEncoderId);

                            if (renderedBitmap != null)
                            {
                                //Generate a random filename
                                // A GUID file name keeps every rendered title distinct in the
                                // temporary folder.
                                var strNewFilename = Guid.NewGuid() + ".jpg";

                                // A GUID name makes a collision unlikely. ReplaceExisting means a
                                // clash would overwrite instead of throwing.
                                var fileDestination =
                                    await movieMaker.TemporaryFolder.CreateFileAsync(strNewFilename,
                                        CreationCollisionOption.ReplaceExisting);

                                // Save bitmap into file
                                await ImageManipulator.SaveBitmapAsync(imageRet, fileDestination);

                                //Pick created file before

                                IsClipBarSelected = true;
                                // The title's length comes from SliderTitleDuration, not from the
                                // parsed duration.
                                currentClip = await MediaClip.CreateFromImageFileAsync(fileDestination,
                                    TimeSpan.FromSeconds(SliderTitleDuration.Value));

                                // Add clip to MovieMaker composition
                                currentClip.AddOrUpdateFilePath(fileDestination.Path);
                                currentClip.AddOrUpdateSubType(MediaTypeEnum.Title);
                                // The clip is added with type Image, and the Title subtype set
                                // above marks it as a title.
                                movieMaker.AddClip(currentClip, insertPosition, MediaTypeEnum.Image);
                            }
                            break;
                        }
                    // Turns the last microphone recording into a background audio track placed at
                    // the position where recording started.
                    case ToolBarItemEnum._Voice_Note:
                        {
                            //let's enable the command bar and the audio again
                            commandBar.IsEnabled = true;
                            mediaPlayer.IsMuted = false;

                            //Check before everything, if the mic was activated before being in composition
                            if (mic != null && !String.IsNullOrEmpty(mic.LastRecordingFileName))
                            {
                                // Recording is stopped first, so that the file read next is
                                // complete.
                                if (mic.IsRecording)
                                    await mic.StopRecord();

                                // GetFileAsync throws if the file is missing, and the catch block
                                // reports it.
                                var file = await movieMaker.TemporaryFolder.GetFileAsync(mic.LastRecordingFileName);

                                IsClipBarSelected = false;

                                currentTrack = await BackgroundAudioTrack.CreateFromFileAsync(file);

                                currentTrack.AddOrUpdateFilePath(file.Path);
                                currentTrack.AddOrUpdateSubType(MediaTypeEnum.Voice);
                                currentTrack.AddOrUpdateType(MediaTypeEnum.Track);

                                //Move playbar at start position
                                App.currentPosition = voiceRecorderStartInComposition;
                                // Moves both the app's position and the player to where recording
                                // began.
                                mediaPlayer.Position = App.currentPosition;
                                
                                
                                if (!movieMaker.IsEmpty)
                                {
                                    // A start within 100 ms of the end, or past it, leaves the
                                    // switch here. TrimPage is then not opened, and the method
                                    // goes straight on to the undo step.
                                    if (voiceRecorderStartInComposition < movieMaker.Duration - TimeSpan.FromMilliseconds(100))
                                    {
                                        // Trims the track so that it ends exactly at the movie's
                                        // end. Example: movie 10 s, start 8 s, trimmed length 5 s,
                                        // TrimTimeFromEnd 0. Since 8 + 5 > 10, the code adds 5 −
                                        // (10 − 8) = 3 s to TrimTimeFromEnd, leaving 2 s of audio.
                                        if (voiceRecorderStartInComposition + currentTrack.TrimmedDuration >
                                            movieMaker.Duration)
                                        {
                                            currentTrack.TrimTimeFromEnd = currentTrack.TrimTimeFromEnd +
                                                                           (currentTrack.TrimmedDuration -
                                                                            (movieMaker.Duration -
                                                                             voiceRecorderStartInComposition));
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                //Add trimActions
                                App.JustAddedMedia = true;
                                // The JustAddedMedia flag is set before the navigation to TrimPage
                                // with the Trim item. After the await returns, the method
                                // continues to the undo step.
                                await
                                    App.SecureNavigate(typeof (TrimPage),
                                        ToolBarItemEnum.Trim);
                            }
                            break;
                        }
                    // Re-creates the selected image clip with the new duration and filter, and
                    // puts it in place of the old one.
                    case ToolBarItemEnum.Image_Edit:
                        // Rounds to milliseconds, so 1.23456 becomes 1.235.
                        dur = Math.Round(dur, 3);
                        if (dur < 1)
                        {
                            // Below one second, the duration is floored to a multiple of 0.033 s
                            // (one frame at 30 fps). For example, 0.5 leaves a remainder of about
                            // 0.005, giving about 0.495. A value of 0.02 floors to 0, fails the
                            // check and shows the message.
                            dur = dur - (dur%0.033);
                            if (dur < 0.033)
                            {
                                App.DisplayMessage("Minimum frame duration at 30fps is 33ms (0.033 sec).", "",
                                    "ok");
                                // The change stays pending, so the user can correct the value and
                                // accept again.
                                noChangeFlag = false;
                                return;
                            }
                        }

                        TextBoxImageDuration.IsEnabled = false;

                        // The filter is baked into a new temporary file. The original image file
                        // is left as it was.
                        if (currentFilter != LumiaFilters.None)

                        {
                            //Get buffer from current file
                            var ibuff =
                                await currentImageFile.ToBuffer();
                            //Get filter size
                            var si =
                                await
                                GetOptimalImageSize(ibuff);

                            //Set filter and capture new filtered image
                            var nib =
                                await
                                filterEngine.ApplyFilter(ibuff, si,
                                    currentFilter.ToString());

                            //Save buffer on a new file
                            currentImageFile = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + System.IO.Path.GetExtension(currentImageFile.Name),
                                CreationCollisionOption.ReplaceExisting);

                            // From here on, currentImageFile points to the filtered copy, which is
                            // used for the clip or the sampler below.
                            await ImageManipulator.SaveBitmapAsync(nib.ToStream(), currentImageFile);
                        }

                        //Determine if Magic Motion is On or Off
                        if (CheckboxKenBurns.IsChecked == true && dur >= 1)
                        {
                            // Only durations of one second or more take the sampler path. Shorter
                            // ones fall through to a plain image clip.
                            lastSampleType = Sampler.SampleTypes.KenBurns;
                            MainLoadingPanel.Visibility = Visibility.Visible;
                            MainLoadingPercentage.Text = String.Empty;
                            MainLoadingPercentage.Visibility = Visibility.Visible;
                            MainLoadingText.Visibility = Visibility.Collapsed;
                            AppBarButtonOk.IsEnabled = false;

                            // The method returns right after starting the sampler. The undo step,
                            // the toolbar reset and the filter list clearing below are skipped,
                            // and samplerIsElaborating and lastSampleType stay set.
                            samplerIsElaborating = true;
                            await
                                Sampler.ImageEffect_KenBurns(await currentImageFile.ToStream(),
                                    TimeSpan.FromSeconds(dur), kenBurnsFps);
                            return;
                        }
                        else
                        {
                            //Create clip
                            TimeSpan duration;
                            duration = TimeSpan.FromSeconds(dur);

                            // The clone keeps the old clip's index after currentClip is replaced.
                            var clip = currentClip.Clone();

                            currentClip =
                               await MediaClip.CreateFromImageFileAsync(currentImageFile, duration);


                            // Replace the edited clip in MovieMaker composition
                            currentClip.AddOrUpdateImageFilter(currentFilter.ToString());
                            currentClip.AddOrUpdateFilePath(currentImageFile.Path);
                            // The new clip also records the filter name, because currentFilter is
                            // not reset in this branch.
                            currentClip.AddOrUpdateIndex(clip.IndexInComposition());
                            currentClip.AddOrUpdateType(MediaTypeEnum.Image);
                          
                            // Insert, then remove the next slot. With the old clip at index 3, the
                            // new clip goes into 3, the old one shifts to 4, and index 4 is
                            // removed.
                            movieMaker.Clips.Insert(clip.IndexInComposition(), currentClip);
                            movieMaker.Clips.RemoveAt(clip.IndexInComposition() + 1);

                            // The clips list was edited directly instead of through AddClip, so
                            // the stream source is reset afterwards.
                            App.movieMaker.ResetStreamSource();
                        }

                        // The binding is detached before the filter collection is cleared.
                        ListBoxNokiaFilters.ItemsSource = null;
                        dataSourceFilters.Clear();

                        break;
                    // Still frames and new images share this path. It adds a clip at the insertion
                    // point instead of replacing one.
                    case ToolBarItemEnum.Still_Frame:
                    case ToolBarItemEnum._ImageAdd:
                        {
                            // Commas become dots before the invariant-culture parse, so "2,5" is
                            // read as 2.5. If the parse fails, no clip is added, but the filter
                            // list is still cleared and an undo step is still added.
                            if (double.TryParse(TextBoxImageDuration.Text.Replace(",", "."), NumberStyles.Float,
                                CultureInfo.InvariantCulture, out dur))
                            {
                                TextBoxImageDuration.IsEnabled = false;

                                if (currentFilter != LumiaFilters.None)

                                {
                                    //Get buffer from current file
                                    var ibuff =
                                        await currentImageFile.ToBuffer();
                                    //Get filter size
                                    var si =
                                        await
                                        GetOptimalImageSize(ibuff);

                                    //Set filter and capture new filtered image
                                    var nib =
                                        await
                                        filterEngine.ApplyFilter(ibuff, si,
                                            currentFilter.ToString());

                                    //Save buffer on a new file
                                    currentFilter = LumiaFilters.None;

                                    // currentFilter was just reset to None, so the clip built
                                    // below records None as its filter while its file holds the
                                    // filtered pixels.
                                    currentImageFile = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + System.IO.Path.GetExtension(currentImageFile.Name),
                                        CreationCollisionOption.ReplaceExisting);

                                    await ImageManipulator.SaveBitmapAsync(nib.ToStream(), currentImageFile);
                                }

                                IsClipBarSelected = true;

                                //Determine if Magic Motion is On or Off
                                if (CheckboxKenBurns.IsChecked == true)
                                {
                                    // Unlike the edit branch, there is no one-second minimum here.
                                    // The save button is hidden as well while the sampler works.
                                    lastSampleType = Sampler.SampleTypes.KenBurns;
                                    MainLoadingPanel.Visibility = Visibility.Visible;
                                    MainLoadingPercentage.Text = String.Empty;
                                    MainLoadingPercentage.Visibility = Visibility.Visible;
                                    MainLoadingText.Visibility = Visibility.Collapsed;
                                    AppBarButtonOk.IsEnabled = false;
                                    AppBarButtonSave.Visibility = Visibility.Collapsed;

                                    samplerIsElaborating = true;
                                    await
                                        Sampler.ImageEffect_KenBurns(await currentImageFile.ToStream(),
                                            TimeSpan.FromSeconds(dur), kenBurnsFps);
                                    // Returns before the undo step and the toolbar reset, as in
                                    // the edit branch.
                                    return;
                                }
                                else
                                {
                                    //Create clip
                                    TimeSpan duration;
                                    duration = TimeSpan.FromSeconds(dur);

                                    currentClip =
                                        await MediaClip.CreateFromImageFileAsync(currentImageFile, duration);

                                    // Add clip to MovieMaker composition
                                    currentClip.AddOrUpdateImageFilter(currentFilter.ToString());
                                    currentClip.AddOrUpdateFilePath(currentImageFile.Path);
                                    // AddClip takes the position and type here. The filter and
                                    // path were stored on the clip just above.
                                    movieMaker.AddClip(currentClip, insertPosition, MediaTypeEnum.Image);
                                }
                            }

                            ListBoxNokiaFilters.ItemsSource = null;
                            dataSourceFilters.Clear();
                            break;
                        }
                    // Any other tool, including _All_Durations, is handled by UpdateAll at the
                    // insertion point.
                    case ToolBarItemEnum._All_Durations:
                    default:
                        UpdateAll(insertPosition);
                        break;
                }

                // Each path that reaches here records one undo step, including paths that added
                // nothing.
                await AddUndo();

                // Closes an open category and puts the top-level toolbox items back in the list.
                if (ToolBoxcategoryOpened)
                {
                    ToolBoxcategoryOpened = false;
                    ListboxToolBox.ItemsSource = dataSourceToolbarItems;
                }

                // The forced playback start is cleared, and the active tool is reset to _Undefined
                // before the default toolbars are shown.
                forcePlayFrom = TimeSpan.Zero;

                currentToolboxItem = ToolBarItemEnum._Undefined;
                ShowDefaultToolbars(true);
            }
            catch (Exception ex)
            {
                // The edit counts as pending again, so a later accept retries it.
                noChangeFlag = false;
                App.DisplayMessage(ex, "AppBarButtonAccept_Click");
            }
            finally
            {
                // Undoes the disabling done by the title and voice-note branches and re-enables
                // the player panel. AppBarButtonOk and the loading panel are not restored here.
                TextBoxImageDuration.IsTapEnabled = true;
                commandBar.IsEnabled = true;
                Opacity = 1;
                IsTapEnabled = true;
                PanelMovieplayer.Opacity = 1.0;
                PanelMovieplayer.IsHitTestVisible = true;
                App.HideStatusBar();
            }
        }
        #endregion

        #endregion

    }
}
