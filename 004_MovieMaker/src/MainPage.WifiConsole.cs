/*
 * Handles three page actions: wiping the engine's temporary folder and resetting the project,
 * starting an embedded HTTP server so a PC console can push files to the device over WiFi, and
 * checking a minimum movie length before a YouTube upload. The server is held in one field that is
 * created on the first console run and reused after that. Its event handlers do their UI work
 * through Dispatcher.RunAsync, and a new file from the server is turned into a reload of the last
 * saved undo state. The page's movieMaker engine is shared by the clean-up and file-arrival paths.
 */
using EasyHttpServer.Server;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Ralrevia.IAPTools;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable,
        IFileSavePickerContinuable
    {
        /// <summary>
        /// Asks for confirmation, then deletes every file in the engine's temporary folder; if
        /// clips exist, it also clears the timeline, the background audio, the undo history and the
        /// last-encoded path. Choosing cancel leaves everything as it was, and the finally block
        /// restores opacity and input on every exit, including exceptions.
        /// </summary>
        private async void AppBarCleanTemp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PauseMedia();

                var Res = await App.OkCancelDialog("This operation will invalidate saved projects using effects or transitions.\r\n\r\nContinue ?", "warning", "ok", "cancel");
                if (Res == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                {
                    // Dimming to 0.3 and turning off hit testing blocks input while the awaited
                    // deletions run.
                    this.Opacity = 0.3;
                    this.IsHitTestVisible = false;

                    var tempFiles = await movieMaker.TemporaryFolder.GetFilesAsync();
                    foreach (var tempFile in tempFiles)
                    {
                        await tempFile.DeleteAsync();
                    }
                    
                    var files = await movieMaker.TemporaryFolder.GetFilesAsync();
                    foreach (var file in files)
                    {
                        await file.DeleteAsync();
                    }

                    if (movieMaker == null)
                        movieMaker = new MovieMakerEngine(null);
                    else if (movieMaker.Clips.Count > 0)
                    {
                        // The player's source is detached before the clips it may be showing are
                        // cleared.
                        mediaPlayer.Source = null;
                        IsClipBarSelected = true;
                        currentClip = null;
                        currentTrack = null;

                        movieMaker.Clips.Clear();
                        movieMaker.BackgroundAudioTracks.Clear();
                        await movieMaker.CleanUndos();

                        // The undo and redo buttons are dimmed to show there is no history left,
                        // and UpdateAll(TimeSpan.Zero) refreshes the view at the start position.
                        ButtonUndo.Opacity = 0.3;
                        ButtonRedo.Opacity = 0.3;
                        VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                        UpdateAll(TimeSpan.Zero);

                        // An empty path and justSaved = false record that no encoded movie matches
                        // the now-empty project.
                        App.LastEncodedMoviePath = string.Empty;
                        justSaved = false;
                    }

                    await movieMaker.CleanUndos();
                    await App.DisplayMessage("Clean complete.", "", "ok");
                    // Only reached when the clean finishes without an exception, so a failed clean
                    // leaves the button enabled.
                    AppBarCleanTemp.IsEnabled = false;

                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarCleanTemp_Click");
            }
            finally
            {
                this.Opacity = 1;
                this.IsHitTestVisible = true;
            }
        }

        #region phone wifi console server

        /// <summary>
        /// Event handlers are attached only when this field is first created, so running the
        /// console again does not attach them a second time.
        /// </summary>
        EasyHttpServer.Server.HttpServer server = null;
        /// <summary>
        /// Returns early when no network is available, when the dialog is cancelled, or when
        /// CanUseIAP returns false. Otherwise it creates the server if needed and shows the loading
        /// panel with the device IP and only the OK/Cancel app buttons.
        /// </summary>
        private async Task RunConsole()
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    await App.DisplayMessage("WiFI connection not found, please verify your network settings.");
                    return;
                }

                var result = await App.OkCancelDialog("From your pc, please run the Movie Maker 8.1 Console.\r\n" +
                "You can download it from:\r\n\r\n http://download.example/console\r\n\r\n" +
                "Click OK to connect to your pc over WiFi.", "MM Console");
                if (result == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                {
                    if (!await App.IAP.CanUseIAP(IAPHelper.ProductId.MMConsole, 24, 7))
                        return;

                    if (server == null)
                    {
                        // Listens on port 8000. "files.html" is registered as a mapped page and
                        // also as the default page.
                        server = new EasyHttpServer.Server.HttpServer(8000);
                        server.Connected += server_Connected;
                        server.NewFile += server_NewFile;
                        server.UploadComplete += server_UploadComplete;
                        server.removeLogin = true;

                        server.customPageInterface = new RemoteDesktopManager.Http.CustomPage();
                        server.pagesMap.Add(new EasyHttpServer.Server.HttpServerPage("files.html", new RemoteDesktopManager.html.files()));
                        server.defaultpage = new EasyHttpServer.Server.HttpServerPage("files.html", new RemoteDesktopManager.html.files());
                    }

                    this.MainLoadingPanel.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    string ip = server.GetWiFiIpAddress();
                    // If no WiFi address is found, the label is cleared instead of showing a bare
                    // "IP: ".
                    if (!String.IsNullOrEmpty(ip))
                        this.MainLoadingPercentage.Text = "IP: " + ip;
                    else
                        this.MainLoadingPercentage.Text = string.Empty;

                    this.MainLoadingPercentage.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    this.MainLoadingText.Visibility = Windows.UI.Xaml.Visibility.Collapsed;

                    ShowOkCancelAppButtonsOnly();
                }
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "RunConsole");
            }
        }

        /// <summary>
        /// The async lambda passed to RunAsync becomes a void-returning handler, so exceptions
        /// thrown after its first await never reach the outer await. The inner try/catch is what
        /// reports failures while loading.
        /// </summary>
        async void server_NewFile(object sender)
        {
            try
            {
                
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
                {
                    try
                    {
                        MainLoadingPercentage.Text = "Loading project...";
                        // The incoming project is opened through the undo store by reloading the
                        // last saved state. The cancel handler is then called with the forwarded
                        // sender and null event args.
                        await movieMaker.OpenLastSavedUndo(false);
                        AppBarButtonCancel_Click(sender, null);
                    }
                    catch (Exception ex)
                    {
                        App.DisplayMessage(ex, "server_NewFile");
                    }
                });
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "server_NewFile");
            }
        }

        /// <summary>
        /// Shows the same panel as RunConsole when a PC connects. It reads the server field, which
        /// is assigned before the handlers are attached.
        /// </summary>
        async void server_Connected(object sender)
        {
            try
            {
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
                {
                    this.MainLoadingPanel.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    string ip = server.GetWiFiIpAddress();
                    if (!String.IsNullOrEmpty(ip))
                        this.MainLoadingPercentage.Text = "IP: " + ip;
                    else
                        this.MainLoadingPercentage.Text = string.Empty;

                    this.MainLoadingPercentage.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    this.MainLoadingText.Visibility = Windows.UI.Xaml.Visibility.Collapsed;

                    ShowOkCancelAppButtonsOnly();
                });
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, "server_Connected");
            }
        }

        #endregion

        /// <summary>
        /// Returns false and tells the user when App.movieMaker is shorter than 3 seconds. Because
        /// the check is a strict less-than, 2.5 s fails and exactly 3 s passes. Any exception also
        /// yields false.
        /// </summary>
        private async Task<bool> PrepareUploadToYouTube()
        {
            try
            {
                if (App.movieMaker.Duration < TimeSpan.FromSeconds(3))
                {
                    await App.DisplayMessage("Min video length for YouTube is 3 seconds, just add a title, an image or a new video.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PrepareUploadToYouTube");
                return false;
            }
        }
    }
}
