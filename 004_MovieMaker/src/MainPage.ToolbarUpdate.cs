/*
 * Builds the page's context-sensitive button sets and keeps them in step with playback.
 * UpdateOverlayButtons fills the primary or secondary overlay collections, depending on the kind
 * of button tapped, and switches the matching visual state; Overlay_Tapped closes the overlay
 * again. UpdateToolbar rebuilds the toolbox list for a timeline position, reading shared page
 * state such as IsClipBarSelected, currentClip, currentTrack, ToolBoxcategoryOpened and
 * dataSourceToolbarItems. CanAddToolboxItem decides which main-bar tools apply.
 * ButtonPrevFrame_Click steps back one frame and moves the toolbar, the player, the time label and
 * the slider together.
 */
using Lumia.Imaging;
using MovieMaker.Common;
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Contacts.Provider;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;


namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Chooses the menu by the exact runtime type of sender: GetType() == typeof(...) does not
        /// match subclasses. A sender of any other type leaves both collections and the visual
        /// state unchanged. Failures are reported through App.DisplayMessage and not rethrown.
        /// </summary>
        private void UpdateOverlayButtons(object sender)
        {
            try
            {
                // Playback is paused before a menu opens, so the position does not move while the
                // user picks a command.
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    PauseMedia();
                }

                if (sender.GetType() == typeof(AppBarButton))
                {
                    // Cleared first, so each tap replaces the menu instead of appending to it. A
                    // button matching none of the four branches leaves the list empty, but the
                    // primary state is still entered.
                    dataSourcePrimaryButtonsItems.Clear();
                    var button = (AppBarButton)sender;

                    if (button == AppBarButtonTools)
                    {
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.mergeAllClips) { Title = "all clips" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.muteAllClips) { Title = "all clips" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.changeAllImageDurations) { Title = "all images" });
                    }
                    else if (button == AppBarButtonSave)
                    {
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.grabMp3) { Title = "save mp3" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.saveProject) { Title = "save prj" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.MMConsole) { Title = "wifi link" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.encodeVideo) { Title = "save video" });
                    }
                    else if (button == AppBarButtonAdd)
                    {
                        // The Titles "audio" and "pic/video" are the keys the OverlayButton branch
                        // below matches on, so renaming these labels would stop their submenus
                        // from opening.
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.addTitle) { Title = "title" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.addTrack) { Title = "audio" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.addClip) { Title = "pic/video" });
                    }
                    else if (button == AppBarButtonShare)
                    {
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.InstagramUpload) { Title = "instagram" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.YouTubeUpload) { Title = "youtube" });
                        dataSourcePrimaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.share) { Title = "fb/mail/all" });
                    }

                    // Runs after the collection is filled, so the primary overlay appears with its
                    // final items.
                    VisualStateManager.GoToState(this, GUIOverlayControlStates.OverlayPrimaryState.ToString(), true);
                }
                else if (sender.GetType() == typeof(OverlayButton))
                {
                    // Any Title other than "pic/video" or "audio" leaves the secondary list empty,
                    // yet the secondary state below is still entered.
                    dataSourceSecondaryButtonsItems.Clear();
                    var button = (OverlayButton)sender;

                    // Matched on the exact, case-sensitive label text and not on the button's
                    // OverlayButtonEnum value.
                    if (button.Title == "pic/video")
                    {
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.videoCamera) { Title = "camera" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.YouTubeDownloadVideo) { Title = "youtube" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.addClipFromPhone) { Title = "browse" });
                    }
                    else if (button.Title == "audio")
                    {
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.voiceNote) { Title = "mic" });
                        // The audio entries are given explicit icons loaded from packaged ms-appx
                        // assets; the pic/video entries set no Icon here.
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.AudioSoundLibrary) { Icon = new BitmapImage(new Uri("ms-appx:///Assets/icons/OverlayButtons/AudioSoundLibrary.png")), Title = "sound effects" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.TrackLibrary) { Icon = new BitmapImage(new Uri("ms-appx:///Assets/icons/OverlayButtons/TrackLibrary.png")), Title = "ambient" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.ExclusiveTrackLibrary) { Icon = new BitmapImage(new Uri("ms-appx:///Assets/icons/OverlayButtons/ExclusiveTrackLibrary.png")), Title = "exclusive tracks" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.YouTubeDownloadTrack) { Icon = new BitmapImage(new Uri("ms-appx:///Assets/icons/OverlayButtons/YouTubeDownloadVideo.png")), Title = "youtube" });
                        dataSourceSecondaryButtonsItems.Add(new OverlayButton(OverlayButtonEnum.addTrackFromPhone) { Icon = new BitmapImage(new Uri("ms-appx:///Assets/icons/OverlayButtons/addTrackFromPhone.png")), Title = "browse" });
                    }

                    VisualStateManager.GoToState(this, GUIOverlayControlStates.OverlaySecondaryState.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                // The handler name is passed along with the exception, and execution continues
                // after the message.
                App.DisplayMessage(ex, "UpdateOverlayButtons");
            }
        }

        private void igUploader_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// Dismissing the overlay restores the default toolbars, hides the cancel button and
        /// returns to the visual state with no overlay.
        /// </summary>
        private void Overlay_Tapped(object sender, TappedRoutedEventArgs e)
        {
            ShowDefaultToolbars(true, false);
            AppBarButtonCancel.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
        }
        /// <summary>
        /// Works in two modes. With a toolbox category open, it shows the transitions for a
        /// selected clip or a single audio fade item for a selected track, labelled by where
        /// position falls. Otherwise it computes the allowed main-bar tools and merges them into
        /// the bound collection in place. Any exception is shown and swallowed.
        /// </summary>
        private void UpdateToolbar(TimeSpan position)
        {
            try
            {
                #region ClipBarItem 
                if (ToolBoxcategoryOpened)
                {
                    // A null ItemsSource casts to null, and the track branch handles that. An
                    // ItemsSource of another type throws here and ends up in the catch.
                    var source = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;

                    if (IsClipBarSelected)
                    {
                        currentToolboxItem = ToolBarItemEnum.Transitions_Category;

                        // The list is rebuilt on every call. The RemoveAt calls below rely on this
                        // order: Fade_TR at index 0 and CrossFade_TR at index 1.
                        var transitionList = new ObservableCollection<ListBoxToolItem>();
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.Fade_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.CrossFade_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.Fold3D_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.Twist3D_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.Slide_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.Stripe_TR));
                        transitionList.Add(new ListBoxToolItem(ToolBarItemEnum.ZoomRotate_TR));
                        source = transitionList;
                        ListboxToolBox.ItemsSource = source;

                        // First clip, first half: CrossFade is dropped and Fade is relabelled
                        // "Fade In", leaving six items. For example, with a trimmed duration of
                        // 4000 ms, a position of 1500 ms is not above 2000 ms and takes this path.
                        // The test compares against zero, the start of the movie.
                        if (currentClip.IndexInComposition() == 0)
                        {
                            if (position <= TimeSpan.FromMilliseconds(currentClip.TrimmedDuration.TotalMilliseconds / 2))
                            {
                                source.RemoveAt(1);
                                source[0].Title = "Fade In";
                                return;
                            }
                        }

                        // Last clip, second half: a movie of 20 s with a 6 s last clip gives Fade
                        // Out for positions after 17 s. With a single clip, the first-half check
                        // above runs first and returns.
                        if (currentClip.IndexInComposition() == movieMaker.Clips.Count() - 1)
                        {
                            if (position > movieMaker.Duration - TimeSpan.FromMilliseconds(currentClip.TrimmedDuration.TotalMilliseconds / 2))
                            {
                                source.RemoveAt(1);
                                source[0].Title = "Fade Out";
                                return;
                            }
                        }

                        // Middle positions remove Fade, so CrossFade becomes the first entry.
                        source.RemoveAt(0);
                    }
                    else if (currentTrack != null)
                    {
                        // A track shows one fade item whose Title changes. An existing list is
                        // reused only if it already contains an AudioFade_TR item; otherwise a
                        // one-item list is built and bound.
                        currentToolboxItem = ToolBarItemEnum.AudioFade_TR;

                        if (source == null || source.FirstOrDefault(x => x.Type == ToolBarItemEnum.AudioFade_TR) == null)
                        {
                            var fadeItemList = new ObservableCollection<ListBoxToolItem>();
                            fadeItemList.Add(new ListBoxToolItem(ToolBarItemEnum.AudioFade_TR));
                            source = fadeItemList;
                            ListboxToolBox.ItemsSource = source;
                        }

                        // Taken as the fade item, which is true for the one-item list built just
                        // above.
                        var fadeItem = source[0];

                        var index = currentTrack.IndexInComposition();

                        // For a track running past the movie's end, the fade-out zone is half of
                        // the part of the track inside the movie. A movie of 30 s and a track
                        // starting at 20 s give endTime = 5 s, so Fade Out applies once position
                        // passes the player's NaturalDuration minus 5 s.
                        if (currentTrack.EndTimeInComposition() > movieMaker.Duration)
                        {
                            TimeSpan endTime = TimeSpan.FromMilliseconds((movieMaker.Duration - currentTrack.StartTimeInComposition()).TotalMilliseconds / 2);

                            if (position > mediaPlayer.NaturalDuration.TimeSpan - endTime)
                            {
                                fadeItem.Title = "Fade Out";
                                ListboxToolBox.ItemsSource = source;

                                return;
                            }
                        }

                        // A position next to a neighbouring track, as IsNextToNeighbourTrack
                        // reports, takes priority over the fade in/out split. Titles are assigned
                        // only when they differ, so an unchanged label is not written again.
                        if (IsNextToNeighbourTrack(position, true))
                        {
                            if (fadeItem.Title != "Cross Fade")
                            {
                                fadeItem.Title = "Cross Fade";
                            }
                        }
                        else
                        {
                            // The split point is the middle of the track's trimmed span. A track
                            // starting at 10 s with 8 s trimmed shows Fade In up to 14 s and Fade
                            // Out after that.
                            if (position <= currentTrack.StartTimeInComposition() + TimeSpan.FromMilliseconds(currentTrack.TrimmedDuration.TotalMilliseconds / 2))
                            {
                                if (fadeItem.Title != "Fade In")
                                {
                                    fadeItem.Title = "Fade In";
                                }
                            }
                            else if (fadeItem.Title != "Fade Out")
                            {
                                fadeItem.Title = "Fade Out";
                            }
                        }
                        ListboxToolBox.ItemsSource = source;
                    }
                }
                #endregion

                #region MainBarItems
                else
                {
                    // Collects every ToolBarItemEnum value whose name does not start with "_" and
                    // that CanAddToolboxItem allows. Each one is pre-marked, and the flag records
                    // any type not yet on the bar.
                    ObservableCollection<ListBoxToolItem> source = new ObservableCollection<ListBoxToolItem>();
                    Boolean areItemsDifferent = false;

                    foreach (ToolBarItemEnum type in Enum.GetValues(typeof(ToolBarItemEnum)))
                    {
                        if (!type.ToString().StartsWith("_") && CanAddToolboxItem(type, position))
                        {
                            var item = new ListBoxToolItem(type) { Marked = true };
                            source.Add(item);

                            if (dataSourceToolbarItems.FirstOrDefault(x => x.Type == type) == null)
                            {
                                areItemsDifferent = true;
                            }
                        }
                    }

                    // pokusaj smanjivanja ucestalosti azuriranja alatne trake

                    if (!areItemsDifferent && source.Count == dataSourceToolbarItems.Count)
                    {
                        return;
                    }

                    // From here on, edits apply to the collection the list box is bound to, so
                    // items that stay keep their existing instances.
                    dataSourceToolbarItems = (ObservableCollection<ListBoxToolItem>)ListboxToolBox.ItemsSource;

                    #region  Add / remove items

                    // The five context-dependent entries are always taken out first. Any that are
                    // still allowed are re-added by the merge below, which puts them at the end of
                    // the bar.
                    var contextItem = dataSourceToolbarItems.FirstOrDefault(x => x.Type == ToolBarItemEnum.Merge_Ext);

                    if (contextItem != null)
                    {
                        dataSourceToolbarItems.Remove(contextItem);
                    }

                    contextItem = dataSourceToolbarItems.FirstOrDefault(x => x.Type == ToolBarItemEnum.Merge_Int);

                    if (contextItem != null)
                    {
                        dataSourceToolbarItems.Remove(contextItem);
                    }

                    contextItem = dataSourceToolbarItems.FirstOrDefault(x => x.Type == ToolBarItemEnum.Effects_Category);

                    if (contextItem != null)
                    {
                        dataSourceToolbarItems.Remove(contextItem);
                    }

                    contextItem = dataSourceToolbarItems.FirstOrDefault(x => x.Type == ToolBarItemEnum.Effects2_Category);

                    if (contextItem != null)
                    {
                        dataSourceToolbarItems.Remove(contextItem);
                    }


                    contextItem = dataSourceToolbarItems.FirstOrDefault(x => x.Type == ToolBarItemEnum.Transitions_Category);

                    if (contextItem != null)
                    {
                        dataSourceToolbarItems.Remove(contextItem);
                    }

                    if (dataSourceToolbarItems != null)
                    {
                        // A mark-and-sweep pass. Everything is unmarked, each candidate already
                        // present is marked again, new candidates are added, and whatever stays
                        // unmarked is removed.
                        foreach (ListBoxToolItem item in dataSourceToolbarItems)
                        {
                            item.Marked = false;
                        }

                        foreach (ListBoxToolItem item in source)
                        {
                            ListBoxToolItem exists = dataSourceToolbarItems.FirstOrDefault(x => x.Type == item.Type);

                            if (exists == null)
                            {
                                bool added = false;

                                // Merge_Int is placed right after Merge_Ext when Merge_Ext sits
                                // anywhere except the last index. If Merge_Ext is last, the plain
                                // Add below still puts Merge_Int directly after it.
                                if (item.Type == ToolBarItemEnum.Merge_Int)
                                {
                                    for (int i = 0; i < dataSourceToolbarItems.Count - 1; i++)
                                    {
                                        if (dataSourceToolbarItems[i].Type == ToolBarItemEnum.Merge_Ext)
                                        {
                                            added = true;
                                            dataSourceToolbarItems.Insert(i + 1, item);
                                            break;
                                        }
                                    }
                                }

                                if (!added)
                                {
                                    dataSourceToolbarItems.Add(item);
                                }
                            }
                            else
                            {
                                exists.Marked = true;
                            }
                        }

                        // ToList takes a snapshot first, because removing items while enumerating
                        // the ObservableCollection itself would throw.
                        foreach (ListBoxToolItem item in dataSourceToolbarItems.Where(x => !x.Marked).ToList())
                        {
                            dataSourceToolbarItems.Remove(item);
                        }
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "UpdateToolbar");
            }
        }
        /// <summary>
        /// Returns whether tool t belongs on the main bar at position. Names ending in _FX or _TR
        /// are never allowed. Clip rules apply only when the clip bar is selected and currentClip
        /// is set; track rules apply only otherwise when currentTrack is set. With neither
        /// selected, every other type is allowed.
        /// </summary>
        private Boolean CanAddToolboxItem(ToolBarItemEnum t, TimeSpan position)
        {
            // Movie and TextBoxOverlay name editor modes, not tools.
            if (t == ToolBarItemEnum.Movie || t == ToolBarItemEnum.TextBoxOverlay)
            {
                return false;
            }
            if (t.ToString().EndsWith("_FX") || t.ToString().EndsWith("_TR"))
            {
                return false;
            }
            else if (IsClipBarSelected && currentClip != null)
            {
                // Video clips exclude the image-only tools. Image clips exclude the tools that
                // need a time span or an audio stream.
                if (currentClip.MediaType() == MediaTypeEnum.Video)
                {
                    if (t == ToolBarItemEnum._All_Durations || t == ToolBarItemEnum.Image_Edit)
                    {
                        return false;
                    }
                }
                if (currentClip.MediaType() == MediaTypeEnum.Image)
                {
                    if (t == ToolBarItemEnum.Still_Frame || t == ToolBarItemEnum._Mute_Clips ||
                        t == ToolBarItemEnum.AudioLevel || t == ToolBarItemEnum.Split ||
                         t == ToolBarItemEnum.Crop || t == ToolBarItemEnum.Trim || t == ToolBarItemEnum.Detach)
                    {
                        return false;
                    }
                }

                // The inner merge is refused when IsAtStartOrEndMovie, called with 100, reports
                // that position is at the movie's start or end. Adding silence is never offered
                // while a clip is selected.
                if (t == ToolBarItemEnum.Merge_Int)
                {
                    if (IsAtStartOrEndMovie(position, 100))
                    {
                        return false;
                    }
                }
                else if (t == ToolBarItemEnum._AddSilence)
                {
                    return false;
                }
            }
            else if (currentTrack != null)
            {
                // A selected track hides all clip, image, merge, title, detach and effect tools.
                if (t == ToolBarItemEnum.Image_Edit || t == ToolBarItemEnum._All_Durations || t == ToolBarItemEnum._Mute_Clips ||
                    t == ToolBarItemEnum.Still_Frame || t == ToolBarItemEnum.Merge_Int || t == ToolBarItemEnum.Merge_Ext ||
                    t == ToolBarItemEnum._Add_Title || t == ToolBarItemEnum.Detach || t == ToolBarItemEnum.Effects_Category ||
                    t == ToolBarItemEnum.Effects2_Category)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Steps back by the frame duration at the player's current position, treating slider
        /// values as milliseconds, and does nothing for an empty movie. For example, a slider at
        /// 1000 with a 33.3 ms frame moves to 966.7. A slider at 20 with a minimum of 0 is clamped
        /// to 0.
        /// </summary>
        private void ButtonPrevFrame_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (App.movieMaker.IsEmpty)
                {
                    return;
                }

                double diff = GetFrameDuration(mediaPlayer.Position).TotalMilliseconds;
                double d = SliderRuler.Value - diff;

                if (d <= SliderRuler.Minimum)
                {
                    d = SliderRuler.Minimum;
                }

                TimeSpan pos = TimeSpan.FromMilliseconds(d);

                // The toolbar is refreshed only when the position actually moves, so a press at
                // the minimum does not rebuild it.
                if (SliderRuler.Value != d)
                {
                    UpdateToolbar(pos);
                }

                mediaPlayer.Position = pos;
                this.textBlockPosition.Text = Utils.FormatTime(pos, true);

                // The flag is true only while this assignment runs. This lets code reading it tell
                // this programmatic move apart from a user drag; the player position was already
                // set above.
                skipSliderRuler_ValueChanged = true;
                SliderRuler.Value = d;
                skipSliderRuler_ValueChanged = false;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonPrevFrame_Click");
                // Unlike the other handlers here, this one rethrows the exception after showing
                // the message.
                throw;
            }
        }
    }
}
