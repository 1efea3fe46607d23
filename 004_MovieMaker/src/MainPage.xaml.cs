/*
 * Main editing page of a phone video editor. The constructor binds the toolbox and overlay button
 * lists to observable collections and hooks the share contract and the system media transport
 * controls. It also creates the MovieMakerEngine around mediaPlayer and stores it on App, as it
 * does for the current clip, track and clip-bar selection. The rest of the page mostly swaps
 * command bar and visual-state layouts: HideAll followed by ShowOkCancelAppButtonsOnly enters an
 * editing mode, and ShowDefaultToolbars restores the normal bar. The hardware back button either
 * aborts sampling, leaves full-window playback, or routes to AppBarButtonCancel_Click while an
 * operation or panel is active.
 */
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
using System.ComponentModel;
using Windows.ApplicationModel.Resources;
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
using Microsoft.WindowsAzure.MobileServices;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.ViewManagement;
using Windows.System.Display;
using Windows.Graphics.Display;
using Windows.Storage.Search;
using Windows.UI.Xaml.Documents;
using Windows.Storage.AccessCache;
using LorenzRoxSoftware.Audio.MovieMaker;
using Ralrevia;
using System.Runtime.InteropServices;
using Windows.UI.Text;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Windows.Media;
using Windows.Devices.Geolocation;
using Windows.Services.Maps;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Chat;

