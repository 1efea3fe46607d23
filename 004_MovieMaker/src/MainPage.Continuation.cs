/*
 * Handles the result of a file open or save picker returning to this page. For an open picker, it
 * first removes the selected clip or track if a replace was flagged. It then sets the title
 * background image, opens a .mm project, adds the files at the current position, or prepares one
 * video or audio file and moves to the trim page. A save picker result with a .mm name saves the
 * project. Other continuation kinds are ignored, and any exception goes to App.DisplayMessage with
 * this handler's name.
 */
using System;
using System.Linq;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using MovieMaker.Models;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage.Pickers;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.System;
using Windows.UI.Input;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Microsoft.WindowsAzure.MobileServices;
using Ralrevia;
using Windows.Graphics.Display;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.UI.ViewManagement;
using Windows.Storage.Search;
using Windows.System.UserProfile;
using Windows.UI.Text;
using Windows.Media.Core;
using Windows.Media.Effects;
using Windows.Media;
using Windows.UI.Xaml.Data;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Being async void, nothing awaits this handler, so the try/catch is what handles
        /// exceptions from every await inside it.
        /// </summary>
        private async void App_ContinuationEventArgsChanged(object sender, IContinuationActivatedEventArgs e)
        {
            try
            {
                // The types are compared exactly, so a subclass of either argument type also
                // returns here.
                if (e.GetType() != typeof(FileOpenPickerContinuationEventArgs) && e.GetType() != typeof(FileSavePickerContinuationEventArgs))
                {
                    return;
                }

                // After the check above at most one of these casts is non-null, and that one picks
                // the branch below.
                var args = e as FileOpenPickerContinuationEventArgs;
                var args2 = e as FileSavePickerContinuationEventArgs;

                // An open picker that was cancelled or returned no files only ends a replace.
                if (args != null && args.Files != null && args.Files.Count > 0)
                {
                    // The playhead, App.currentPosition and the ruler all move to the start of the
                    // old item before it is removed. Media added further down at
                    // App.currentPosition then lands where the old item began.
                    if (App.flagReplaceMedia)
                    {
                        // Cleared before anything else so the replace applies to this pick only.
                        App.flagReplaceMedia = false;

                        // A track is replaced only when the clip bar is not selected; the ruler
                        // value is in milliseconds.
                        if (this.IsClipBarSelected && this.currentClip != null)
                        {
                            this.mediaPlayer.Position = this.currentClip.StartTimeInComposition;
                            App.currentPosition = this.currentClip.StartTimeInComposition;
                            this.SliderRuler.Value = this.currentClip.StartTimeInComposition.TotalMilliseconds;
                            await this.movieMaker.RemoveClip(this.currentClip, true);
                        }
                        else if (this.currentTrack != null)
                        {
                            this.mediaPlayer.Position = this.currentTrack.StartTimeInComposition();
                            App.currentPosition = this.currentTrack.StartTimeInComposition();
                            this.SliderRuler.Value = this.currentTrack.StartTimeInComposition().TotalMilliseconds;
                            await this.movieMaker.RemoveTrack(this.currentTrack, true);
                        }
                    }

                    // An "Operation" entry in the continuation data marks a title-background pick,
                    // and only the first file is read.
                    if (args.ContinuationData.Keys.Contains("Operation") == true && args.ContinuationData["Operation"].ToString() == "SetTitleBackground")
                    {
                        var buffer = await args.Files[0].ToBuffer();
                        var src = await Extensions.ToImageSource(buffer);

                        // The image source is set on the UI thread through the dispatcher.
                        await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                        {
                            this.ImageTemp.Source = src;
                            // The title is drawn from Title.BackgroundImage; the thumbnail and
                            // its remove button show while it is set.
                            this.Title.BackgroundImage = src;
                            this.bgTitleThumb.Visibility = Visibility.Visible;
                            this.ButtonTitleRemoveImageBg.Visibility = Visibility.Visible;
                        });
                    }
                    else if (args.Files.Count == 1 || args.Files[0].Name.EndsWith(".mm") == true)
                    {
                        if (args.Files[0].Name.EndsWith(".mm"))
                        {
                            // Undo and redo are dimmed before the project is opened.
                            this.ButtonUndo.Opacity = 0.3;
                            this.ButtonRedo.Opacity = 0.3;
                            await this.movieMaker.OpenProject(args.Files[0], false, true);
                        }
                        else if (args.Files[0].ContentType.Contains("image"))
                        {
                            // The .mm case is handled above, so the list here holds the single
                            // picked image.
                            await this.AddNewMedia(args.Files.OrderBy(x => x.DateCreated).ToList(), App.currentPosition, MediaTypeEnum.Undefined);
                        }
                        else
                        {
                            var file = args.Files[0];

                            // Any content type without "video", compared in lower case, is treated
                            // as audio.
                            if (file.ContentType.ToLower().Contains("video"))
                            {
                                this.currentClip = await MediaClip.CreateFromFileAsync(file);
                                this.currentClip.AddOrUpdateFilePath(file.Path);
                                this.currentClip.AddOrUpdateType(MediaTypeEnum.Video);
                                this.IsClipBarSelected = true;
                            }
                            else  // Audio
                            {
                                this.currentTrack = await BackgroundAudioTrack.CreateFromFileAsync(file);
                                this.currentTrack.AddOrUpdateFilePath(file.Path);
                                this.currentTrack.AddOrUpdateType(MediaTypeEnum.Video);
                                this.IsClipBarSelected = false;
                            }

                            // The new item is left in currentClip or currentTrack, with
                            // IsClipBarSelected set to match. App.JustAddedMedia is set before
                            // navigating to the trim page.
                            App.JustAddedMedia = true;
                            await App.SecureNavigate(typeof(TrimPage), ToolBarItemEnum.Trim);
                        }
                    }
                    else
                    {
                        // Several files are added in the order the picker returned them, all at
                        // the current position.
                        await this.AddNewMedia(args.Files, App.currentPosition, MediaTypeEnum.Undefined);
                    }
                }
                else if (args != null)
                {
                    // A cancelled replace must not remove the selection at the next pick.
                    App.flagReplaceMedia = false;
                }
                else if (args2 != null && args2.File != null)
                {
                    var file = args2.File;

                    // Only a .mm name is saved; any other name writes nothing and leaves justSaved
                    // unchanged.
                    if (file.Name.EndsWith(".mm"))
                    {
                        await this.movieMaker.SaveProject(file);
                        this.justSaved = true;
                    }
                }


            }
            catch (Exception ex)
            {
                // The error is reported with the handler's name instead of being rethrown.
                App.DisplayMessage(ex, "App_ContinuationEventArgsChanged");
            }
        }
    }
}
