/*
 * Handles the editing commands of the movie timeline: tapping a block to select a clip or
 * background track, copy, cut, paste, delete, moving left or right, image editing and the volume
 * panel. Three shared fields decide what a command acts on: IsClipBarSelected, currentClip and
 * currentTrack. When the clip bar is selected and a clip is set, the clip wins; otherwise the
 * track is used. Most commands pause playback first. Commands that change the composition clear
 * justSaved, record an undo step with AddUndo, and then refresh the ruler or the whole view. Each
 * command catches its own exceptions and reports them through App.DisplayMessage with a label
 * naming the command.
 */
using LorenzRoxSoftware.Audio.MovieMaker;

using Lumia.Imaging;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Adjustments;

using MovieMaker.Common;
using MovieMaker.Gui.Controls;
using MovieMaker.Models;


using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Store;

using Windows.Storage;
using Windows.Storage.FileProperties;

using Windows.Graphics.Imaging;

using Windows.Storage.Streams;
using Windows.Storage.Pickers;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;

using Windows.UI;
using Windows.UI.ViewManagement;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Text;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.IO;

using System.Linq;
using System.Net.NetworkInformation;


using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;

using Windows.Phone.UI.Input;

using Windows.Foundation;
using Windows.Foundation.Collections;

using System.Diagnostics;
using Windows.Devices.Enumeration;
using Windows.Storage.Search;
using Windows.System.Display;
using Windows.System;
using Microsoft.WindowsAzure.MobileServices;
using Windows.UI.Core;
using Windows.Media.Core;
using Windows.Data.Xml.Dom;

using Windows.Data.Json;
#pragma warning disable CS0168

namespace MovieMaker;

