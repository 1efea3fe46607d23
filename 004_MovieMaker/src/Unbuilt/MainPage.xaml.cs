using MovieMaker.Common;
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using VideoEffects;
using Windows.Media.Editing;
using ItemParameters;
using System.ComponentModel;
using Windows.ApplicationModel.Resources;
using MovieMaker.Dialogs;
using MovieMaker.Controls;
using Windows.UI.Popups;
using Windows.Storage.Pickers;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Media.Core;
using Windows.UI;
using Windows.UI.Core;
using Windows.Globalization;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.FileProperties;
using Windows.ApplicationModel.Background;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.WindowsAzure.MobileServices;
using MovieMaker.Commands;
using MovieMaker.DataModel;
using MovieMaker.Settings;
using Windows.Phone.UI.Input;
using Windows.Phone.Media.Capture;
using Windows.UI.Xaml.Markup;
using Windows.UI.ViewManagement;
using Windows.System.Display;
using Windows.Graphics.Display;
using Windows.Storage.Search;
using Windows.UI.Xaml.Documents;
using Windows.Storage.AccessCache;
using Microsoft.Phone.ApplicationModel;
using LorenzRoxSoftware.Audio.MovieMaker;
using LorenzRoxSoftware.Audio.MovieMaker.Effects;
using Ralrevia;
using System.Runtime.InteropServices;
using Windows.UI.Text;
using Lumia.Imaging;
using VideoEffects.RenderEffects;
using Lumia.Imaging.Adjustments;
using Telerik.Windows.Controls;
using UploadTask.CloudStorageProviders;
using Windows.Media;
using ClientStorageProviders.Models;
using Windows.Devices.Geolocation;
using Windows.Services.Maps;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Chat;

