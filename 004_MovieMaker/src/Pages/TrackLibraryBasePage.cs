using ContentServer;
using MovieMaker.Models;
using Ralrevia.IAPTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Media.Editing;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker.Pages
{
    /// <summary>
    /// What the library pages share (TrackLibraryPage, SoundTracksPage, SoundsPage): the tracks of a library, one
    /// TrackDownloader each to play, stop and download them into the Music folder, and the chosen track handed to
    /// the trim page as the movie's new background audio.
    /// </summary>
    public class TrackLibraryBasePage : Page
    {
        public ObservableCollection<TrackModel> Tracks { get; private set; }

        /// <summary>
        /// Set by each page: the library's product, whose name asks the content server for its catalogue.
        /// </summary>
        protected IAPHelper.ProductId Library;
        protected MediaElement Player;

        private StorageFolder musicFld;

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                await LoadTracks();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedTo");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;

                Player.Stop();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedFrom");
            }

            base.OnNavigatedFrom(e);
        }

        private async void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                e.Handled = true;

                await App.SecureNavigate(typeof(MainPage));
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "HardwareButtons_BackPressed");
            }
        }

        private async Task LoadTracks()
        {
            // The folder TrackDownloader downloads into.
            musicFld = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Music", CreationCollisionOption.OpenIfExists);

            var libraryTracks = new List<TrackModel>();
            foreach (var file in await musicFld.GetFilesAsync())
            {
                var musicProperties = await file.Properties.GetMusicPropertiesAsync();
                libraryTracks.Add(TrackCatalogue.FromLibraryFile(file.Path, Utils.FormatTime(musicProperties.Duration, false), await file.FileSizeAsString()));
            }

            var entries = await Catalogue.GetTracksAsync(Library.ToString());

            Tracks = new ObservableCollection<TrackModel>(TrackCatalogue.Build(entries, libraryTracks));
            DataContext = Tracks;

            if (Tracks.Count == 0)
                await App.DisplayMessage("There are no tracks in this library yet.", string.Empty, "ok");
        }

        protected async void TrackDownloader_PlayStarted(object sender, EventArgs e)
        {
            try
            {
                var track = ((TrackDownloader)sender).Track;

                // One track plays at a time.
                foreach (var other in Tracks.Where(x => x != track))
                    other.IsPlaying = false;

                // A track in the library plays from its file, the others from their address.
                if (track.InLibrary)
                {
                    var file = await musicFld.GetFileAsync(TrackCatalogue.LibraryFileName(track));
                    Player.SetSource(await file.OpenAsync(FileAccessMode.Read), file.ContentType);
                }
                else
                {
                    Player.Source = new Uri(track.Source);
                }
                Player.Play();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "TrackDownloader_PlayStarted");
            }
        }

        protected void TrackDownloader_Stopped(object sender, EventArgs e)
        {
            try
            {
                Player.Stop();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "TrackDownloader_Stopped");
            }
        }

        /// <summary>
        /// The chosen track goes to the trim page as just added background audio, as a picked audio file does.
        /// </summary>
        protected async void TrackDownloader_SelectionEnabled(object sender, EventArgs e)
        {
            try
            {
                var track = ((TrackDownloader)sender).Track;

                if (!track.InLibrary)
                {
                    await App.DisplayMessage("Please download the track first.", string.Empty, "ok");
                    return;
                }

                // A library is an add-on: its tracks go into the movie under the same trial gate as the plugins.
                if (!await App.IAP.CanUseIAP(Library))
                    return;

                Player.Stop();

                // Cancelling on the trim page deletes the just added track's file, so the movie gets a copy and
                // the library keeps its own.
                var libraryFile = await musicFld.GetFileAsync(TrackCatalogue.LibraryFileName(track));
                var file = await libraryFile.CopyAsync(App.movieMaker.TemporaryFolder, libraryFile.Name, NameCollisionOption.GenerateUniqueName);

                var audioTrack = await BackgroundAudioTrack.CreateFromFileAsync(file);
                audioTrack.AddOrUpdateFilePath(file.Path);
                audioTrack.AddOrUpdateType(MediaTypeEnum.Track);

                App.currentTrack = audioTrack;
                App.IsClipBarSelected = false;
                App.JustAddedMedia = true;

                await App.SecureNavigate(typeof(TrimPage), ToolBarItemEnum.Trim);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "TrackDownloader_SelectionEnabled");
            }
        }
    }
}