public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
{
    /// <summary>
    /// Selects the tapped timeline block and seeks the player to the start of its clip or track.
    /// The block's Tag must hold the composition index of exactly one item; a tag that is not a
    /// number, or that matches no item or several, ends in the catch below.
    /// </summary>
    private void BlockHandler_Tapped(object sender, TappedRoutedEventArgs e)
    {
        try
        {
            // The old value is kept before either branch overwrites IsClipBarSelected, so that the
            // check further down can tell whether the selection moved to the other bar.
            var isCurrentClipBarSelected = IsClipBarSelected;

            // Taps within 250 ms of the time in lastMoviePositionChange are ignored. For example,
            // a second tap 100 ms after the first returns without seeking. Only accepted taps
            // refresh that time.
            if (DateTime.Now.Subtract(lastMoviePositionChange).TotalMilliseconds < 250)
                return;
            lastMoviePositionChange = DateTime.Now;

            var button = (BlockHandler)sender;

            PauseMedia();

            // A block on the clip bar (the silent filler clip included) selects a clip. A block
            // on the track bar selects a background audio track.
            if (button.Parent == ClipBar)
            {
                IsClipBarSelected = true;
                var index = int.Parse(button.Tag.ToString()!);
                var clip = movieMaker.Clips.SingleOrDefault(x => x.IndexInComposition() == index);

                // The flag is raised while code moves the ruler and lowered once the labels are
                // set, so a ValueChanged handler that checks it can tell this move apart from a
                // user drag.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = clip.StartTimeInComposition.TotalMilliseconds;

                mediaPlayer.Position = clip.StartTimeInComposition;
                textBlockPosition.Text
                    = Utils.FormatTime(clip.StartTimeInComposition, true);

                textBlockDuration.Text
                    = Utils.FormatTime(clip.EndTimeInComposition, true);

                // Only when a debugger is attached, the position label gets the clip's index and
                // the clip count appended, for example " [2/5]".
                if (Debugger.IsAttached)
                    textBlockPosition.Text += " [" + clip.IndexInComposition().ToString() + "/" +
                        movieMaker.Clips.Count.ToString() + "]";

                skipSliderRuler_ValueChanged = false;
                // Everything on both bars is cleared first, and only then is the tapped block
                // marked selected and current, so it ends up as the single highlighted block.
                DeselectAllClips(true, true);
                DeselectAllTracks(true, true);
                button.IsSelected = true;
                button.IsCurrent = true;
                currentClip = clip;

            }
            else
            {
                IsClipBarSelected = false;

                var index = int.Parse(button.Tag.ToString()!);
                var track = movieMaker.BackgroundAudioTracks.SingleOrDefault(x => x.IndexInComposition() == index);

                // This mirrors the clip branch. Here the start and end times come from methods on
                // the track, and the position label is formatted from the player position that was
                // just set.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = track.StartTimeInComposition().TotalMilliseconds;

                mediaPlayer.Position = track.StartTimeInComposition();
                textBlockPosition.Text
                    = Utils.FormatTime(mediaPlayer.Position, true);

                textBlockDuration.Text
                    = Utils.FormatTime(track.EndTimeInComposition(), true);

                if (Debugger.IsAttached)
                    textBlockPosition.Text += "[" + track.IndexInComposition().ToString() + "/" +
                        movieMaker.BackgroundAudioTracks.Count.ToString() + "]";

                skipSliderRuler_ValueChanged = false;
                DeselectAllClips(true, true);
                DeselectAllTracks(true, true);
                button.IsSelected = true;
                button.IsCurrent = true;
                currentTrack = track;
            }

            // The new player position is also stored in App.currentPosition.
            App.currentPosition = mediaPlayer.Position;

            // When the selection moves between the clip bar and the track bar, the toolbox
            // category closes and scrolls back to its first item, if it has one.
            if (isCurrentClipBarSelected != IsClipBarSelected)
            {
                ToolBoxcategoryOpened = false;
                if (ListboxToolBox.Items.Count > 0)
                    ListboxToolBox.ScrollIntoView(ListboxToolBox.Items[0], ScrollIntoViewAlignment.Leading);
            }

            // The ruler value, in milliseconds, is turned back into a TimeSpan so the toolbar can
            // update for that position.
            UpdateToolbar(TimeSpan.FromMilliseconds(SliderRuler.Value));

            VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "BlockHandler_Tapped");
        }
    }

    /// <summary>
    /// Opens the title editor with default values. It resets Title, sets the text to "Title" and
    /// the duration slider to 4, takes the font size and family from the reset Title, and hides the
    /// background thumbnail and its remove button. It then switches to TitleState. noChangeFlag is
    /// cleared at the end.
    /// </summary>
    private void ShowTitlePanel()
    {
        try
        {
            PauseMedia();

            currentToolboxItem = ToolBarItemEnum._Add_Title;

            HideAll();

            VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
            ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);

            // Title.Reset must run before its FontSize and FontFamily are read, or the controls
            // would show the previous title's font.
            Title.Reset();
            TextBoxTitleText.Text = "Title";
            SliderTitleDuration.Value = 4;
            SliderFontSize.Value = Title.FontSize;
            txtTitleText.FontFamily = Title.FontFamily;
            ButtonFontFamilyPicker.FontFamily = Title.FontFamily;
            ButtonFontFamilyPicker.Content = "Segoe UI";

            bgTitleThumb.Visibility = Visibility.Collapsed;
            ButtonTitleRemoveImageBg.Visibility = Visibility.Collapsed;

            // Show or hide the background images
            // Checking for low memory devices
            if (Utils.IsLowRamDevice() == true)
            {
                // On low-RAM devices the background-image chooser is collapsed. On other devices
                // its visibility is left as it was.
                TitleBackgroundImageContainer.Visibility = Visibility.Collapsed;
            }


            VisualStateManager.GoToState(this, GUIEditorStates.TitleState.ToString(), true);

            noChangeFlag = false;
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "ShowTitlePanel");
        }
    }

    /// <summary>
    /// Clears the selection flag of every toolbox item. ItemsSource must be an
    /// ObservableCollection&lt;ListBoxToolItem&gt;; any other type fails the cast and is reported.
    /// </summary>
    private void DeselectAllToolboxItems()
    {
        try
        {
            var items = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;

            foreach (var item in items)
            {
                item.IsSelected = false;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "DeselectAllToolboxItems");
        }
    }

    /// <summary>
    /// Puts a clone of the selected clip or track on the clipboard. Both clipboard fields are
    /// cleared first, so at most one of them is held at a time, and the clip bar takes precedence.
    /// When the active toolbox item is Cut, the original is deleted afterwards. The Paste item is
    /// selected last so it is ready to use next.
    /// </summary>
    private void Copy()
    {
        try
        {
            if (movieMaker.IsEmpty)
                return;

            curClipCopied = null;
            curTrackCopied = null;

            PauseMedia();

            if (IsClipBarSelected && currentClip != null)
            {
                DeselectAllTracks(true, true);
                // The current clip is re-selected at the player position before it is cloned, so
                // the clone is taken from the clip under the cursor.
                SelectCurrentClip(mediaPlayer.Position, true);
                curClipCopied = currentClip.Clone();
            }
            else if (currentTrack != null)
            {
                DeselectAllClips(true, true);
                SelectCurrentTrack(mediaPlayer.Position, true);
                curTrackCopied = currentTrack.Clone();
            }

            if (currentToolboxItem == ToolBarItemEnum.Cut)
            {
                // Delete skips its confirmation dialog while currentToolboxItem is Cut. Because
                // Delete is async void, Copy goes on to select Paste without waiting for the
                // removal to finish.
                Delete();
            }

            ToolboxItemPaste.IsSelected = true;
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Copy");
        }
    }

    /// <summary>
    /// Pastes from whichever clipboard field matches the selected bar. The clip clipboard is used
    /// when the clip bar is selected and the track clipboard otherwise, so either one may be null
    /// if the last copy came from the other bar.
    /// </summary>
    async private void Paste()
    {
        DeselectAllToolboxItems();

        if (IsClipBarSelected)
        {
            var ok = await PasteMediaClip(curClipCopied);
            return;
        }

        var ok2 = await PasteTrackClip(curTrackCopied);
    }

    /// <summary>
    /// Opens the image editor on the current clip's file, passing the clip's trimmed duration in
    /// seconds. It returns at once when no clip is current.
    /// </summary>
    async private Task ImageEdit()
    {
        try
        {
            if (currentClip == null)
                return;

            PauseMedia();

            // The editor opens on the clip's image file; its Accept (Image_Edit) replaces the clip.
            var file = await StorageFile.GetFileFromPathAsync(currentClip.FilePath());
            await ShowImageEditor(file, currentClip.TrimmedDuration.TotalSeconds, ToolBarItemEnum.Image_Edit);
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "ImageEdit");
        }
    }

    /// <summary>
    /// Removes the selected clip, or else the selected track, after asking the user. It returns
    /// quietly when the movie is empty or nothing is selected.
    /// </summary>
    async private void Delete()
    {
        try
        {
            if (movieMaker.IsEmpty)
            {
                return;
            }

            PauseMedia();

            ToolBoxcategoryOpened = false;

            // The clip bar takes precedence, as in Copy.
            bool deleteClip = IsClipBarSelected && currentClip != null;
            if (!deleteClip && currentTrack == null)
            {
                return;
            }

            // A cut has just put the item on the clipboard, so only a plain delete asks first.
            if (currentToolboxItem != ToolBarItemEnum.Cut &&
                await App.OkCancelDialog(deleteClip ? "Delete the selected clip ?" : "Delete the selected audio track ?", "delete") != ContentDialogResult.Primary)
            {
                return;
            }

            // From here on the composition changes, so the movie counts as unsaved.
            justSaved = false;

            if (deleteClip)
            {
                await movieMaker.RemoveClip(currentClip);
                // The clip now under the cursor becomes current; with no clips left the track bar
                // takes over.
                currentClip = GetCurrentClip(mediaPlayer.Position);
                IsClipBarSelected = currentClip != null;
            }
            else
            {
                await movieMaker.RemoveTrack(currentTrack);
                // After a track is removed no track is current. The bar selection is left
                // unchanged.
                currentTrack = null;
            }

            // Resetting the toolbox item means the next plain delete asks for confirmation again,
            // even right after a cut.
            currentToolboxItem = ToolBarItemEnum._Undefined;

            // The undo step is recorded after the removal, and only then is the view redrawn at
            // the unchanged player position.
            await AddUndo();
            UpdateAll(mediaPlayer.Position);
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Delete clip failed");
        }
    }

    /// <summary>
    /// The left and right commands both go through MoveSelected, which differ only in the direction
    /// they pass.
    /// </summary>
    async private void MoveRight()
    {
        await MoveSelected(MovieMakerEngine.MoveDirectionEnum.right);
    }
    async private void MoveLeft()
    {
        await MoveSelected(MovieMakerEngine.MoveDirectionEnum.left);
    }

    /// <summary>
    /// Swaps the selected clip, or else the selected track, with its neighbour on that side.
    /// </summary>
    async private Task MoveSelected(MovieMakerEngine.MoveDirectionEnum direction)
    {
        try
        {
            if (movieMaker.IsEmpty)
            {
                return;
            }

            PauseMedia();

            if (IsClipBarSelected && currentClip != null)
            {
                // The engine moves a copy of the clip; the copy is the clip from now on.
                currentClip = movieMaker.MoveClip(currentClip, direction);
            }
            else if (currentTrack != null)
            {
                // Moving a track is awaited, while moving a clip returns its result directly. In
                // both cases the returned item replaces the current one.
                currentTrack = await movieMaker.MoveTrack(currentTrack, direction);
            }
            else
            {
                return;
            }

            justSaved = false;

            await AddUndo();
            // Only the ruler is refreshed after a move, not the whole view as after a delete.
            UpdateSliderRuler(movieMaker);
        }
        catch (Exception ex)
        {
            // The error label names the command that was used, based on the direction.
            App.DisplayMessage(ex, direction == MovieMakerEngine.MoveDirectionEnum.left ? "MoveLeft" : "MoveRight");
        }
    }
    /// <summary>
    /// Opens the volume panel for the current clip. The stored volume is a fraction and the slider
    /// runs from 0 to 100; for example, 0.75 shows as 75 and "75%". noChangeFlag is set here and
    /// cleared by the first slider change. curOriginalVolume keeps the volume from before the edit.
    /// </summary>
    private void ClipVolume()
    {
        try
        {
            if (currentClip == null || movieMaker.IsEmpty)
                return;

            PauseMedia();

            currentToolboxItem = ToolBarItemEnum.AudioLevel;
            noChangeFlag = true;

            HideAll();

            VisualStateManager.GoToState(SliderRuler, GUISliderTransitionStates
                .SliderNotInTransition.ToString(), true);
            VisualStateManager.GoToState(SliderRuler, GUISliderBarStates
                .ExternalBarHidden.ToString(), false);

            VisualStateManager.GoToState(this, GUIEditorStates.
                VolumeState.ToString(), true);

            UpdateSliderRuler(currentClip);
            curOriginalVolume = currentClip.Volume;

            currentToolboxItem = ToolBarItemEnum.AudioLevel;

            // The skip flag is raised around the code-driven setup, so SliderVolume_ValueChanged
            // returns early and neither clears noChangeFlag nor writes the volume back.
            skipSliderVolume_ValueChanged = true;
            SliderVolume.Minimum = 0;
            SliderVolume.Maximum = 100;
            SliderVolume.Value = currentClip.Volume * 100;
            skipSliderVolume_ValueChanged = false;
            TextBlockVolume.Text = SliderVolume.Value.ToString() + "%";

            // The icon shows mute when the volume is exactly 0 and a speaker icon otherwise.
            if (SliderVolume.Value == 0)
            {
                IconMute.Icon = new SymbolIcon(Symbol.Mute);
            }
            else
            {
                IconMute.Icon = new SymbolIcon(Symbol.Volume);
            }

            TextBlockPageTitle.Text = "CLIP AUDIO LEVEL";
            ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);

        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "ClipVolume");
        }
    }
    /// <summary>
    /// Chooses the clip or track volume panel using the same precedence as the other commands. It
    /// does nothing when neither a clip nor a track is selected.
    /// </summary>
    private void Volume()
    {
        if (IsClipBarSelected && currentClip != null)
        {
            ClipVolume();
            return;
        }
        if (currentTrack != null)
        {
            TrackVolume();
        }
    }
    /// <summary>
    /// Works like ClipVolume but for the current track, with its own page title and error label.
    /// </summary>
    private void TrackVolume()
    {
        try
        {
            if (currentTrack == null)
                return;

            PauseMedia();
            currentToolboxItem = ToolBarItemEnum.AudioLevel;
            noChangeFlag = true;

            HideAll();

            VisualStateManager.GoToState(SliderRuler, GUISliderTransitionStates
                .SliderNotInTransition.ToString(), true);
            VisualStateManager.GoToState(SliderRuler, GUISliderBarStates
                .ExternalBarHidden.ToString(), false);

            VisualStateManager.GoToState(this, GUIEditorStates.
                VolumeState.ToString(), true);

            UpdateSliderRuler(currentTrack);
            curOriginalVolume = currentTrack.Volume;

            currentToolboxItem = ToolBarItemEnum.AudioLevel;

            skipSliderVolume_ValueChanged = true;
            SliderVolume.Minimum = 0;
            SliderVolume.Maximum = 100;
            SliderVolume.Value = currentTrack.Volume * 100;
            skipSliderVolume_ValueChanged = false;
            TextBlockVolume.Text = SliderVolume.Value.ToString() + "%";

            if (SliderVolume.Value == 0)
            {
                IconMute.Icon = new SymbolIcon(Symbol.Mute);
            }
            else
            {
                IconMute.Icon = new SymbolIcon(Symbol.Volume);
            }

            TextBlockPageTitle.Text = "TRACK AUDIO LEVEL";
            ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);

        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "AudioLevel");
        }
    }
    /// <summary>
    /// Applies the slider value to the current clip or track as a fraction, so a value of 40
    /// becomes a volume of 0.4. It then nudges the player. Changes made by code while the skip flag
    /// is raised are ignored.
    /// </summary>
    private void SliderVolume_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
    {
        try
        {
            if (skipSliderVolume_ValueChanged)
                return;

            // Playback is paused only if it is running, so a paused player is not paused again.
            if (mediaPlayer.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing)
                PauseMedia();

            // Any user change marks the panel as edited.
            noChangeFlag = false;

            // The volume is written only while the AudioLevel item is active, but the player nudge
            // below runs on every accepted change.
            if (currentToolboxItem == ToolBarItemEnum.AudioLevel)
            {
                if (SliderVolume.Value == 0)
                {
                    IconMute.Icon = new SymbolIcon(Symbol.Mute);
                }
                else
                {
                    IconMute.Icon = new SymbolIcon(Symbol.Volume);
                }

                if (IsClipBarSelected)
                {
                    if (currentClip != null)
                        currentClip.Volume = SliderVolume.Value / 100;
                }
                else
                {
                    if (currentTrack != null)
                        currentTrack.Volume = SliderVolume.Value / 100;
                }

                // The label truncates the new value, so 66.7 shows as "66%".
                TextBlockVolume.Text = ((int)e.NewValue).ToString() + "%";
            }

            // This is to force the media player to refresh.
            if (mediaPlayer.Position.TotalMilliseconds > 10)
                mediaPlayer.Position -= TimeSpan.FromMilliseconds(1);
            else
                mediaPlayer.Position = TimeSpan.Zero;
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "SliderStretchRate_ValueChanged");
        }
    }
    /// <summary>
    /// Nothing happens when a drag on the volume slider ends, because every change is already
    /// applied in ValueChanged.
    /// </summary>
    private void SliderVolume_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
    {
    }

}