// The Blank Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=402352&clcid=0x409

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        PreferencesColor colorPicker = new PreferencesColor();

        async void movieMaker_OnProgress(object sender, ValueEventArgs<double> e)
        {
            if (StatusBar == null) return;

            StatusBar.ProgressIndicator.Text = e.Argument.ToString("N1") + "%";

            // Progress at 100 % or more ends the operation: the indicator is reset and hidden. The
            // text is cleared because the Back handler reads a non-empty text as "work in
            // progress".
            if (e.Argument >= 100)
            {
                StatusBar.ProgressIndicator.ProgressValue = 0;
                await StatusBar.ProgressIndicator.HideAsync();
                StatusBar.ProgressIndicator.Text = "";
            }
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                StatusBar myStatus = StatusBar.GetForCurrentView();
                myStatus.BackgroundOpacity = 100;
                myStatus.BackgroundColor = Color.FromArgb(255, 31, 31, 31);
                _ = myStatus.ShowAsync();

                // HandleLaunchers returns true when it has already driven the page, by restoring
                // or exiting. Only otherwise does the default startup run and Back get hooked.
                bool launched =  await HandleLaunchers();
                if(!launched)
                {
                    HideAll();
                    commandBar.Visibility = Visibility.Collapsed;

                    await RegisterLicence();

                    HardwareButtons.BackPressed += this.HardwareButtons_BackPressed;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedTo");
            }
        }

        public async Task<bool> HandleLaunchers()
        {
            try
            {
                // A non-null pfHandle means the app was relaunched with a project to restore. The
                // user must confirm that current edits are discarded.
                if (App.pfHandle != null)
                {
                    string MessageTitle = "Open last project";
                    string Message = "Discard all edits in the current project and continue?";
                    string ButtonAccept = "Yes";
                    string ButtonDecline = "No";

                    MessageDialog dlg = new MessageDialog(Message, MessageTitle);
                    dlg.Commands.Add(new UICommand(ButtonAccept, null,1));
                    dlg.Commands.Add(new UICommand(ButtonDecline, null,2));
                    UICommand rslt = (UICommand)await dlg.ShowAsync();
                    // Id 1 is the Yes command added above. Any other choice takes the decline
                    // path.
                    if((int)rslt.Id==1) //Yes
                    {
                        _ = App.InsertPropertyInCollection(PropertySection.FilePickerContinuationParams, PropertyKey.LaunchedViaStartup, true);

                        App.pfHandle.Main = this;
                        App.pfHandle.SetBusyPanel();

                        attemptLoadMovies = false;
                        SetPageLayout(GUIPageLayoutStates.NoShowLoading);




                        dataSourceToolbarItems.Clear();
                        HideToolBoxes();
                        dataSourceFilters.Clear();



                        // A fresh engine replaces the one made in the constructor. The sampler is
                        // then created on that new engine, so this order must hold.
                        this.movieMaker = new MovieMakerEngine(mediaPlayer);

                        this.Sampler = new VideoSampler(this.movieMaker);
                        // subscribe to Sampler events
                        Sampler.SampleReady += this.HandleSampleReady;
                        Sampler.Progressed += this.HandleLargePhotoResolutionProgress;
                        Sampler.Completed += this.HandleLargePhotoResolutionComplete;


                        // The source is attached to the player before DoVideoPicked so that the
                        // restored video is already bound when picking resumes.
                        App.pfHandle.src.AttachToMediaElement(mediaPlayer);

                        App.pfHandle.UnRegisterFileTypeAssociation();
                        App.pfHandle.MovieMakerMain = this;
                        App.pfHandle.DoVideoPicked();

                        string localFileName = await App.GetPropertyInCollection<string>(PropertySection.ApplicationData, PropertyKey.ProjectEchosoundsProjectFileName);
                        App.init = false;

                        movieMaker.currentProjectName = localFileName;

                        this.attemptLoadMovies = true;

                        App.IsLoaded = true;

                        Utils.ValidatePersistentFiles(ValidatePersistentFilesModeEnum.OnEnteringMMWIthHarvest);

                        // If no chat activation takes over, the add-clip flow opens as though the
                        // user had pressed Add.
                        bool launched = await HandleChatActivation();
                        if (!launched)
                            AppBarButtonAdd_Click(null, null);

                        return true;
                    }
                    else
                    {
                        await App.InsertPropertyInCollection(PropertySection.FilePickerContinuationParams, PropertyKey.exitReportedErrorInfo, "PickVideoResumedWithError");
                        await App.InsertPropertyInCollection(PropertySection.ApplicationData, PropertyKey.ProjectEchosoundsProjectFileName, ProjectReportableParameters.LstFileName);
                        await App.InsertPropertyInCollection(PropertySection.ApplicationData, PropertyKey.ProjectEchoSoundsCorrelationVector, ProjectReportableParameters.CorrelationVectorValue);
                        await App.InsertPropertyInCollection(PropertySection.ApplicationData, PropertyKey.ProjectEchoSoundsApplicationName, "NA");
                        await App.InsertPropertyInCollection(PropertySection.ApplicationData, PropertyKey.ProjectEchoSoundsPageName, "NA");
                        await App.InsertPropertyInCollection(PropertySection.ApplicationData, PropertyKey.ProjectEchoSoundsErrorCode, -1);
                        // On decline, error details are stored first. The app exits only when the
                        // backup timeout check says to, and this path returns true so the caller
                        // skips normal startup.
                        if (await App.TimeOutCheckBackupLastShouldExit())
                        {
                            await App.DisplayMessage(App.nullMessage, "Unable to restore project");
                            Application.Current.Exit();
                            return true;
                        }
                    }
                }
                else
                {
                    // With no project to restore, loading is allowed and the main panel is shown.
                    // The caller then runs its normal startup.
                    this.attemptLoadMovies = true;
                    VisualStateManager.GoToState(this, GUIMainStates.MainPanelState.ToString(), true);
                }
                return false;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HandleLaunchers");
                return false;
            }
        }

        private async void ShareStorageItemsHandler(DataTransferManager sender, DataRequestedEventArgs e)
        {
            // Saving is asynchronous, so the share request is held open with a deferral. The
            // finally block always completes the deferral, even when saving fails.
            DataRequestDeferral deferral = e.Request.GetDeferral();

            DataPackage requestData = e.Request.Data;
            requestData.Properties.Title = Utils.ResourceString("ShareTitle"); ;
            requestData.Properties.Description = Utils.ResourceString("ShareDescription");

            try
            {
                string notificationTitle = Utils.ResourceString("SavingShareFileNotificationTitle");

                string localFileName = await App.GetPropertyInCollection<string>(PropertySection.ApplicationData, PropertyKey.ProjectEchosoundsProjectFileName);
                KeyValuePair<string, string> filters = VideoUtils.FileTypeInfo(MediaPikerSupportedVideoType.i720P);
                await movieMaker.Save(localFileName, filters, false);
                StorageFile outputFile = await ApplicationData.Current.LocalFolder.GetFileAsync(localFileName);

                ToastHelper toastNotification = new ToastHelper();
                var tsr = toastNotification.ShowToastNotification("Share Video File Ready", string.Format("File {0} is ready", outputFile.Name), outputFile.Path);
                requestData.SetStorageItems(new IStorageItem[] { outputFile });
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "EditingPageGalleryDataRequestedHandler");
                // When saving fails, the share still completes, but with an error text in place of
                // the file.
                requestData.Properties.Description = Utils.ResourceString("ShareErrrorDescription");
                requestData.SetData(Windows.ApplicationModel.DataTransfer.StandardDataFormats.Text, Utils.ResourceString("ShareErrrorShareMessageFormat"));

            }
            finally
            {
                deferral.Complete();
            }
        }

        #region This stuff need to analyzed

        private async void AppBarButtonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await EncodeToDisk();
            }
            catch (Exception ex)
            {
                await App.DisplayMessage(new Exception("Error while saving the video: please try again, if the problem persists try another format.", ex), "AppBarButtonSave_Click");
            }

        }

        #endregion

        private async Task<Size> GetOptimalImageSize(IBuffer buffer)
        {
            MemoryInfoDataStructure mi = await MemoryManager.GetMemoryInfo();
            // A quarter of the free memory is given to the image: available pages times page size,
            // divided by 4. The result is also capped by the sampler's maximum size.
            Size sz = await ImageUtils.GetOptimalSize(buffer, (mi.AvailablePages * MemoryManager.pageSizeInBytes) / 4, this.Sampler.MaxWidth, this.Sampler.MaxHeight);
            return sz;
        }

        /// <summary>
        /// This method always rethrows, so the caller's catch also runs. A cancel is rethrown
        /// without the message shown here.
        /// </summary>
        private async Task EncodeToDisk(bool skipDialogs=false)
        {
            try
            {
                KeyValuePair<string, string> filters = VideoUtils.FileTypeInfo(MediaPikerSupportedVideoType.i720P);

                if(!skipDialogs)
                {
                    savePicker.DefaultFileExtension = filters.Key;
                    // The picker's choices are narrowed to the one entry that contains the 720p
                    // extension. The loop breaks right after clearing the collection, because
                    // enumerating it again would fail.
                    foreach (KeyValuePair<string, IList<string>> filt in savePicker.FileTypeChoices)
                    {
                        if (filt.Value.Contains(filters.Key))
                        {
                            savePicker.FileTypeChoices.Clear();
                            savePicker.FileTypeChoices.Add(filt.Key, filt.Value);
                            break;
                        }
                    }

                    savePicker.SuggestedFileName = Utils.FormatTitleFromMovieName(await App.GetPropertyInCollection<string>(PropertySection.ApplicationData, PropertyKey.ProjectEchosoundsProjectFileName));

                    // Define the target container...
                    StorageFile outputFile = await savePicker.PickSaveFileAsync();

                    // A null file means the user dismissed the picker. Nothing is saved in that
                    // case and no error is raised.
                    if (outputFile != null)
                    {
                        savePicker.SuggestedStartLocation = PickerLocationId.VideosLibrary;

                        // Notifications are held back for 1.5 minutes while encoding runs. The
                        // hold is cleared once the save finishes.
                        App.displayNotificationSuspendTime = DateTime.Now.AddMinutes(1.5);

                        movieMaker.Cancel = false;

                        await movieMaker.Save(outputFile, filters);

                        // Cancel is reset before the save and checked after it. A cancel requested
                        // during encoding ends up as an OperationCanceledException.
                        if (movieMaker.Cancel)
                            throw new OperationCanceledException();

                        StorageFile completeFile = outputFile;

                        App.displayNotificationSuspendTime = null;

                        ToastHelper toastNotification = new ToastHelper();
                        var tsr = toastNotification.ShowToastNotification("Save Video File Ready", "File " + completeFile.Name + " was saved succesfully.", completeFile.Path);
                    }
                }
                else
                {
                    // With dialogs skipped, the movie is saved under the project file name in the
                    // local folder and then reopened from there.
                    string localFileName = await App.GetPropertyInCollection<string>(PropertySection.ApplicationData, PropertyKey.ProjectEchosoundsProjectFileName);

                    await movieMaker.Save(localFileName, filters,false);
                    StorageFile outputFile = await ApplicationData.Current.LocalFolder.GetFileAsync(localFileName);

                    App.displayNotificationSuspendTime = null;

                    ToastHelper toastNotification = new ToastHelper();
                    var tsr = toastNotification.ShowToastNotification("Save Video File Ready", "File " + outputFile.Name + " was saved succesfully.",outputFile.Path);
                }


            }
            catch (Exception ex)
            {
                if (!(ex is OperationCanceledException))
                    App.DisplayMessagePlacebo(ex, "Could not save the movie");

                throw ex;
            }
        }

        private async Task SaveAudioInputBox(string proposedFileName, bool hideBrowse = false)
        {
            try
            {
                SaveInputDialog dlg = new SaveInputDialog(proposedFileName, hideBrowse)
                {
                    Title = hideBrowse ? "Save this project" : "Save this audio"
                };
                UICommand result = (UICommand)await dlg.ShowAsync();

                switch ((string)result.Id)
                {
                    case "Save":
                        // An existing .lst file with the same name needs confirmation. If the user
                        // says No, the dialog opens again, recursively, until a new name is chosen
                        // or the user confirms overwriting.
                        if (ApplicationData.Current.LocalFolder.FileExists(SaveInputDialog.FilterNameResult + ".lst"))
                        {
                            // The file exists.
                            MessageDialog msgbox = new MessageDialog("File " + SaveInputDialog.FilterNameResult+".lst" + " already exists. Overwrite?", "File exists");
                            msgbox.Commands.Add(new UICommand("Yes", command => {overWriteFlag=true; }, commandId: 100));
                            msgbox.Commands.Add(new UICommand("No",command => {overWriteFlag=false; }, commandId: 200));
                            msgbox.DefaultCommandIndex =0;
                            msgbox.CancelCommandIndex = 1;
                            UICommand r = (UICommand)await msgbox.ShowAsync();
                            if (!this.overWriteFlag)
                                await SaveAudioInputBox(proposedFileName, hideBrowse);
                        }

                        break;

                    case "Cancel":
                        dlg.Hide();
                        return;

                    default:
                        if (dlg.IsNewFileRequested)
                            Utils.RecycleSmallObjects();
                        break;
                }

            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SaveAudioInputBox");
            }

        }

        private async void Media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {


                // The player's Tag holds the ID of the movie that was last rebuilt after a
                // failure. A match means this movie already failed once. A second failure within 2
                // seconds of the rebuild shows a codec error instead of rebuilding again, which
                // stops a fail-rebuild loop.
                if ((DateTime)mediaPlayer.GetValue(TagProperty) == movieMaker.ID)
                {
                    // The 2-second window is counted from the last rebuild. A failure after it
                    // triggers another rebuild.
                    if (DateTime.Now < last_MediaFailed.AddSeconds(2))
                    {

                        //If its the same movie we got here again after the init
                        await App.DisplayMessage(new Exception("Could not open file or codec is not supported"));

                    }

                    else
                    {
                        last_MediaFailed = DateTime.Now;
                        // The ID is stored before CreateFromClips so that a failure raised by the
                        // rebuilt source is recognised as a repeat.
                        mediaPlayer.SetValue(TagProperty, movieMaker.ID);
                        movieMaker.CreateFromClips();
                        DefaultViewModel["media"] = mediaPlayer as MediaElement;
                        // The clip and track selections are cleared because the rebuilt
                        // composition no longer matches them.
                        currentClip = null;
                        currentTrack = null;
                    }
                }
                else
                {
                    // This is the first failure for this movie ID. The ID is only recorded here
                    // and nothing is rebuilt, so a later failure of the same movie takes the
                    // rebuild branch.
                    mediaPlayer.SetValue(TagProperty, movieMaker.ID);
                    DefaultViewModel["media"] = mediaPlayer as MediaElement;
                    currentClip = null;
                    currentTrack = null;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex,"Media_MediaFailed");
            }

       }
    }
}
