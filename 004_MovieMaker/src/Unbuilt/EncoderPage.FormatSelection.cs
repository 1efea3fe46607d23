using System;
using System.IO;
using Windows.UI.Xaml.Controls;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Markup;
using System.Linq;
using Windows.UI.Xaml.Navigation;
using MovieMaker.MediaClasses;
using Windows.Media.MediaProperties;
using Windows.System.Display;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.UI.Xaml;
using Windows.Media.Transcoding;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.ApplicationModel.Activation;
using Windows.Storage.Pickers;
using System.Diagnostics;
using System.Collections.Generic;

namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        /// <param name="tmpFile4TickRemoval">temporary file used in workaround for removing tick at video start</param>
        async Task<bool> SaveMediaToDisk(StorageFile file, StorageFile tmpFile4TickRemoval = null, MediaEncodingProfile encoder = null, MediaTrimmingPreference trimmingPreference = MediaTrimmingPreference.Precise)
        {
            IAsyncOperationWithProgress<TranscodeFailureReason, double> sink;
            Debug.WriteLine("SaveMediaToDisk started");
            
            if (file == null)
                return false;


            // With a temporary file, only a low quality pre-render runs here. Its completion calls
            // this method again with a null temporary file, which then takes the final-render path
            // below.
            if(tmpFile4TickRemoval != null)
            {
                // perform an additional step to remove "1st frame tick".
                var workaroundEncoder = MediaLoader.GetLowQualityVideoEncodeProfile(0, 0);
                sink = movieMaker.RenderToFileAsync(tmpFile4TickRemoval, trimmingPreference, workaroundEncoder);

                sink.Progress = (d, p) =>
                {
                    var progressPercent = p;
                    // r equals progressPercent but limited between 0-100.
                    var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
                    this.DispatchIfNecessary(() =>
                    {
                        TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + (int)r + "%";
                    });
                };
                sink.Completed = (d, p) =>
                {
                    if (p == AsyncStatus.Completed)
                    {
                        if (d.GetResults() == TranscodeFailureReason.None)
                        {
                            Debug.WriteLine("SaveMediaToDisk workaround completed");
                            this.DispatchIfNecessary(() =>
                            {
                                AppBarButtonAccept.IsEnabled = true;
                                this.TextBlockTitle.Text = file.Path;
                            });
                            
                            // Passing null for the temporary file makes this second call do the
                            // final render. Trimming is always Precise here, whatever was passed
                            // in.
                            SaveMediaToDisk(file, null, encoder, MediaTrimmingPreference.Precise);

                        }
                        else
                        {
                            // If the pre-render fails, the final render never starts. Only the
                            // button is restored.
                            this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                        }
                    }
                };
                return true;
            }

            // With no profile given, the medium video profile is used.
            if (encoder == null)
            {
                encoder = MediaLoader.GetMedioumVideoEncodeProfile();
            }

            Debug.WriteLine("SaveMediaToDisk final step started");

            sink = movieMaker.RenderToFileAsync(file, trimmingPreference, encoder);

            sink.Progress = (d, p) =>
            {
                var progressPercent = p;
                var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
                this.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + $"{(int)r}%";
                });
            };
            sink.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    if (d.GetResults() != TranscodeFailureReason.None)
                    {
                        Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                    }
                    else
                    {
                        Debug.WriteLine("SaveMediaToDisk final step completd");
                    }
                    
                    this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                }
            };
            Debug.WriteLine("SaveMediaToDisk started final encoding step");
            return true;
        }

        /// <summary>
        /// Two-pass square export. The first pass renders the cropped video into the temporary file
        /// with a low quality H264 profile. When it ends the effects are cleared and, on success,
        /// SaveMediaToDisk writes the final file with the caller's profile. Returns false only when
        /// either file is null. Otherwise it returns true at once, before rendering finishes.
        /// </summary>
        async Task<bool> SaveMediaToDiskSquared(StorageFile file, StorageFile tmpFile4TickRemoval, MediaEncodingProfile encodingProfile = null, int squareSize = 640, MediaTrimmingPreference trimmingPreference = MediaTrimmingPreference.Precise)
        {
            if (file == null || tmpFile4TickRemoval == null)
                return false;

            var encoder = MediaLoader.GetLowQualityVideoEncodeProfile(0, 0);

            encoder.Video.Subtype = MediaEncodingSubtypes.H264;

            // Define a filter that crop input video
            encoder.Video.Bitrate = (uint)980000;
            var sizedefinition = CreateSquareEffectDefinition(encoder, (uint)squareSize);
            // Existing effect definitions are replaced only when a crop is needed. A square source
            // keeps whatever effects are already set.
            if (sizedefinition != null)
            {
                movieMaker.VideoEffectDefinitions.Clear();
                movieMaker.VideoEffectDefinitions.Add(sizedefinition);
            }

            var sink = movieMaker.RenderToFileAsync(tmpFile4TickRemoval, trimmingPreference, encoder);

            sink.Progress = (d, p) =>
            {
                var progressPercent = p;
                var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
                App.ShellControlsPresenter.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = string.Concat(LocalizedStrings.Resources.SavingMedia, (int)r, "%");
                });
            };

            sink.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    App.ShellControlsPresenter.DispatchIfNecessary(() =>
                    {
                        // reset movie-maker
                        movieMaker.VideoEffectDefinitions.Clear();

                        AppBarButtonAccept.IsEnabled = true;
                        if (d.GetResults() != TranscodeFailureReason.None)
                        {
                            Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        }
                        else
                        {
                            // The call is not awaited. Its progress and completion report through
                            // its own handlers.
                            SaveMediaToDisk(file, null, encodingProfile, MediaTrimmingPreference.Precise);
                        }
                    });
                }
            };

            return true;
        }

        /// <summary>
        /// Attaches progress and completion handlers to a running render. On success the rendered
        /// file is copied into the chosen folder under the same name, then the source is deleted.
        /// Effect definitions are cleared after any completed render, successful or not.
        /// </summary>
        private async void HandleRenderAndMoveToFolder(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
            var progressPercent = progress;
            var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
            ko.Progress = (d, p) =>
            {
                var progressPercent1 = p;
                var rp = (progressPercent1 > 100) ? 100 : (progressPercent1 < 0) ? 0 : progressPercent1;
                this.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + (int)rp + "%";
                });
            };
            ko.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    if (d.GetResults() == TranscodeFailureReason.None)
                    {
                        this.DispatchIfNecessary(async () =>
                        {
                            AppBarButtonAccept.IsEnabled = true;
                            try
                            {
                                StorageFile file = this.file;
                                if (file == null)
                                {
                                    this.TextBlockTitle.Text = "null";
                                    return;
                                }
                                else
                                {
                                    // The field is cleared before the awaits, so a later
                                    // completion finds null and does not copy or delete again.
                                    this.file = null;
                                    var tempFile = await file.CopyAsync(this.folder, file.Name);
                                    this.TextBlockTitle.Text = tempFile.Path;
                                    // Delete runs only after the copy succeeded. If the copy
                                    // throws, the source file is kept and the error is shown.
                                    await file.DeleteAsync();
                                }
                            }
                            catch (Exception ex) { Utils.ShowMessageToast(ex.Message); }
                        });
                    }
                    else
                    {
                        Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                    }
                    movieMaker.VideoEffectDefinitions.Clear();
                }
            };
        }

        /// <summary>
        /// On success the rendered file's path is shown and the file is then deleted.
        /// </summary>
        private async void HandleRenderAndDeleteFile(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
            var progressPercent = progress;
            var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
            ko.Progress = (d, p) =>
            {
                var progressPercent1 = p;
                var rp = (progressPercent1 > 100) ? 100 : (progressPercent1 < 0) ? 0 : progressPercent1;
                this.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + (int)rp + "%";
                });
            };
            ko.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    if (d.GetResults() == TranscodeFailureReason.None)
                    {
                        this.DispatchIfNecessary(async () =>
                        {
                            AppBarButtonAccept.IsEnabled = true;
                            try
                            {
                                if (file == null)
                                {
                                    this.TextBlockTitle.Text = "null";
                                    return;
                                }
                                else
                                {
                                    this.TextBlockTitle.Text = this.file.Path;
                                    await this.file.DeleteAsync();
                                }
                            }
                            catch (Exception) { return; }
                        });
                    }
                    else
                    {
                        Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                    }
                }
            };
        }

        /// <summary>
        /// Same flow as HandleRenderAndDeleteFile: show the path, then delete the file.
        /// </summary>
        private async void HandleRenderAndRemoveFile(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
            var progressPercent = progress;
            var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
            ko.Progress = (d, p) =>
            {
                var progressPercent1 = p;
                var rp = (progressPercent1 > 100) ? 100 : (progressPercent1 < 0) ? 0 : progressPercent1;
                this.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + (int)rp + "%";
                });
            };
            ko.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    if (d.GetResults() == TranscodeFailureReason.None)
                    {
                        this.DispatchIfNecessary(async () =>
                        {
                            AppBarButtonAccept.IsEnabled = true;
                            try
                            {
                                if (file == null)
                                {
                                    this.TextBlockTitle.Text = "null";
                                    return;
                                }
                                else
                                {
                                    this.TextBlockTitle.Text = this.file.Path;
                                    await this.file.DeleteAsync();
                                }
                            }
                            catch (Exception) { return; }
                        });
                    }
                    else
                    {
                        Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                    }
                }
            };
        }

        /// <summary>
        /// On success only the path of the rendered file is shown. The file is kept.
        /// </summary>
        private async void HandleRenderAndShowPath(IAsyncOperationWithProgress<TranscodeFailureReason, double> ko, double progress)
        {
            var progressPercent = progress;
            var r = (progressPercent > 100) ? 100 : (progressPercent < 0) ? 0 : progressPercent;
            ko.Progress = (d, p) =>
            {
                var progressPercent1 = p;
                var rp = (progressPercent1 > 100) ? 100 : (progressPercent1 < 0) ? 0 : progressPercent1;
                this.DispatchIfNecessary(() =>
                {
                    TextBlockTitle.Text = LocalizedStrings.Resources.SavingMedia + (int)rp + "%";
                });
            };
            ko.Completed = (d, p) =>
            {
                if (p == AsyncStatus.Completed)
                {
                    if (d.GetResults() == TranscodeFailureReason.None)
                    {
                        this.DispatchIfNecessary(async () =>
                        {
                            AppBarButtonAccept.IsEnabled = true;
                            try
                            {
                                this.TextBlockTitle.Text = this.file.Path.ToString();
                            }
                            catch (Exception) { return; }
                        });
                    }
                    else
                    {
                        Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        this.DispatchIfNecessary(() => AppBarButtonAccept.IsEnabled = true);
                    }
                }
            };
        }
    }
}
