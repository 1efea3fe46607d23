/*
 * Handles the page's Cancel button, which backs out one layer of the current activity per click.
 * After pausing playback and offering to undo edits made since a saved undo level, it checks an
 * ordered chain of states: sample processing, an opened toolbox category, an active server, a
 * visible overlay, an add with no clips. The first match cleans up and returns. Otherwise the
 * volume and voice-note edits are reverted, and the shared tool, filter and playback state is
 * reset before the UI is refreshed.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Windows.Foundation;
using Windows.Globalization.DateTimeFormatting;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.MediaProperties;
using Windows.Storage.Pickers;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.Storage;
using Windows.Storage.Streams;
using MovieMaker.Models;
using YouTubeEngine;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {


        #region 100-MENUBAR

        private async void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The handler is async void, so this try/catch is what keeps a failure in any awaited
            // step from escaping the event.
            try
            {
                flagIGUpload = false;
                //Stop current media if necessary
                if (mediaPlayer.CurrentState == MediaElementState.Playing)
                    PauseMedia();

                //Undo operation only in editing mode and when in full toolbox mode
                if (ToolBoxcategoryOpened &&
                    undoLevelBeforeEnteringTR != 0 &&
                    App.movieMaker.CurrentUndoLevel > undoLevelBeforeEnteringTR)
                {
                    // A saved level of zero counts as "not set", so no prompt appears. Example:
                    // the level was 3 on entering and is now 5, so confirming calls OpenUndo(3).
                    string strConfirm = "Undo changes ?";
                    // Choosing cancel returns before anything else is reset, so the saved level is
                    // kept and the next click asks again.
                    var res = await App.OkCancelDialog(strConfirm, "", "ok", "cancel");
                    if (res == ContentDialogResult.Primary)
                        await App.movieMaker.OpenUndo(undoLevelBeforeEnteringTR);
                    else
                        return;
                }
                // Cleared so that later clicks in the same session are not offered the undo again.
                undoLevelBeforeEnteringTR = 0;

                //Cancel rendering
                if (renderOperation != null && renderOperation.Status == AsyncStatus.Started)
                    renderOperation.Cancel();

                //Samples elaboration
                if (samplerIsElaborating)
                {
                    // Returning here leaves the toolbox and tool state untouched until sampling
                    // has actually stopped.
                    Sampler.Aborted = true;
                    return;
                }
                else if (ToolBoxcategoryOpened || ListboxToolBox.Items.Count != dataSourceToolbarItems.Count)
                {
                    //Reset default toolbox
                    ToolBoxcategoryOpened = false;
                    // Also runs when no category is flagged but the list holds a different item
                    // set than the default, detected by the count mismatch.
                    ListboxToolBox.ItemsSource = dataSourceToolbarItems;
                    ShowDefaultToolbars(true, false);
                    return;
                }

                else if (server != null)
                {
                    MainLoadingPanel.Visibility = Visibility.Collapsed;
                    MainLoadingPercentage.Text = "";
                    MainLoadingPercentage.Visibility = Visibility.Collapsed;
                    MainLoadingText.Visibility = Visibility.Collapsed;

                    ShowDefaultToolbars(true, false);
                    AppBarButtonCancel.Visibility = Visibility.Collapsed;
                    ProgressRing1.Visibility = Visibility.Visible;

                    // Handlers are detached before disposal so no connection or file event reaches
                    // the page afterwards. Nulling the field lets the next click reach the later
                    // branches.
                    server.Connected -= server_Connected;
                    server.NewFile -= server_NewFile;
                    server.Dispose();
                    server = null;
                    return;
                }
                else if ((this.Overlay.Visibility == Windows.UI.Xaml.Visibility.Visible))
                {
                    //Closing overlay and hide all other elements
                    VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), true);
                    ShowDefaultToolbars(true, false);
                    AppBarButtonCancel.Visibility = Visibility.Collapsed;
                    return;
                }

                else if ((currentToolboxItem == ToolBarItemEnum._ImageAdd) && (movieMaker.Clips.Count() == 0)) //Operazione di add in corso
                {
                    // With no clips yet, cancelling an image add goes back to the startup panel.
                    HideAll();
                    this.PanelStartup.Visibility = Visibility.Collapsed;
                    this.PanelMovieplayer.Visibility = Visibility.Collapsed;
                    this.PanelStartup.Visibility = Visibility.Visible;
                    return;
                }

                else if (currentToolboxItem == ToolBarItemEnum.AudioLevel && IsClipBarSelected)
                {
                    // Restores the volume captured before the edit. There is no return, so the
                    // shared reset below still runs.
                    currentClip.Volume = curOriginalVolume;
                }
                else if (currentToolboxItem == ToolBarItemEnum.AudioLevel && currentTrack != null)
                {
                    currentTrack.Volume = curOriginalVolume;
                }
                else if (currentToolboxItem == ToolBarItemEnum._Voice_Note)
                {
                    // Unmutes the player before any recording is deleted.
                    mediaPlayer.IsMuted = false;
                    //Delete current recording if present; DeleteLastRecording stops it first
                    if (mic != null)
                    {
                        await mic.DeleteLastRecording();
                    }
                }


                // Shared reset for every branch that did not return early.
                forcePlayFrom = TimeSpan.Zero;
                currentToolboxItem = ToolBarItemEnum._Undefined;

                currentFilter = LumiaFilters.None;
                ListBoxNokiaFilters.ItemsSource = null;
                dataSourceFilters.Clear();

                // Redraws everything at the current player position.
                UpdateAll(mediaPlayer.Position);
                ShowDefaultToolbars(true, false);

            }
            catch (Exception ex)
            {
                // Reports the exception with the handler name as context.
                App.DisplayMessage(ex, "AppBarButtonCancel_Click");
            }
        }


        #endregion
    }
}