// The Blank Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=402352&clcid=0x409

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {

        #region ApplePie
        /// <summary>
        /// Dictionary the page exposes for binding; the constructor stores mediaPlayer in it under
        /// the key "media".
        /// </summary>
        public Common.ObservableDictionary DefaultViewModel
        {
            get { return defaultViewModel; }
        }


        /// <summary>
        /// Engine state lives on App rather than the page, so any code reading App.movieMaker sees
        /// the instance the constructor creates and assigns through this setter.
        /// </summary>
        public MovieMakerEngine movieMaker
        {
            get { return App.movieMaker; }
            set { App.movieMaker = value; }
        }

        /// <summary>
        /// Forwards to App.currentClip so the selected clip is held in one shared place.
        /// </summary>
        public MediaClip currentClip
        {
            get { return App.currentClip; }
            set { App.currentClip = value; }
        }

        /// <summary>
        /// Forwards to App.currentTrack, the same way the clip is forwarded.
        /// </summary>
        public BackgroundAudioTrack currentTrack
        {
            get { return App.currentTrack; }
            set { App.currentTrack = value; }
        }

        #region PlaybackManager

        LumiaFilter filterEngine = new LumiaFilter();

        FileOpenPicker fileOpenPicker = new FileOpenPicker();
        FileSavePicker savePicker = new FileSavePicker();

        TimeSpan currentAudioTrackStartTimeInComposition = TimeSpan.Zero;

        private DisplayRequest displayRequestManager;

        TranslateTransform imageSplitTranslation = new TranslateTransform();
        TranslateTransform imageTrimFromTranslation = new TranslateTransform();
        TranslateTransform imageTrimToTranslation = new TranslateTransform();
        /// <summary>
        /// Starts true; ShowImageEditingToolbars sets it to false when image editing begins.
        /// </summary>
        bool noChangeFlag = true;

        private Common.ObservableDictionary defaultViewModel = new Common.ObservableDictionary();

        /// <summary>
        /// Initialised to roaming settings, but the constructor replaces it with LocalSettings, so
        /// after construction this field holds local settings despite its name.
        /// </summary>
        ApplicationDataContainer roamingSettings = Windows.Storage.ApplicationData.Current.RoamingSettings;

        /// <summary>
        /// The field has the same name as its type; HardwareButtons_BackPressed reads its
        /// ProgressIndicator text to decide whether back should be consumed.
        /// </summary>
        StatusBar StatusBar = StatusBar.GetForCurrentView();

        /// <summary>
        /// Clip-bar selection is stored on App; ShowClipEditingToolbars uses it to choose between
        /// "Clip" and "Track" in the page title.
        /// </summary>
        public bool IsClipBarSelected
        {
            get { return App.IsClipBarSelected; }
            set { App.IsClipBarSelected = value; }
        }

        /// <summary>
        /// Fixed value of 75. The constructor sets DataContext to the page itself, so XAML bindings
        /// can read it.
        /// </summary>
        public int MyWidth
        {
            get { return 75; }
        }

        TitleModel title = new TitleModel();
        public TitleModel Title
        {
            get { return title; }
            set { title = value; }
        }

        private readonly MediaExtensionManager _extensionManager = new MediaExtensionManager();

        public MediaExtensionManager ExtensionManager
        {
            get
            {
                return _extensionManager;
            }
        }

        ExtraContentModel extraContent;
        public ExtraContentModel ExtraContent
        {
            get { return extraContent; }
            set { extraContent = value; }
        }

        string lastFileName = string.Empty;
        MediaTrimmingPreference lastMediaTrimmingPreference = MediaTrimmingPreference.Precise;
        bool lastUseDefaultMediaPath = true;
        string lastTile = string.Empty;
        string lastSubTitle = string.Empty;
        string lastPublisher = string.Empty;

        /// <summary>
        /// Public and initially true.
        /// </summary>
        public bool flagMediaJustOpened = true;

        Stretch currentStretchMode = Stretch.Uniform;


        /// <summary>
        /// DateTime.MinValue marks that no failure time has been stored yet.
        /// </summary>
        DateTime last_MediaFailed = DateTime.MinValue;

        DateTime lastMoviePositionChange = DateTime.Now;
        TimeSpan forcePlayFrom = TimeSpan.Zero;


        #endregion

        #region private vars


        #endregion

        #region Constructor

        /// <summary>
        /// The constructor makes the primary, secondary and toolbox collections the ItemsSource of
        /// their lists, so adding or removing items here updates those lists directly.
        /// </summary>
        private ObservableCollection<OverlayButton> dataSourcePrimaryButtonsItems = new ObservableCollection<OverlayButton>();
        private ObservableCollection<OverlayButton> dataSourceSecondaryButtonsItems = new ObservableCollection<OverlayButton>();
        private ObservableCollection<ListBoxFilterItem> dataSourceFilters = new ObservableCollection<ListBoxFilterItem>();
        private ObservableCollection<ListBoxToolItem> dataSourceToolbarItems = new ObservableCollection<ListBoxToolItem>();

        TimeSpan voiceRecorderStartInComposition = TimeSpan.Zero;

        /// <summary>
        /// Defaults of 20 and 30 only last until the constructor's device check, which sets both
        /// rates to 12 on low-RAM devices and to 20 otherwise. The 30 survives only if construction
        /// throws before that check.
        /// </summary>
        public int samplerFps = 20, kenBurnsFps = 30;

        MediaComposition TRCompositor = new MediaComposition();

        /// <summary>
        /// Every step runs inside one try block. A failure part way through is reported through
        /// App.DisplayMessage, and the page keeps whatever setup was already done.
        /// </summary>
        public MainPage()
        {
            try
            {
                // Must run first because every named element used below is created by it.
                this.InitializeComponent();

                this.RegisterForShare();

                ListboxToolBox.ItemsSource = dataSourceToolbarItems;
                OverlayPrimaryButtons.ItemsSource = dataSourcePrimaryButtonsItems;
                OverlaySecondaryButtons.ItemsSource = dataSourceSecondaryButtonsItems;

                // Replaces the roaming container assigned in the field initialiser with the local
                // one.
                roamingSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

                DefaultViewModel["media"] = mediaPlayer;

                // Hardware and lock-screen media buttons are routed to
                // SystemControls_ButtonPressed, with play, pause and stop all enabled.
                systemControls = SystemMediaTransportControls.GetForCurrentView();
                systemControls.ButtonPressed += SystemControls_ButtonPressed;

                systemControls.IsPlayEnabled = true;
                systemControls.IsPauseEnabled = true;
                systemControls.IsStopEnabled = true;
                systemControls.IsEnabled = true;

                displayRequestManager = new DisplayRequest();


                // Required caching keeps this page instance alive across navigation, so returning
                // to it reuses these fields instead of running the constructor again.
                NavigationCacheMode = NavigationCacheMode.Required;

                // Starts on the startup panel with the player hidden. While PanelStartup is
                // visible, HardwareButtons_BackPressed leaves the back press unhandled.
                PanelStartup.Visibility = Visibility.Visible;
                GridPlayer.Visibility = Visibility.Collapsed;


                arrowLeft = new BitmapImage(new Uri("ms-appx:///Assets/images/arrowleft.png"));
                arrowRight = new BitmapImage(new Uri("ms-appx:///Assets/images/arrowright.png"));


                // Sets the intro layout and clears any overlay state without animation.
                VisualStateManager.GoToState(this, "Intro", false);

                VisualStateManager.GoToState(this, GUIOverlayControlStates.NoOverlayState.ToString(), false);

                // Until a project is loaded, the minimal command bar offers only the load-project
                // button.
                commandBar.ClosedDisplayMode = AppBarClosedDisplayMode.Minimal;
                AppBarButtonAdd.Visibility = Visibility.Collapsed;
                AppBarButtonSave.Visibility = Visibility.Collapsed;
                AppBarButtonTools.Visibility = Visibility.Collapsed;
                AppBarButtonShare.Visibility = Visibility.Collapsed;
                AppBarLoadProject.Visibility = Visibility.Visible;

                // The engine is given the page's media element to play through. Its progress
                // events update this page, and its errors go to App.Base_Error.
                movieMaker = new MovieMakerEngine(mediaPlayer,false);
                movieMaker.OnProgress+= movieMaker_OnProgress;
                movieMaker.Error += App.Base_Error;

                SliderRuler.ValueChanged += SliderRuler_ValueChanged;
                // AddHandler with handledEventsToo set to true is needed because Slider marks
                // pointer events as handled internally, so a plain += subscription would never
                // fire.
                SliderRuler.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(SliderRuler_PointerEntered), true);
                SliderRuler.AddHandler(UIElement.PointerCaptureLostEvent, new PointerEventHandler(SliderRuler_PointerCaptureLost), true);


                this.DataContext = this;


                // Low-RAM devices sample at 12 fps with at most 320x180 frames. Other devices use
                // 20 fps and up to 1024x576. Both sizes are 16:9.
                if(Utils.IsLowRamDevice())
                {
                    samplerFps = 12;
                    kenBurnsFps = 12;
                    SamplerMaxWidth = 320;
                    SamplerMaxHeight = 180;
                }
                else
                { 
                    samplerFps = 20;
                    kenBurnsFps = 20;
                    SamplerMaxWidth = 1024;
                    SamplerMaxHeight = 576;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "MainPage()");
            }
        }



        #endregion

        #region EventHandlers
        private void MainPage_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Here isPlaying tracks whether the player controls are shown, not whether media plays.
        /// With an empty project the controls are hidden and the method returns. If they are
        /// hidden, a tap shows them. If they are shown, only a tap on the bare grid hides them.
        /// </summary>
        private void GridMediaPlayerControls_Tapped(object sender, TappedRoutedEventArgs e)
        {
            if(movieMaker.IsEmpty)
            {
                //we do nothing
                VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                return;
            }
            else if (!this.isPlaying)
            {
                this.isPlaying = true;
                VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsShown.ToString(), true);
            }
            else
            {

                // Compares exact type names, so only a plain Grid matches, never a subclass. A tap
                // that lands on a child control leaves the controls shown.
                string sourceName = e.OriginalSource.GetType().FullName;
                if (sourceName == typeof(Grid).FullName)
                {
                    Grid theGrid = (Grid)e.OriginalSource;
                    if (theGrid.Name == "GridMediaPlayerControls")
                    {
                        VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                        this.isPlaying = false;
                    }
                }
            }
            // Reached after both the show and hide branches but not after the empty-project
            // return. It refreshes the duration text shown by the text overlay tool.
            if (currentToolboxItem == ToolBarItemEnum.TextBoxOverlay)
            {
                this.textBlockDuration.Text = Utils.FormatTime(this.movieMaker.Duration, true);
            }

        }
        #endregion

        #region ToolBarMenu Management




        /// <summary>
        /// Invoked when this page is no longer displayed.
        /// </summary>
        /// <param name="e">Event data that describes how this page was exited.</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            try
            {
                // Unsubscribed on leaving. Because the page is cached, the handler would otherwise
                // keep firing while another page is shown.
                HardwareButtons.BackPressed -= this.HardwareButtons_BackPressed;

                // The position is captured before the source is cleared, since clearing it unloads
                // the media.
                App.currentPosition = mediaPlayer.Position;

                mediaPlayer.Source = null;

                // Resets the loading overlay so a cached page does not come back showing stale
                // progress.
                MainLoadingPanel.Visibility = Visibility.Collapsed;
                MainLoadingPercentage.Text = String.Empty;
                MainLoadingPercentage.Visibility = Visibility.Collapsed;
                MainLoadingText.Visibility = Visibility.Collapsed;
            }
            catch(Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }

        }






        private DataTransferManager dataTransferManager;

        /// <summary>
        /// Runs once from the constructor. Share requests for this view are then served by
        /// ShareStorageItemsHandler.
        /// </summary>
        private void RegisterForShare()
        {
            this.dataTransferManager = DataTransferManager.GetForCurrentView();
            this.dataTransferManager.DataRequested += new TypedEventHandler<DataTransferManager, DataRequestedEventArgs>(this.ShareStorageItemsHandler);
        }


        #endregion


        #region MessageBox Management
        #endregion

        #region MessageBox Management
        #endregion


        #region Title Management
        #endregion

        #region 2014-06-18 Management
        #endregion

        private async Task RegisterLicence()
        {
        }

        /// <summary>
        /// Acts only once the startup panel is collapsed. The checks run in priority order: abort a
        /// running sampler, then leave full-window playback, then decide whether the press cancels
        /// the current operation.
        /// </summary>
        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                if (PanelStartup.Visibility == Visibility.Collapsed)
                {
                    if (this.samplerIsElaborating)
                    {
                        e.Handled = true;
                        // Setting Aborted asks the sampler to stop. The press is consumed so the
                        // app stays open.
                        this.Sampler.Aborted = true;
                    }
                    else if (this.mediaPlayer.IsFullWindow)
                    {
                        e.Handled = true;
                        // Leaving full window also turns the built-in transport controls off and
                        // brings the app bar and command bar back.
                        this.mediaPlayer.IsFullWindow = false;
                        this.mediaPlayer.AreTransportControlsEnabled = false;
                        BottomAppBar.Visibility = Visibility.Visible;
                        commandBar.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // A toolbox that lists the Fold3D_TR or Pinch_FX items counts as an open
                        // category, even if the flag says it is closed, so back closes it first.
                        if (ToolBoxcategoryOpened == false &&
                            (IsInListBoxToolBox(ToolBarItemEnum.Fold3D_TR) || IsInListBoxToolBox(ToolBarItemEnum.Pinch_FX)))
                            ToolBoxcategoryOpened = true;

                        // Back is consumed if any editing context is active. These are the loading
                        // panel, the overlay, a visible Cancel button, a started render, status
                        // bar progress text, or an open toolbox category. If none apply, e.Handled
                        // stays false and the system handles back.
                        e.Handled = (this.MainLoadingPanel.Visibility == Visibility.Visible)
                            || (this.Overlay.Visibility == Visibility.Visible)
                            || (this.AppBarButtonCancel.Visibility == Visibility.Visible)
                            || (this.renderOperation != null && this.renderOperation.Status == AsyncStatus.Started)
                            || (StatusBar != null && !string.IsNullOrEmpty(StatusBar.ProgressIndicator.Text))
                            || (ToolBoxcategoryOpened);

                        if (e.Handled)
                        {
                            // A consumed back press behaves like tapping Cancel, which is called
                            // with null event arguments.
                            AppBarButtonCancel_Click(sender, null);
                        }
                   }

                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }


        #region UI Management Region Utilities

        /// <summary>
        /// Linear scan of the toolbox items by Type. An item that is not a ListBoxToolItem makes
        /// the cast throw, which is reported and treated as not found.
        /// </summary>
        private bool IsInListBoxToolBox(ToolBarItemEnum type)
        {
            try
            {
                foreach (var item in ListboxToolBox.Items)
                {
                    var n = (ListBoxToolItem)item;
                    if (n.Type == type)
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "IsInListBoxToolBox");
                return false;
            }

        }

        /// <summary>
        /// Hides the continue-project and extra-content buttons and resets the editor to its
        /// default visual state. Editing modes call this before switching to their own state.
        /// </summary>
        private void HideAll()
        {
            try
            {

                AppBarContinueLastProject.Visibility = Visibility.Collapsed;
                AppBarExtraContent.Visibility = Visibility.Collapsed;
                VisualStateManager.GoToState(this, GUIEditorStates.DefaultState.ToString(), true);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HideAll");
            }
        }

        /// <summary>
        /// Puts the command bar into edit mode on an opaque dark grey background (RGB 31,31,31).
        /// All normal buttons are hidden and only OK and Cancel remain. With onlyCancel set, OK is
        /// hidden too. The Cancel icon comes from cancelIcon, and ShowDefaultToolbars resets it to
        /// the standard symbol.
        /// </summary>
        private void ShowOkCancelAppButtonsOnly(bool onlyCancel = false, Symbol cancelIcon = Symbol.Cancel)
        {
            try
            {


                commandBar.Background = new SolidColorBrush(Color.FromArgb(255, 31, 31, 31));

                AppBarButtonAdd.Visibility = Visibility.Collapsed;
                AppBarButtonShare.Visibility = Visibility.Collapsed;
                AppBarButtonSave.Visibility = Visibility.Collapsed;
                AppBarButtonTools.Visibility = Visibility.Collapsed;
                AppBarLoadProject.Visibility = Visibility.Collapsed;
                AppBarCleanTemp.Visibility = Visibility.Collapsed;

                // OK and Cancel are re-enabled each time, so a previous mode that disabled them
                // does not leave them unusable.
                AppBarButtonOk.Visibility = (onlyCancel ? Visibility.Collapsed : Visibility.Visible);
                AppBarButtonCancel.Visibility = Visibility.Visible;

                AppBarButtonOk.IsEnabled = true;
                AppBarButtonCancel.IsEnabled = true;

                AppBarHelp.Visibility = Visibility.Collapsed;
                AppBarAbout.Visibility = Visibility.Collapsed;
                AppBarReset.Visibility = Visibility.Collapsed;
                AppBarExtraContent.Visibility = Visibility.Collapsed;

                AppBarButtonCancel.Icon = new SymbolIcon(cancelIcon);
                commandBar.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowOkCancelAppButtonsOnly");
            }
        }



        /// <summary>
        /// Reverses ShowOkCancelAppButtonsOnly. It is async void, so callers do not wait for the
        /// optional delay before the command bar is shown.
        /// </summary>
        private async void ShowDefaultToolbars(bool hideMainPanels = true, bool delayCommandBarVisibility=false)
        {
            try
            {
                TextBlockStatus.Visibility = Visibility.Collapsed;
                TextBlockStatus.Text = "";

                TextBlockPageTitle.Visibility = Visibility.Visible;

                // Full-window playback hides the toolbar, so it is turned off first.
                if (this.mediaPlayer.IsFullWindow) //switch off to show toolbar
                {
                    this.mediaPlayer.IsFullWindow = false;
                    this.mediaPlayer.AreTransportControlsEnabled = false;
                    BottomAppBar.Visibility = Visibility.Visible;
                }

                #region HideMainPanels


                // When hideMainPanels is set, the edit panels and player controls animate out.
                // Once the animation completes, the player controls switch to the hidden state.
                if (hideMainPanels)
                {
                    ((Storyboard)this.Resources["EditModeSTSGoOut"]).Completed += (s, args) => { ((Storyboard)this.Resources["EditModeSTSGoOut"]).Stop(); };
                    ((Storyboard)this.Resources["EditModeSTSGoOut"]).Begin();

                    ((Storyboard)MediaControlsPanel.Resources["PlayerControlsGoOut"]).Completed += (s, args) =>
                    {
                        ((Storyboard)MediaControlsPanel.Resources["PlayerControlsGoOut"]).Stop();
                        VisualStateManager.GoToState(this, GUIPlayerControlsStates.PlayerControlsHidden.ToString(), true);
                    };
                    ((Storyboard)MediaControlsPanel.Resources["PlayerControlsGoOut"]).Begin();
                }




                #endregion

                // Jumps to the default editor state without a transition.
                VisualStateManager.GoToState(this, GUIEditorStates.DefaultState.ToString(), false);

                TextBlockPageTitle.Text = "";

                AppBarButtonOk.Visibility = Visibility.Collapsed;
                AppBarButtonCancel.Visibility = Visibility.Collapsed;

                AppBarButtonAdd.Visibility = Visibility.Visible;
                AppBarButtonSave.Visibility = Visibility.Visible;
                AppBarButtonTools.Visibility = Visibility.Visible;
                AppBarButtonShare.Visibility = Visibility.Visible;
                AppBarButtonCancel.Icon = new SymbolIcon(Symbol.Cancel);
                // Load Project is hidden here, whereas the constructor leaves it as the only
                // visible button.
                AppBarLoadProject.Visibility = Visibility.Collapsed;
                AppBarExtraContent.Visibility = Visibility.Visible;
                // Hidden by ShowOkCancelAppButtonsOnly and the voice recorder.
                AppBarCleanTemp.Visibility = Visibility.Visible;
                AppBarHelp.Visibility = Visibility.Visible;
                AppBarAbout.Visibility = Visibility.Visible;
                AppBarReset.Visibility = Visibility.Visible;
                ButtonPlayPause.Visibility = Visibility.Visible;

                // With delayCommandBarVisibility set, the command bar appears 20 ms later instead
                // of at once.
                if (delayCommandBarVisibility)
                    await Task.Delay(20);
                commandBar.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowDefaultToolbars");
            }
        }

        /// <summary>
        /// Enters the trim and crop layout with OK and Cancel. Only the AudioLevel tool sets a
        /// title, for example "Clip AudioLevel" when the clip bar is selected and "Track
        /// AudioLevel" otherwise. Other tools leave the title as it was.
        /// </summary>
        private void ShowClipEditingToolbars()
        {
            try
            {

                HideAll();

                VisualStateManager.GoToState(this, GUIEditorStates.TrimCropState.ToString(), true);

                switch (currentToolboxItem)
                {

                    case ToolBarItemEnum.AudioLevel:
                        {
                            TextBlockPageTitle.Text = (IsClipBarSelected ? "Clip" : "Track") + " AudioLevel";
                            break;
                        }
                }

                ShowOkCancelAppButtonsOnly();

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowClipEditingToolbars");
            }
        }

        /// <summary>
        /// Enters the image-duration layout with the duration box enabled. It also clears
        /// noChangeFlag, so the session counts as changed.
        /// </summary>
        private void ShowImageEditingToolbars()
        {
            try
            {
                HideAll();

                TextBoxImageDuration.IsEnabled = true;

                VisualStateManager.GoToState(this, GUIEditorStates.ImageEditState.ToString(), true);

                SliderVolume.Focus(FocusState.Pointer);
                TextBlockPageTitle.Text = "IMAGE DURATION";

                ShowOkCancelAppButtonsOnly();
                this.noChangeFlag = false;

            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ShowImageEditingToolbars");
            }

        }

        #endregion



        #region Need to be transferred to Phone Storage API

        /// <summary>
        /// Returns the text after the marker "HRESULT - " in the error message, found with an
        /// ordinal search. When the marker is missing, the result is an empty string.
        /// </summary>
        private string GetHresultFromErrorMessage(ExceptionRoutedEventArgs e)
        {
            string hresult = String.Empty;
            String hresultHexString = "HRESULT - ";
            int pos = e.ErrorMessage.IndexOf(hresultHexString, StringComparison.Ordinal);
            if (pos != -1)
            {
                // Takes exactly 10 characters, the length of "0x" plus eight hex digits. At least
                // 10 characters must follow the marker, or Substring throws.
                hresult = e.ErrorMessage.Substring(pos + hresultHexString.Length, 10);
            }
            return hresult;
        }



        #endregion




        private void media_Tapped(object sender, TappedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// When looping is on, playback restarts, so the timeline timer is left running. It is
        /// stopped only when playback really ends.
        /// </summary>
        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            if (!mediaPlayer.IsLooping)
            {
                StopTimelineTimer();
            }
        }

    }

        #endregion
    }
