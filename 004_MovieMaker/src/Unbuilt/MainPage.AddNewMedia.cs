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
using YouTubeEngineNS;

namespace MovieMaker
{
        public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
        {
        private async void TranscoderProgress(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
                Windows.UI.Core.DispatchedHandler handler = () =>
                {
                        // The transcoder reports progress from 0 to 100, but the indicator takes 0
                        // to 1, so 45 becomes 0.45. This runs through the dispatcher because the
                        // progress callback arrives off the UI thread.
                        StatusBar.ProgressIndicator.ProgressValue = progress / 100;
                };

                try
                {
                        // An errored operation throws into the empty catch, so the bar simply
                        // stops updating. The failure itself surfaces through the awaited result
                        // in SaveInFile.
                        if (ko.Status == Windows.Foundation.AsyncStatus.Error)
                        {
                                throw new Exception("Encoding error");
                        }

                        await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, handler);
                }
                catch (Exception)
                {
                }

        }

        /// <summary>
        /// Transcodes the movie into file. A null file does nothing, which is the case when no save
        /// target was picked.
        /// </summary>
        async Task SaveInFile(StorageFile file)
                {
                        try
                        {
                                if (file != null)
                                {

                                        ShowMessageToUser("Salvataggio in corso...", true);

                                        // store all the file paths for all the selected videos in the movie maker's clips collection
                                        movieMaker.Clips.ToList().ForEach(c2 =>
                                        {
                                                // Each clip's original file path is recorded in its
                                                // metadata before saving.
                                                c2.AddOrUpdateFilePath(c2.OriginalFile.Path);
                                        });

                                        // file to save is locked by MediaTranscoder class
                                        // use a copy of the file and then copy-replace at the end
                                        StorageFolder localFolder = Windows.Storage.ApplicationData.Current.LocalFolder;
                                        // The output goes to a temp file in local storage because
                                        // the transcoder locks its target. ReplaceExisting
                                        // overwrites a temp file left by an earlier save.
                                        StorageFile tempFile = await localFolder.CreateFileAsync("myMovieToSave.mp4", CreationCollisionOption.ReplaceExisting);


                                        var ko = movieMaker.Transcoder.PrepareMediaStreamSourceTranscodeAsync(movieMaker.StreamSource, tempFile, profile);

                                        ko.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>((kor, progressa) => TranscoderProgress(kor, progressa));

                                        // A single task is both handed to the progress page and
                                        // awaited here, so both observe the same transcode.
                                        var prInvoc = ko.AsTask();

                                        ((App)App.Current).NavigationService.Navigate(typeof(ProgressIndicatorsPage), new KeyValuePair<string, Task>(string.Format("saving movie in {0}...", file.Path), prInvoc));

                                        var result = await prInvoc; // do the actual transcoding
                                        if (result == TranscodeFailureReason.None)
                                        {
                                                // The destination file is only replaced after a
                                                // successful transcode, and the temp copy is deleted
                                                // afterwards.
                                                await tempFile.CopyAndReplaceAsync(file);

                                                await tempFile.DeleteAsync();


                                                await ((App)App.Current).RestoreStatusBar();

                                                ShowMessageToUser("Salvataggio completato", true);
                                                
                                        }
                                        else
                                        {
                                                ShowMessageToUser("Errore in fase di Salvataggio. Riprovare", true);

                                                await HideProgressAndEnableAll(true);
                                        }



                                }
                        }
                        catch (Exception exc)
                        {
                                // Exceptions, including failures while copying, are shown as raw
                                // messages, and the UI is then unlocked.
                                ShowMessageToUser(exc.Message, false);

                                await HideProgressAndEnableAll(true);

                        }

                }
        }
}
