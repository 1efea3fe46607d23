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
        /// <summary>
        /// Runs only in audio mode. The first entry hides the channel, quality and bits-per-sample
        /// pickers, and any other entry shows them.
        /// </summary>
        private void ComboBoxAudioFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (App.FlagU2IG || !IsMp3) return;
                string type = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString();
                if (ComboBoxAudioFormat.SelectedIndex == 0)
                {
                    ComboBoxAudioChannels.Visibility = Visibility.Collapsed;
                    ComboBoxAudioQuality.Visibility = Visibility.Collapsed;
                    ComboBoxAudioBit4Sample.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ComboBoxAudioChannels.Visibility = Visibility.Visible;
                    ComboBoxAudioQuality.Visibility = Visibility.Visible;
                    ComboBoxAudioBit4Sample.Visibility = Visibility.Visible;
                }
                // Removes known extensions, "mp3" without its dot, and then every dot, so the
                // extension can be replaced. Example: "Song.MP3" becomes "song", and picking Wav
                // gives "song.wav". The name is lowercased along the way.
                string text = TextBoxFileName.Text.ToLower().Replace("mp3", "").Replace(".wav", "").Replace(".wma", "").Replace(".m4a", "").Replace(".", "");
                // An empty name becomes a timestamp such as "03_14_09_26_53", so the file always
                // has a base name.
                if (text.Length == 0)
                    text = DateTime.Now.ToString("MM_dd_HH_mm_ss");
                switch (type)
                {
                    case "M4a": text += ".m4a"; break;
                    case "Wav": text += ".wav"; break;
                    case "Wma": text += ".wma"; break;
                    // Any tag not listed gets the mp3 extension.
                    default: text += ".mp3"; break;
                }
                TextBoxFileName.Text = text;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ComboBoxAudioFormat_SelectionChanged");
            }
        }

        /// <summary>
        /// Runs only in video mode. The first entry hides the bitrate and fps controls. Other
        /// entries preset both from the quality the tag maps to.
        /// </summary>
        private void ComboBoxFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (App.FlagU2IG || IsMp3) return;
                if (ComboBoxFormat.SelectedIndex == 0)
                {
                    ComboBoxRate.Visibility = Visibility.Collapsed;
                    SliderFps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ComboBoxRate.Visibility = Visibility.Visible;
                    SliderFps.Visibility = Visibility.Visible;
                    VideoEncodingQuality quality = VideoEncodingQuality.Auto;
                    // The tag must be a boxed int. A string tag would throw here and end up in the
                    // catch.
                    int i = (int)((sender as ComboBox).SelectedItem as ComboBoxItem).Tag;
                    // Tags 106 to 108 all share 720p settings, and 101 and 102 share 1080p. Any
                    // other tag is cast straight to a VideoEncodingQuality value.
                    if (i == 106) quality = VideoEncodingQuality.HD720p;
                    else if (i == 107) quality = VideoEncodingQuality.HD720p;
                    else if (i == 108) quality = VideoEncodingQuality.HD720p;
                    else if (i == 101) quality = VideoEncodingQuality.HD1080p;
                    else if (i == 102) quality = VideoEncodingQuality.HD1080p;
                    else quality = (VideoEncodingQuality)i;
                    switch (quality)
                    {
                        // Auto, and any value not listed, leaves the bitrate and fps as they are.
                        case VideoEncodingQuality.Auto:
                            break;
                        case VideoEncodingQuality.HD1080p:
                            // The bitrate index is a position in ComboBoxRate's items, so
                            // reordering those items changes what each quality preset selects.
                            ComboBoxRate.SelectedIndex = 9;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.HD720p:
                            ComboBoxRate.SelectedIndex = 7;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Wvga:
                            ComboBoxRate.SelectedIndex = 5;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Vga:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Ntsc:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 25;
                            break;
                        case VideoEncodingQuality.Pal:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 25;
                            break;
                        case VideoEncodingQuality.Qvga:
                            ComboBoxRate.SelectedIndex = 1;
                            SliderFps.Value = 30;
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ComboBoxFormat_SelectionChanged");
            }
        }

        /// <summary>
        /// Folder picker results on the phone arrive through continuation and are passed on to the
        /// shared continuation handler.
        /// </summary>
        public void ContinueFolderPicker(FolderPickerContinuationEventArgs args)
        {
            App_ContinuationEventArgsChanged(this, args);
        }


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
        /// Builds a crop effect that turns the rendered frame into a square and rewrites the
        /// profile's width and height to match. Returns null when the profile is already square;
        /// the profile is then set to the square size and no effect is needed.
        /// </summary>
        IVideoEffectDefinition CreateSquareEffectDefinition(MediaEncodingProfile encoder, uint size)
        {
            uint sizeinpt = size;
            VideoEncodingProperties properties = encoder.Video;
            uint min;
            min = Math.Min(properties.Width, properties.Height);
            // A size of 0 means "use the largest square that fits", as does any size larger than
            // the shorter side. Example: 640x480 with size 640 gives 480.
            if (sizeinpt == 0 || sizeinpt > min)
                sizeinpt = min;
            if (sizeinpt % 2 != 0)  // CropFilter require even size
                sizeinpt++;

            // get aspect ratio of source video
            uint croplimit = 0;
            // The aspect ratio decides how big the square input frame must be for the crop to keep
            // the full short side. Example: 640x480 gives 1.333, and 480 * 1.333 = 640. A portrait
            // 480x640 gives 0.75, and 480 / 0.75 = 640.
            double aspect = (double)properties.Width / (double)properties.Height;
            if (aspect == 1)  // if aspect-ratio is 1:1, no crop required
            {
                encoder.Video.Width = sizeinpt;
                encoder.Video.Height = sizeinpt;
                return null;
            }
            else if (aspect > 1)
                croplimit = (uint)(sizeinpt * aspect);
            else
                croplimit = (uint)(sizeinpt / aspect);
            if (croplimit % 2 != 0)  // CropFilter require even size
                croplimit++;

            // On low RAM devices a square above 1088 is capped at 728.
            if (croplimit > 1088 && Utils.IsLowRamDevice()) croplimit = 728; // some constant for low ram device

            Rect cropArea = new Rect();
            // The crop is centered on both axes. Example: croplimit 640 and square 480 give X = Y
            // = (640 - 480) / 2 = 80, a 480x480 area from (80,80).
            cropArea.X = (croplimit - sizeinpt) / 2;
            cropArea.Y = cropArea.X;
            cropArea.Width = sizeinpt;
            cropArea.Height = sizeinpt;

            var sizedefinition = new VideoEffects.LumiaEffectDefinition(new VideoEffects.FilterChainFactory(() =>
            {
                var filters = new List<Lumia.Imaging.IFilter>();
                filters.Add(new Lumia.Imaging.Transforms.CropFilter(cropArea));
                return filters;
            }))
            {
                // Input and output are both croplimit square, so the effect works on a frame of
                // that size, and the profile below is set to the same size.
                InputHeight = croplimit,
                InputWidth = croplimit,
                OutputWidth = croplimit,
                OutputHeight = croplimit
            };

            // now update profile settings
            encoder.Video.Width = croplimit;
            encoder.Video.Height = encoder.Video.Width;
            return sizedefinition;
        }

        /// <summary>
        /// Two-pass square export. The first pass renders the cropped video into the temporary file
        /// with a low quality H264 profile. On success the effects are cleared and SaveMediaToDisk
        /// writes the final file with the caller's profile. Returns false only when either file is
        /// null. Otherwise it returns true at once, before rendering finishes.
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
                        if (d.GetResults() != TranscodeFailureReason.None)
                        {
                            Utils.ShowMessageToast("TranscodeFailureReason=" + d.GetResults());
                        }
                        else
                        {
                            // reset movie-maker
                            movieMaker.VideoEffectDefinitions.Clear();

                            AppBarButtonAccept.IsEnabled = true;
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
                                    // throws, the source file is kept and the exception is
                                    // swallowed.
                                    await file.DeleteAsync();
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
