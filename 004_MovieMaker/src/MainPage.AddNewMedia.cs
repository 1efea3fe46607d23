/*
 * Imports picked media files into the movie project and provides the helpers that show progress
 * and lock the page during long work. AddNewMedia goes through the files in order and sorts each
 * by its content type. Videos and images become clips on the movie timeline, and everything else
 * becomes a background audio track. Each item starts where the previous one ended. While files
 * load, the player panel is dimmed and blocked, and the panel is restored in a finally block.
 * ShowProgressAndDisableAll and HideProgressAndEnableAll are a matching pair that lock and then
 * unlock the whole page and its command bar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace MovieMaker
{
        public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
        {

                #region AddNewMedia



                /// <summary>
                /// Adds the files in list order, beginning at position. The mediaSubType value is
                /// stored on every created clip or track, whatever its kind.
                /// </summary>
                private async Task AddNewMedia(IReadOnlyList<StorageFile> files, TimeSpan position, MediaTypeEnum mediaSubType)
                {


                        try
                        {
                                // Any added media marks the project as changed since the last
                                // save.
                                justSaved = false;

                                var filesCount = files.Count;

                                StatusBar statusBar = null;
                                int percent = 0;
                                // A progress indicator is shown only for batches of more than five
                                // files, so statusBar stays null for small imports and every later
                                // progress update is skipped.
                                if (files.Count > 5)
                                {
                                        statusBar = StatusBar.GetForCurrentView();
                                        await statusBar.ShowAsync();
                                        statusBar.ProgressIndicator.Text = string.Empty;
                                        statusBar.ProgressIndicator.ProgressValue = 0;
                                        await statusBar.ProgressIndicator.ShowAsync();
                                }

                                // Dims the player and blocks input to it while clips are being
                                // created; the finally block restores both even if an import
                                // fails.
                                PanelMovieplayer.Opacity = 0.3;
                                PanelMovieplayer.IsHitTestVisible = false;
                        

                                // This is done only when the timeline has no clips yet, before the
                                // first file is added.
                                if (movieMaker.Clips.Count == 0)
                                        await movieMaker.CleanUndos(0);

                                for (int subItemCounter = 0; subItemCounter < filesCount; subItemCounter++)
                                {
                                        var currentFile = files[subItemCounter];

                                        if (statusBar != null)
                                        {
                                                // Integer division is used here. For example, the
                                                // third of eight files gives 2 * 100 / 8 = 25, so
                                                // ProgressValue is 0.25. The last file shows
                                                // (n-1)/n, so the bar never reaches 1 inside the
                                                // loop.
                                                percent = subItemCounter * 100 / filesCount;
                                                statusBar.ProgressIndicator.ProgressValue = percent / 100.0;
                                        }

                                        // Content types are compared in lower case by substring,
                                        // so any type containing "video" counts as a video. A file
                                        // that fails to load throws into the catch block, and the
                                        // remaining files are not added.
                                        if (currentFile.ContentType.ToLower().Contains("video"))
                                        {

                                                currentClip = await MediaClip.CreateFromFileAsync(currentFile);

                                                currentClip.AddOrUpdateFilePath(currentFile.Path);
                                                currentClip.AddOrUpdateType(MediaTypeEnum.Video);
                                                currentClip.AddOrUpdateSubType(mediaSubType);
                                                movieMaker.AddClip(currentClip, position, MediaTypeEnum.Video, true, 100);
                                                // Moves position forward so the next file starts
                                                // right after this one. For example, a 10-second
                                                // video placed at 0 puts the next file at 10
                                                // seconds.
                                                position += currentClip.TrimmedDuration;

                                                IsClipBarSelected = true;
                                        }
                                        else if (currentFile.ContentType.ToLower().Contains("image"))
                                        {
                                                // Still images become clips with a fixed length of
                                                // two seconds.
                                                currentClip = await MediaClip.CreateFromImageFileAsync(currentFile, TimeSpan.FromSeconds(2));
                                                currentClip.AddOrUpdateFilePath(currentFile.Path);
                                                currentClip.AddOrUpdateType(MediaTypeEnum.Image);
                                                currentClip.AddOrUpdateSubType(mediaSubType);
                                                movieMaker.AddClip(currentClip, position, MediaTypeEnum.Image, true, 100);
                                                position += currentClip.TrimmedDuration;

                                                IsClipBarSelected = true;
                                        }
                                        else
                                        {
                                                // Any file that is neither video nor image is
                                                // treated as audio and loaded as a background track.
                                                currentTrack = await BackgroundAudioTrack.CreateFromFileAsync(currentFile);

                                                currentTrack.AddOrUpdateFilePath(currentFile.Path);
                                                currentTrack.AddOrUpdateType(MediaTypeEnum.Track);
                                                currentTrack.AddOrUpdateSubType(mediaSubType);
                                                await movieMaker.AddTrack(currentTrack, position, true, 100);

                                                position += currentTrack.TrimmedDuration;

                                                // Shows the track bar once a track exists and sets
                                                // IsClipBarSelected to false, which switches the
                                                // selection away from the clip bar.
                                                TrackBar.Visibility = Visibility.Visible;

                                                IsClipBarSelected = false;
                                        }

                                }

                                // Runs once after the whole batch, so the entire import is
                                // recorded as a single undo step.
                                movieMaker.ResetStreamSource();
                                await AddUndo();
                        }
                        catch (Exception exc)
                        {

                                // Reports the error tagged with this method's name instead of
                                // rethrowing it, so callers do not see the failure.
                                App.DisplayMessage(exc, "AddNewMedia");

                        }
                        finally
                        {
                                PanelMovieplayer.Opacity = 1.0;
                                PanelMovieplayer.IsHitTestVisible = true;
                                App.HideStatusBar();
                        }
                }


                #endregion








                #region Progress Indicator




                /// <summary>
                /// Disables input on the whole page and shows message with zero progress. With
                /// showOnlyCancelButton, the app bar is reduced to a Cancel button; otherwise the
                /// command bar is disabled. Call HideProgressAndEnableAll afterwards to undo these
                /// changes.
                /// </summary>
                private async Task ShowProgressAndDisableAll(string message, bool showOnlyCancelButton)
                {
                        try
                        {
                                PanelMovieplayer.Opacity = 0.3;
                                PanelMovieplayer.IsHitTestVisible = false;
                                IsHitTestVisible = false;
                                StatusBar.ProgressIndicator.Text = message;
                                StatusBar.ProgressIndicator.ProgressValue = 0.0;
                                await StatusBar.ProgressIndicator.ShowAsync();
                                await StatusBar.ShowAsync();


                                if (showOnlyCancelButton)
                                        ShowOkCancelAppButtonsOnly(true, Symbol.Cancel);
                                else
                                        commandBar.IsEnabled = false;

                        }
                        catch (Exception exc)
                        {

                                App.DisplayMessage(exc, "ShowProgressAndDisableAll");

                        }
                }


        #endregion

                /// <summary>
                /// Reverses ShowProgressAndDisableAll by restoring the player, page input and
                /// status bar. With showDefaultAppbar, the default toolbars come back, which also
                /// undoes the Cancel-only bar; otherwise only the command bar is re-enabled.
                /// </summary>
                private async Task HideProgressAndEnableAll(bool showDefaultAppbar)
                {
                        try
                        {


                                PanelMovieplayer.Opacity = 1;
                                PanelMovieplayer.IsHitTestVisible = true;
                                IsHitTestVisible = true;
                                await App.HideStatusBar();


                                if (showDefaultAppbar)
                                        ShowDefaultToolbars(true, false);
                                else
                                        commandBar.IsEnabled = true;
                        }
                        catch (Exception exc)
                        {

                                App.DisplayMessage(exc, "HideProgressAndEnableAll");

                        }
                }



        }
}
