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
    private void BlockHandler_Tapped(object sender, TappedRoutedEventArgs e)
    {
        try
        {
            // Taken before the tap changes the bar selection, so the toolbox can be reset further
            // down when the user moves between the clip bar and the track bar.
            var isCurrentClipBarSelected = IsClipBarSelected;

            // Taps that come within 250 ms of the previous accepted one are dropped. The timestamp
            // is updated only for taps that pass this check.
            if (DateTime.Now.Subtract(lastMoviePositionChange).TotalMilliseconds < 250)
                return;
            lastMoviePositionChange = DateTime.Now;

            var button = (BlockHandler)sender;

            PauseMedia();

            // These types sit on the clip bar. Every other block type is handled as a background
            // audio track.
            if (button.ClipType == MediaTypeEnum.Video ||
                button.ClipType == MediaTypeEnum.BlackVideo ||
                button.ClipType == MediaTypeEnum.Image ||
                button.ClipType == MediaTypeEnum.ClipTransition ||
                button.ClipType == MediaTypeEnum.Title)
            {
                IsClipBarSelected = true;
                var index = int.Parse(button.Tag.ToString()!);
                // SingleOrDefault throws if two clips report the same index, so composition
                // indices must be unique. The catch below reports that case.
                var clip = movieMaker.Clips.SingleOrDefault(x => x.IndexInComposition() == index);

                // Stops the ruler's ValueChanged handler from reacting to this value change made
                // in code. It is cleared again once the position and labels are set.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = clip.StartTimeInComposition.TotalMilliseconds;

                mediaPlayer.Position = clip.StartTimeInComposition;
                textBlockPosition.Text
                    = Utils.FormatTime(clip.StartTimeInComposition, true);

                textBlockDuration.Text
                    = Utils.FormatTime(clip.EndTimeInComposition, true);

                if (Debugger.IsAttached)
                    textBlockPosition.Text += " [" + clip.IndexInComposition().ToString() + "/" +
                        movieMaker.Clips.Count.ToString() + "]";

                skipSliderRuler_ValueChanged = false;
                // Everything is deselected first so that the select and current flags set next on
                // the tapped block stay in place.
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

            App.currentPosition = mediaPlayer.Position;

            // When the selection moves between the clip bar and the track bar, the toolbox
            // category closes and scrolls back to its first item. Items[0] needs at least one
            // item; with none, the catch below reports the error.
            if (isCurrentClipBarSelected != IsClipBarSelected)
            {
                ToolBoxcategoryOpened = false;
                ListboxToolBox.ScrollIntoView(ListboxToolBox.Items[0], ScrollIntoViewAlignment.Leading);
            }

            UpdateToolbar(TimeSpan.FromMilliseconds(SliderRuler.Value));

            VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "BlockHandler_Tapped");
        }
    }

    private void ShowTitlePanel()
    {
        try
        {
            PauseMedia();

            currentToolboxItem = ToolBarItemEnum._Add_Title;

            HideAll();

            VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
            ShowOkCancelAppButtonsOnly(false, Symbol.Cancel);

            Title.Reset();
            TextBoxTitleText.Text = "Title";
            // A new title starts with the text "Title", a duration slider value of 4, and the font
            // size and family from the reset Title.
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
                TitleBackgroundImageContainer.Visibility = Visibility.Collapsed;
            }


            VisualStateManager.GoToState(this, GUIEditorStates.TitleState.ToString(), true);

            // Unlike the volume panels, which open with noChangeFlag true and clear it on the
            // first slider move, the title panel opens with it false.
            noChangeFlag = false;
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "ShowTitlePanel");
        }
    }

    private void DeselectAllToolboxItems()
    {
        try
        {
            // The cast requires ItemsSource to be an ObservableCollection of ListBoxToolItem;
            // anything else ends in the catch.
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

    private void Copy()
    {
        try
        {
            if (movieMaker.IsEmpty)
                return;

            // Both clipboards are cleared so that only the latest copy, clip or track, is held.
            curClipCopied = null;
            curTrackCopied = null;

            PauseMedia();

            // The clip bar takes precedence; a track is copied only when the clip bar is not
            // selected or no clip is current.
            if (IsClipBarSelected && currentClip != null)
            {
                DeselectAllTracks(true, true);
                SelectCurrentClip(mediaPlayer.Position, true);
                curClipCopied = currentClip.Clone();
            }
            else if (currentTrack != null)
            {
                DeselectAllClips(true, true);
                SelectCurrentTrack(mediaPlayer.Position, true);
                curTrackCopied = currentTrack.Clone();
            }

            // Cut is a copy followed by Delete. For one selected item, Delete sends Cut to the
            // edit action.
            if (currentToolboxItem == ToolBarItemEnum.Cut)
            {
                Delete();
            }

            ToolboxItemPaste.IsSelected = true;
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Copy");
        }
    }

    async private void Paste()
    {
        DeselectAllToolboxItems();

        // The bar that is selected at paste time decides which clipboard is used.
        if (IsClipBarSelected)
        {
            var ok = await PasteMediaClip(curClipCopied);
            return;
        }

        var ok2 = await PasteTrackClip(curTrackCopied);
    }

    async private Task ImageEdit()
    {
        GridEdit.Visibility = Visibility.Collapsed;
        ButtonStretch37.IsEnabled = false;
        ButtonStretch54.IsEnabled = false;
        ButtonStretch169.IsEnabled = false;
        ButtonStretch916.IsEnabled = false;
        ButtonStretch32.IsEnabled = false;

        await ShowProgressAndDisableAll(message: AppResources.ToolBoxMediaImageEditingInProgress);

        ToolboxItemEdit_Action();

        ConfirmDialog.DialogCancelled += (o, args) =>
        {
            DeselectAllToolboxItems();
        };

        Action action = () =>
        {
            ConfirmDialog.DialogHeader = AppResources.ToolBoxMediaEditImageTool;
            return;
        };

        await ConfirmDialog.DisplayDialogAsync(action);
    }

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
            // The clip list is reloaded before SelectedItems is read below.
            await ListMediaClips_Loaded(sender: null, routedEventArgs: null);

            bool ok = false;

            // A Cut with fewer than two selected items opens the edit action and deletes nothing.
            if (currentToolboxItem == ToolBarItemEnum.Cut &&
                ListViewMediaClips.SelectedItems.Count < 2)
            {
                ToolboxItemEdit_Action();
                return;
            }

            if (ListViewMediaClips.SelectedItems.Count < 2)
            {
                // The confirmation appears only while App.MessageBoxResult is None. Any other
                // value counts as already confirmed.
                if (App.MessageBoxResult == MessageBoxResult.None)
                {
                    var messageBoxResult = await MessageBox.ShowAsync(AppResources.ToolBoxMediaDeleteMediaConfirmation,
                         AppResources.ToolBoxMediaDeleteMedia, MessageBoxButton.OKCancel);

                    if (messageBoxResult == MessageBoxResult.OK)
                        ok = true;
                    else
                        ok = false;
                }
                else
                {
                    ok = true;
                }
            }
            else
            {
                string text = string.Format(AppResources.ToolBoxMediaDeleteSelectedItemsConfirmation,
                    ListViewMediaClips.SelectedItems.Count);

                if (App.MessageBoxResult == MessageBoxResult.None)
                {
                    var messageBoxResult = await MessageBox.ShowAsync(text, AppResources.ToolBoxMediaDeleteMedia,
                        MessageBoxButton.OKCancel);

                    if (messageBoxResult == MessageBoxResult.OK)
                        ok = true;
                    else
                        ok = false;
                }
                else
                {
                    ok = true;
                }

                if (App.MessageBoxResult == MessageBoxResult.OK)
                {
                    var clipCount = movieMaker.Clips.Count;
                    int x;

                    foreach (MediaClipModel item in ListViewMediaClips.SelectedItems)
                    {
                        // An index inside the clip count is removed where it is; any other index
                        // removes position 1.
                        if ((x = item.IndexInComposition()) < clipCount)
                            await movieMaker.RemoveClipAt(x);
                        else
                            await movieMaker.RemoveClipAt(1);
                    }
                }
            }

            if (ok)
            {
                UpdateMediaClipList(movieMaker.Clips);

                // The tag-to-index map is rebuilt after the deletion. Dictionary.Add throws on a
                // repeated tag, so background track tags must be unique.
                BackgroundTagsToIndex = new Dictionary<string, int>();
                var tracks = movieMaker.BackgroundAudioTracks;
                for (int i = 0; i < tracks.Count; i++)
                {
                    var item = tracks[i];
                    BackgroundTagsToIndex.Add(item.Tag, item.IndexInComposition());
                }

                CloseToolbox();
                DisplayToolbarHighlight(null, visibile: false);
                DisplayToolbarSplit(null, visibile: false);

                currentClip = null;

                // A new edit clears the redo history before RemoveClip is pushed for undo.
                RedoStack.Clear();
                UndoStack.Push(UndoRedoEnum.RemoveClip);

                ToolbarNeedSetup = true;
                CloseToolbox();
                await HideProgressAndEnableAll();
            }
            else
            {
                await HideProgressAndEnableAll();
                currentToolboxItem = ToolBarItemEnum.Undefined;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "Delete clip failed");
            await HideProgressAndEnableAll();
        }
    }

    async private void MoveRight()
    {
        try
        {
            if (currentToolboxItem == ToolBarItemEnum.MoveClipToRight)
            {
                var currentTrackIndex = currentTrack.IndexInComposition();
                var currentClipIndex = currentClip.IndexInComposition();
                var tracksCount = movieMaker.BackgroundAudioTracks.Count;
                var clipsCount = movieMaker.Clips.Count;

                if (IsClipBarSelected)
                {
                    // Clips move two positions at a time and tracks one. At index clipsCount - 2 a
                    // clip counts as the last movable one, and the move-left action runs instead.
                    if (currentClipIndex == (clipsCount - 2))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentClipIndex < (clipsCount - 1))
                    {
                        if (await movieMaker.MoveClipTo(currentClipIndex, currentClipIndex + 2))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.Clips.Count; i++)
                            {
                                // Writing each element back to its own slot raises a replace
                                // notification for every item, so bound views refresh.
                                movieMaker.Clips[i] = movieMaker.Clips[i];
                            }

                            SelectCurrentClip(mediaPlayer.Position, retry: true);
                            currentClip.IsCursorOver = false;

                            UpdateMediaClipList(movieMaker.Clips);
                        }
                    }
                }
                else
                {
                    if (currentTrackIndex == (tracksCount - 2))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentTrackIndex < (tracksCount - 1))
                    {
                        if (await movieMaker.MoveTrackTo(currentTrackIndex, currentTrackIndex + 1))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.BackgroundAudioTracks.Count; i++)
                            {
                                movieMaker.BackgroundAudioTracks[i] = movieMaker.BackgroundAudioTracks[i];
                            }

                            SelectCurrentTrack(mediaPlayer.Position, retry: true);
                            currentTrack.IsCursorOverClip = false;

                            UpdateMediaClipList(movieMaker.BackgroundAudioTracks);
                        }
                    }
                }

                // After the ruler update, the 0.1 ms nudge changes its value so that its
                // ValueChanged handler runs.
                UpdateSliderRuler(TimeSpan.Zero);
                SliderRuler.Value += 0.1;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "MoveRight");
        }
    }
    async private void MoveLeft()
    {
        try
        {
            if (currentToolboxItem == ToolBarItemEnum.MoveClipToLeft)
            {
                var currentTrackIndex = currentTrack.IndexInComposition();
                var currentClipIndex = currentClip.IndexInComposition();

                if (IsClipBarSelected)
                {
                    // A clip below index 2 cannot move two places left, and a single clip has
                    // nowhere to go. In both cases the move-left action runs instead.
                    if ((currentClipIndex < 2) || ((currentClipIndex > 0) && (movieMaker.Clips.Count <= 1)))
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentClipIndex > 0)
                    {
                        if (await movieMaker.MoveClipTo(currentClipIndex, currentClipIndex - 2))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.Clips.Count; i++)
                            {
                                movieMaker.Clips[i] = movieMaker.Clips[i];
                            }

                            UpdateMediaClipList(movieMaker.Clips);
                            SelectCurrentClip(mediaPlayer.Position, retry: true);
                            currentClip.IsCursorOver = false;
                        }
                    }
                }
                else
                {
                    // The first track cannot move left.
                    if (currentTrackIndex < 1)
                    {
                        DeselectAllToolboxItems();
                        ToolboxItemMoveClipLeft_Action();
                        return;
                    }

                    if (currentTrackIndex > 0)
                    {
                        if (await movieMaker.MoveTrackTo(currentTrackIndex, currentTrackIndex - 1))
                        {
                            // Force to update the data bindings?
                            for (int i = 0; i < movieMaker.BackgroundAudioTracks.Count; i++)
                            {
                                movieMaker.BackgroundAudioTracks[i] = movieMaker.BackgroundAudioTracks[i];
                            }

                            UpdateMediaClipList(movieMaker.BackgroundAudioTracks);
                            SelectCurrentTrack(mediaPlayer.Position, retry: true);
                            currentTrack.IsCursorOverClip = false;
                        }
                    }
                }

                UpdateSliderRuler(TimeSpan.Zero);
                SliderRuler.Value -= 0.1;
            }
        }
        catch (Exception ex)
        {
            App.DisplayMessage(ex, "MoveLeft");
        }
    }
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
            // Records the level before any slider edit.
            curOriginalVolume = currentClip.Volume;

            currentToolboxItem = ToolBarItemEnum.AudioLevel;

            // Keeps the ValueChanged handler from writing back to the clip while the slider range
            // and value are set here.
            skipSliderVolume_ValueChanged = true;
            SliderVolume.Minimum = 0;
            SliderVolume.Maximum = 100;
            // Volume is held as 0 to 1 and shown as a percentage; 0.75 shows as 75.
            SliderVolume.Value = currentClip.Volume * 100;
            skipSliderVolume_ValueChanged = false;
            // The full slider value is shown here, so a level such as 0.375 reads "37.5%". The
            // ValueChanged handler truncates to whole numbers.
            TextBlockVolume.Text = SliderVolume.Value.ToString() + "%";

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
    private void Volume()
    {
        // The clip bar takes precedence; track volume opens only when no clip is current or the
        // track bar is selected.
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
    private void SliderVolume_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
    {
        try
        {
            if (skipSliderVolume_ValueChanged)
                return;

            // Playback pauses while the level is being changed.
            if (mediaPlayer.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing)
                PauseMedia();

            noChangeFlag = false;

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

                // The slider percentage is written to whichever bar is selected; 40 becomes 0.4.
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
    private void SliderVolume_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
    {
    }

}
