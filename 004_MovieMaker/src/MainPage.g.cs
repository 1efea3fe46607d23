#pragma warning disable 1591

using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace MovieMaker {
    
    
    /// <summary>
    /// MainPage
    /// </summary>
    public sealed partial class MainPage : global::Windows.UI.Xaml.Controls.Page, global::MovieMaker.IFileOpenPickerContinuable, global::MovieMaker.IFileSavePickerContinuable, global::Windows.UI.Xaml.Markup.IComponentConnector {
private async void AppBarButtonContinueLastProject_Click(object sender, RoutedEventArgs e)
{
try
{
if(!await movieMaker.OpenLastSavedUndo(false))
{
if (e != null)
await App.DisplayMessage("No open projects available to load, please select the 'load project' menu to browse manually or just tap the big '+' on the center of the screen to start a new movie.", "", "ok");
return;
}
this.ButtonRedo.Opacity = .3;
if (movieMaker.CurrentUndoLevel >= 1)
    this.ButtonUndo.Opacity = 1;
if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("LastEncodedMoviePath"))
{
App.LastEncodedMoviePath = ApplicationData.Current.RoamingSettings.Values["LastEncodedMoviePath"].ToString();
if (!string.IsNullOrEmpty(App.LastEncodedMoviePath))
{
if (!await Utils.FileExists(App.LastEncodedMoviePath))
    App.LastEncodedMoviePath = string.Empty;
else
    AppBarButtonShare.Visibility = Windows.UI.Xaml.Visibility.Visible;
}
}
}
catch (Exception ex)
{
App.DisplayMessage(ex, "AppBarButtonContinueLastProject_Click");
}
}

async Task ExtractMp3()
{
try
{
if (movieMaker.IsEmpty)
    return;
if (mediaPlayer.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing)
    PauseMedia();
if (movieMaker.IsEmpty || ((movieMaker.BackgroundAudioTracks.Count == 0) && (movieMaker.Clips.Sum(x => x.Volume) == 0)))
{
await App.DisplayMessage("All clips are muted, please add a background audio first.", "", "ok");
return;
}
this.Frame.Navigate(typeof(Pages.EncoderPage), "mp3");
}
catch (Exception ex)
{
App.DisplayMessage(ex, "ExtractMp3");
}
}

async void UnlockCode()
{
try
{
tapCounter++;
if (tapCounter >= 10)
    await App.DisplayMessage("To insert an unlock code, please select the 'have an unlock code ?' menu curItem from the appbar.", "", "ok");
}
catch (Exception ex)
{
App.DisplayMessage(ex, "UnlockCode");
}
}

async void AppBarRestart_Click(object sender, RoutedEventArgs e)
{
try
{
if (PanelStartup.Visibility == Windows.UI.Xaml.Visibility.Visible)
{
AppBarButtonContinueLastProject_Click(sender, e);
return;
}
PauseMedia();
if (!justSaved)
{
if (await App.OkCancelDialog("Save the movie project before restarting ?", "save project", "ok", "cancel", false) == ContentDialogResult.Primary)
{
await SaveProject();
return; // The save picker saves later: nothing is cleared under it.
}
}
else if (await App.OkCancelDialog("Start a new project ?", "restart", "ok", "cancel", false) != ContentDialogResult.Primary)
{
return;
}
mediaPlayer.Source = null;
IsClipBarSelected = true;
currentClip = null;
currentTrack = null;
movieMaker.Clips.Clear();
movieMaker.BackgroundAudioTracks.Clear();
await movieMaker.CleanUndos(0);
ButtonUndo.Opacity = 0.3;
ButtonRedo.Opacity = 0.3;
VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
UpdateAll(TimeSpan.Zero);
App.LastEncodedMoviePath = string.Empty;
justSaved = false;
}
catch (Exception ex)
{
App.DisplayMessage(ex, "AppBarRestart_Click");
}
}

async void AppBarButtonHelp_Click(object sender, RoutedEventArgs e)
{
string what_is_new = "Movie Maker 8.1 is easy to use, just select a point in the timeline using the slider or the prev/next buttons, then click the '+' appbar button to add new media exactly there.";
what_is_new += "\r\n\r\nTo edit a trk or a track, tap to select the corresponding block then choose one of the available tool from the listbox.";
what_is_new += "\r\n\r\nTo add a transition, use the prev/next buttons to move the cursor between two clips, then tap the desired TR button.";
what_is_new += "\r\n\r\nTo save your composition for future modifications, click the save button and tap 'save prj'.";
what_is_new += "\r\nTo share or save a movie, click the corresponding button from the appbar.";
if (PanelStartup.Visibility == Windows.UI.Xaml.Visibility.Visible)
{
what_is_new = "Tap the big '+' on the screen to select the first images and videos to add to your new movie.\r\nYou can pick multiple ones, they will be ordered by date and not by selection (sdk limitation).\r\n\r\nSelect 'load movie project' from the menu to continue a saved project.";
ApplicationData.Current.LocalSettings.Values["multiselection_warning"] = "1";
}
await App.DisplayMessage(what_is_new, "help", "ok");
}

async void AppBarButtonAbout_Click(object sender, RoutedEventArgs e)
{
try
{
string AboutTitle = "About";
string AboutMessage = "Need help, have a suggestion or found a bug ?\r\n\r\nJust click one of the buttons down here or write me anytime at support@moviestudio.example :)";
AboutMessage += "\r\n\r\n\r\nVersion: " + Utils.Appversion();
var result = await App.OkCancelDialog(AboutMessage, AboutTitle, "Send Email", "Contact form", true);
if (result == ContentDialogResult.Primary)
{
string subject = "mailto:?to=support@moviestudio.example&subject=Hey, I need support for Movie Maker 8.1 ver " + Utils.Appversion() + " - RAM " + Extensions.FileSizeFormat(Utils.GetRamSize()) + "&body=In case of bug report, please write me your device model, describe what you did exactly, and if you can, please attach a screenshot of the error and the current video you were working on. This will allow me to recreate the same issue and fix it quickly ;) Thank you for your support !!";
await Windows.System.Launcher.LaunchUriAsync(new Uri(subject));
}
else if (result == ContentDialogResult.Secondary)
{
await Windows.System.Launcher.LaunchUriAsync(new Uri("http://www.moviestudio.example/contacts"));
}
}
catch (Exception)
{
}
}
}
}
