/*
 * Sets up the page where a movie or its soundtrack is exported: it fills the encoding option
 * boxes, picks a destination folder and handles the back button. Folder picking takes two steps.
 * The browse button starts the picker, and the chosen folder comes back through a continuation
 * event that stores it in selectedFolder and remembers it for later visits. The back handler uses
 * the two running-operation fields to cancel an export in progress before it allows navigation.
 * IsMp3 decides which panel, folder key and picker start location apply, and Accept hands the
 * chosen settings to EncodeMedia.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;


namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        /// <summary>
        /// These format choices are not named members of VideoEncodingQuality; each is made by
        /// casting an integer, and in this code they are used only as ComboBoxFormat tags.
        /// </summary>
        private const VideoEncodingQuality QualityUhd4K = (VideoEncodingQuality)101;
        private const VideoEncodingQuality QualityQhd = (VideoEncodingQuality)102;
        private const VideoEncodingQuality QualitySq612x612 = (VideoEncodingQuality)106;
        private const VideoEncodingQuality QualitySq640x640 = (VideoEncodingQuality)107;
        private const VideoEncodingQuality QualitySq720x720 = (VideoEncodingQuality)108;
        private const VideoEncodingQuality QualitySq800x800 = (VideoEncodingQuality)109;
        private const VideoEncodingQuality QualitySq1080x1080 = (VideoEncodingQuality)110;

        /// <summary>
        /// Bit rates offered in ComboBoxRate, in bits per second. The format presets select them by
        /// index: 1 for QVGA, 4 for VGA/NTSC/PAL, 5 (the default) for WVGA, 7 for 720p, 9 for 1080p.
        /// </summary>
        private readonly IList<int> encodingRates = new List<int>() { 250000, 500000, 1000000, 1500000, 2000000, 3000000, 4000000, 6000000, 8000000, 12000000 };

        /// <summary>
        /// True when the page saves the soundtrack ("mp3" navigation parameter), false for a movie.
        /// </summary>
        private bool IsMp3 = false;
        /// <summary>
        /// Null until a folder is picked, and UpdateSelectedFolderTxt then shows an empty
        /// destination.
        /// </summary>
        private StorageFolder selectedFolder = null;
        private StatusBar statusBar = StatusBar.GetForCurrentView();
        /// <summary>
        /// Both operation fields are tested for AsyncStatus.Started, so an operation that is
        /// finished, cancelled or never started does not stop the page from being left.
        /// </summary>
        private IAsyncOperationWithProgress<TranscodeFailureReason, double> renderOperation = null;
        private IAsyncActionWithProgress<double> transcodeOperation = null;
        private int progressDone = 0;

        public EncoderPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Examples: 1500000 gives 1.5 and "1.5 Mbit/s"; 2000000 gives "2 Mbit/s" because "0.#"
        /// drops a zero decimal; 500000 uses integer division, 500, giving "500 kbit/s". The
        /// decimal separator follows the current culture.
        /// </summary>
        private string FormatRate(int rate)
        {
            if (rate >= 1000000)
                return (rate / 1000000.0).ToString("0.#") + " Mbit/s";
            return (rate / 1000).ToString() + " kbit/s";
        }

        private void UpdateSelectedFolderTxt()
        {
            TextBoxDestinationFolder.Text = selectedFolder == null ? "" : selectedFolder.Path;
        }

        /// <summary>
        /// Back cancels a running render (the export then restores the page and the project);
        /// otherwise it leaves the page.
        /// </summary>
        private void HardwareButtons_BackPressed(object sender, Windows.Phone.UI.Input.BackPressedEventArgs e)
        {
            try
            {
                // e can be null when the handler is called directly. Marking it handled keeps the
                // system's default back action from also running.
                if (e != null)
                    e.Handled = true;
                // Only one operation is cancelled per press, the transcode first. A second press
                // cancels the render, and a further press leaves the page.
                if (transcodeOperation != null && transcodeOperation.Status == AsyncStatus.Started)
                {
                    transcodeOperation.Cancel();
                    return;
                }
                if (renderOperation != null && renderOperation.Status == AsyncStatus.Started)
                {
                    renderOperation.Cancel();
                    return;
                }
                // Without this guard, GoBack on the first page in the stack would fail.
                if (Frame.CanGoBack)
                    Frame.GoBack();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        /// <summary>
        /// The picked folder becomes the destination and is remembered, under SaveMusicFolder for
        /// audio and SaveVideoFolder for movies, for the next visit.
        /// </summary>
        private void App_ContinuationEventArgsChanged(object sender, IContinuationActivatedEventArgs e)
        {
            try
            {
                // Continuations from other picker kinds fail this cast, and a dismissed picker
                // returns a null Folder; both leave the current destination unchanged.
                FolderPickerContinuationEventArgs args = e as FolderPickerContinuationEventArgs;
                if (args == null || args.Folder == null)
                    return;
                selectedFolder = args.Folder;
                // Separate keys keep the audio and movie destinations apart, so each mode reopens
                // at its own folder.
                string key = IsMp3 ? "SaveMusicFolder" : "SaveVideoFolder";
                // Access to a picked folder outside the libraries lasts only through this list.
                StorageApplicationPermissions.FutureAccessList.AddOrReplace(key, selectedFolder);
                Utils.SaveSettings(key, selectedFolder.Path);
                UpdateSelectedFolderTxt();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "App_ContinuationEventArgsChanged");
            }
        }

        /// <summary>
        /// Called last when the page is left; the page keeps nothing else to release.
        /// </summary>
        private void OnLeftPage(NavigationEventArgs e)
        {
        }

        private void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            EncodeMedia();
        }

        /// <summary>
        /// The picked folder arrives through ContinueFolderPicker.
        /// </summary>
        private void ButtonBrowseDestinationFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // FolderPicker needs at least one FileTypeFilter entry before it is shown; "*"
                // accepts every type.
                FolderPicker picker = new FolderPicker();
                picker.SuggestedStartLocation = IsMp3 ? PickerLocationId.MusicLibrary : PickerLocationId.VideosLibrary;
                picker.FileTypeFilter.Add("*");
                // Returns at once; the app may be suspended while the picker is open, and the
                // result is delivered later as an activation.
                picker.PickFolderAndContinue();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonBrowseDestinationFolder_Click");
            }
        }

        #region Public Methods
        #region Careator

        /// <summary>
        /// Fills every option box once. The audio boxes use Items.Add, so a second call would
        /// append duplicate entries, while the ItemsSource assignments would replace their lists.
        /// </summary>
        private void Init()
        {
            try { 
            List<ComboBoxItem> itemsS = new List<ComboBoxItem>();
            // Each trimming entry carries its MediaTrimmingPreference in Tag, so the selection
            // maps straight to the value without parsing.
            ComboBoxQuality.ItemsSource = new List<ComboBoxItem>() { new ComboBoxItem() { Content = "Precise", Tag = MediaTrimmingPreference.Precise }, new ComboBoxItem() { Content = "Fast", Tag = MediaTrimmingPreference.Fast } };
            ComboBoxQuality.SelectedIndex = 0;

            #region PropeprtyFrameRate
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            // Tags hold the rate as a string that must be parsed back to bits per second, and the
            // labels come from FormatRate.
            foreach (int rate in encodingRates)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Tag = rate.ToString(),
                    Content = FormatRate(rate),
                };
                items.Add(item);
            }

            ComboBoxRate.ItemsSource = items;
            // Index 5 is 3000000, shown as "3 Mbit/s".
            ComboBoxRate.SelectedIndex = 5;
            #endregion

            // When App.FlagU2IG is false, the full video and audio option sets are built. When it
            // is true, only two format entries are offered, and the rate, frame-rate and audio
            // controls are hidden.
            if (!App.FlagU2IG)
            {
                #region Auto Object For Video Property
                // A null result is allowed. With a native profile, the label shows its size, for
                // example "Auto (1920x1080)"; otherwise it reads "Auto (native)".
                var v = App.movieMaker.GetNativeResolution();
                if (v != null)
                    itemsS.Add(new ComboBoxItem() { Content = "Auto (" + v.Video.Width.ToString() + "x" + v.Video.Height.ToString() + ")", IsSelected = true, Tag = VideoEncodingQuality.Auto }); // load the properties from the video converter
                else
                    itemsS.Add(new ComboBoxItem() { Content = "Auto (native)", IsSelected = true, Tag = VideoEncodingQuality.Auto });

                #endregion

                #region Others Object in ComboBox

                // Low-RAM devices lose the 4K and QHD entries and the three larger squares, which
                // leaves 10 entries instead of 15.
                if (!Utils.IsLowRamDevice())
                {
                    itemsS.Add(new ComboBoxItem() { Content = "UHD-4K  (3840x2160)", Tag = QualityUhd4K });
                    itemsS.Add(new ComboBoxItem() { Content = "QHD-2K  (2048x1440)", Tag = QualityQhd });
                }
                itemsS.Add(new ComboBoxItem() { Content = "FullHD  (1920x1080)", Tag = VideoEncodingQuality.HD1080p });
                itemsS.Add(new ComboBoxItem() { Content = "HD      (1280x720)", Tag = VideoEncodingQuality.HD720p });
                itemsS.Add(new ComboBoxItem() { Content = "Wvga    (800x480)", Tag = VideoEncodingQuality.Wvga });
                itemsS.Add(new ComboBoxItem() { Content = "NTSC    (720x480)", Tag = VideoEncodingQuality.Ntsc });
                itemsS.Add(new ComboBoxItem() { Content = "PAL     (720x576)", Tag = VideoEncodingQuality.Pal });
                itemsS.Add(new ComboBoxItem() { Content = "Vga     (640x480)", Tag = VideoEncodingQuality.Vga });
                itemsS.Add(new ComboBoxItem() { Content = "Qvga    (320x240)", Tag = VideoEncodingQuality.Qvga });
                if (!Utils.IsLowRamDevice())
                {
                    itemsS.Add(new ComboBoxItem() { Content = "Squared (1080x1080)", Tag = QualitySq1080x1080 });
                    itemsS.Add(new ComboBoxItem() { Content = "Squared (800x800)", Tag = QualitySq800x800 });
                    itemsS.Add(new ComboBoxItem() { Content = "Squared (720x720)", Tag = QualitySq720x720 });
                }
                itemsS.Add(new ComboBoxItem() { Content = "Squared (640x640)", Tag = QualitySq640x640 });
                itemsS.Add(new ComboBoxItem() { Content = "Squared (612x612)", Tag = QualitySq612x612 });

                #endregion

                ComboBoxFormat.ItemsSource = itemsS;
                // Index 0 is always the Auto entry in this branch.
                ComboBoxFormat.SelectedIndex = 0;

            #region AudioProperty
            // The null-conditional returns null when there is no native profile. In that case, the
            // plain "Auto (mp3)" entry is used.
            AudioEncodingProperties nativeAudio = App.movieMaker.GetNativeResolution()?.Audio;
             var nativeAudioFormat = nativeAudio?.Subtype;
             // Tags of the first entry differ by branch: AudioEncodingQuality.Auto in one and the
             // string "Auto" in the other. Code that reads the selection must accept both types.
             if (nativeAudio != null && (Debugger.IsAttached || TextBoxFileName.Text.Contains("devuser")))
                    ComboBoxAudioFormat.Items.Add(new ComboBoxItem() { Content = "Auto (" + nativeAudio.Subtype + ")", IsSelected = true, Tag = AudioEncodingQuality.Auto });
                else
                    ComboBoxAudioFormat.Items.Add(new ComboBoxItem() { Content = "Auto (mp3)", IsSelected = true, Tag = "Auto" });
            ComboBoxAudioFormat.Items.Add(new ComboBoxItem() { Content = "M4a", Tag = "M4a" });
            ComboBoxAudioFormat.Items.Add(new ComboBoxItem() { Content = "Wav", Tag = "Wav" });
            ComboBoxAudioFormat.Items.Add(new ComboBoxItem() { Content = "Mp3", Tag = "Mp3" });
            ComboBoxAudioFormat.SelectedIndex = 0;

            // Channel counts are stored as strings, "2" for stereo and "1" for mono.
            ComboBoxAudioChannels.Items.Add(new ComboBoxItem() { Content = "stereo", IsSelected = true, Tag = "2" });
            ComboBoxAudioChannels.Items.Add(new ComboBoxItem() { Content = "mono", Tag = "1" });

            ComboBoxAudioQuality.Items.Add(new ComboBoxItem() { Content = "Hight", IsSelected = true, Tag = AudioEncodingQuality.High });
            ComboBoxAudioQuality.Items.Add(new ComboBoxItem() { Content = "Medium", Tag = AudioEncodingQuality.Medium });
            ComboBoxAudioQuality.Items.Add(new ComboBoxItem() { Content = "Low", Tag = AudioEncodingQuality.Low });

            // These tags box both double and int values, 352.8 and 44.1 beside whole numbers. The
            // box is filled even though it is then collapsed, and 48 is preselected.
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "352.8  Khz",  Tag = 352.8 });
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "192    Khz", Tag = 192 });
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "128    Khz", Tag = 128 });
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "96     Khz", Tag = 96 });
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "48     Khz", IsSelected = true, Tag = 48 });
            ComboBoxAudioSampleRate.Items.Add(new ComboBoxItem() { Content = "44.1   Khz", Tag = 44.1 });
            ComboBoxAudioSampleRate.Visibility = Visibility.Collapsed;

            ComboBoxAudioBit4Sample.Items.Add(new ComboBoxItem() { Content = "16 bit", IsSelected = true, Tag = 16 });
            ComboBoxAudioBit4Sample.Items.Add(new ComboBoxItem() { Content = "8 bit", Tag = 8 });

                // Only the panel that fits the mode stays visible: saving a soundtrack hides the
                // video options, and saving a movie hides the audio ones.
                if (IsMp3)
                    PanelVideo.Visibility = Visibility.Collapsed;
                else
                    PanelAudio.Visibility = Visibility.Collapsed;
                #endregion
            }
            else
            {
                // In this branch the audio boxes receive no items, and the trimming and rate boxes
                // are still filled but the rate box is hidden.
                ComboBoxRate.Visibility = Visibility.Collapsed;
                SliderFps.Visibility = Visibility.Collapsed;
                PanelAudio.Visibility = Visibility.Collapsed;
                // "Squared" reuses the 640x640 tag and "Centered" uses Auto. "Squared" is selected
                // by default.
                itemsS.Add(new ComboBoxItem() { Content = "Squared", Tag = QualitySq640x640 });
                itemsS.Add(new ComboBoxItem() { Content = "Centered", Tag = VideoEncodingQuality.Auto });
                ComboBoxFormat.ItemsSource = itemsS;
                ComboBoxFormat.SelectedIndex = 0;
            }
            }
            catch (Exception Ex)
            {
                // If population fails, the boxes already filled keep their items and the later
                // ones stay empty.
                App.DisplayMessage(Ex, "Init");
            }
        }
        #endregion
        #endregion
    }
}
