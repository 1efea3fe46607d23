/*
 * Previews the rear camera, records video and takes photos into the movie maker's temporary
 * folder, and hands the results to the timeline or the trim page. OnNavigatedTo builds the
 * MediaCapture, picks the largest capture format and loads the exposure, white balance and focus
 * sliders; OnNavigatedFrom stops any recording and disposes the capture. The capture button
 * switches between StartRecord and stopping, while a one-second DispatcherTimer drives the
 * on-screen duration. The setting toggles switch one device control to manual and sync its slider,
 * and the shared skipValueChanged flag keeps slider changes made by code from being written back
 * to the camera.
 */
using MovieMaker.Models;
using System;
using System.IO;
using System.Linq;
using Windows.Devices.Enumeration;
using Windows.Graphics.Display;
using Windows.Media.Devices;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Phone.UI.Input;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Media;
using Windows.Storage;



using Windows.Media.Capture;


using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation.Collections;

namespace MovieMaker.Pages
{
    public sealed partial class VideoCapturePage : Page
    {
        private enum SettingsMode
        {
            Automatic,
            AutomaticContinuousFocus,
            Manual,
            ManualFixedFocus
        }

        /// <summary>
        /// Format chosen in OnNavigatedTo and applied to the VideoRecord stream; StartRecord reads
        /// its Height to pick an MP4 profile and copies its Width and Height into that profile, so
        /// StartRecord depends on OnNavigatedTo having succeeded first.
        /// </summary>
        private VideoEncodingProperties captureRes;
        private TypedEventHandler<Windows.Media.SystemMediaTransportControls, Windows.Media.SystemMediaTransportControlsPropertyChangedEventArgs> m_mediaPropertyChanged;

        /// <summary>
        /// Created in OnNavigatedTo and disposed in OnNavigatedFrom; every capture, recording and
        /// device-control call on this page goes through it.
        /// </summary>
        private MediaCapture mediaCapture;
        private StorageFile m_photoStorageFile;
        /// <summary>
        /// File the current or latest recording is written to; the stop paths turn it into a
        /// MediaClip and only do so when it is not null.
        /// </summary>
        private StorageFile m_recordStorageFile;
        /// <summary>
        /// True from the moment StartRecordToStorageFileAsync completes until a stop path calls
        /// StopRecordAsync; it decides whether the capture button starts or stops, whether leaving
        /// the page must stop recording, and whether a photo returns to the previous page.
        /// </summary>
        private bool m_bRecording;

        /// <summary>
        /// Ticks once a second while recording so the elapsed time can be counted up in
        /// videoDuration.
        /// </summary>
        private DispatcherTimer timer;
        private TimeSpan videoDuration;
        /// <summary>
        /// Set around code that assigns slider values so the ValueChanged handlers return early
        /// instead of sending the same value back to the device.
        /// </summary>
        private bool skipValueChanged;
        /// <summary>
        /// Slider belonging to the most recently clicked settings toggle; SetPropertyToAuto passes
        /// it to UpdateSlider, so each toggle handler sets it before calling SetPropertyToAuto.
        /// </summary>
        private Slider currentSlider;

        public VideoCapturePage()
        {
            // Starts the elapsed-time counter at zero so the first tick shows 00:01.
            videoDuration = TimeSpan.FromSeconds(0);

            InitializeComponent();
            m_mediaPropertyChanged += SystemMediaControls_PropertyChanged;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += timer_Tick;
            // Re-applies the orientation visual state whenever the window is resized, which is how
            // a rotation reaches HandleOrientation.
            Window.Current.SizeChanged += Current_SizeChanged;

            // The photo button stays hidden until OnNavigatedTo has finished starting the preview,
            // so a photo cannot be taken before mediaCapture is ready.
            ButtonSettingsMode.Visibility = Visibility.Collapsed;

            ButtonCapturePhoto.Visibility = Visibility.Collapsed;

            VisualStateManager.GoToState(this, "AutomaticState", true);

            // Applies the layout for the current orientation once at construction; later changes
            // come through Current_SizeChanged.
            HandleOrientation(true);

            // The page asks for landscape while open; OnNavigatedFrom sets the preference back to
            // portrait.
            DisplayInformation.AutoRotationPreferences = DisplayOrientations.Landscape;
        }

        private void HandleOrientation(bool useTransition = true)
        {
            // Compares the orientation by its enum name: "Portrait" selects PortraitState,
            // "Landscape" selects LandscapeLeftState, and anything else selects
            // LandscapeRightState.
            string currentOrientation = ApplicationView.GetForCurrentView().Orientation.ToString();

            if(currentOrientation == "Portrait")
            {
                VisualStateManager.GoToState(this, "PortraitState", useTransition);
            }
            else if(currentOrientation == "Landscape") 
            {
                VisualStateManager.GoToState(this, "LandscapeLeftState", useTransition);
            }
            else
            {
                VisualStateManager.GoToState(this, "LandscapeRightState", useTransition);
            }
        }

        private void Current_SizeChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e)
        {
            HandleOrientation(true);
        }
        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                // Unhooked first so the back button no longer routes to this page once it has been
                // left.
                Windows.Phone.UI.Input.HardwareButtons.BackPressed -= HardwareButtons_BackPressed;

                // A running recording must be stopped before the capture object is disposed; the
                // flag is cleared so no other path tries to stop it again.
                if (m_bRecording)
                {
                    await mediaCapture.StopRecordAsync();
                    m_bRecording = false;
                }

                if (mediaCapture != null)
                {
                    // Detaches the preview element from the capture before disposing it.
                    previewElement1.Source = null;
                    mediaCapture.Dispose();
                }

                DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedFrom");
            }

            // Runs even when cleanup threw, because the exception is caught and shown above.
            base.OnNavigatedFrom(e);
        }

        private async void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // Marks the press as handled so the system does not apply its own back behaviour,
                // then the app navigates to MainPage itself.
                e.Handled = true;

                await App.SecureNavigate(typeof(MainPage));
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "HardwareButtons_BackPressed");
            }
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                Windows.Phone.UI.Input.HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                // Get the back camera 
                mediaCapture = new MediaCapture();
                MediaCaptureInitializationSettings settings = new MediaCaptureInitializationSettings();
                // Audio and video are both requested because recordings include sound; the device
                // id check further down raises an error when either device is missing.
                settings.StreamingCaptureMode = StreamingCaptureMode.AudioAndVideo;
                settings.MediaCategory = MediaCategory.Other;

                DeviceInformationCollection devices = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Enumeration.DeviceClass.VideoCapture);
                // Takes the first video capture device whose enclosure reports the back panel;
                // with no such device the method throws and the message is shown, leaving the
                // preview unstarted.
                DeviceInformation cameraDevice = devices.FirstOrDefault(x => x.EnclosureLocation.Panel == Windows.Devices.Enumeration.Panel.Back);

                if (cameraDevice == null)
                    throw new Exception("No rear camera found");

                settings.VideoDeviceId = cameraDevice.Id;

                await mediaCapture.InitializeAsync(settings);

                // Get all the video resolutions and frame rates
                var allprop = mediaCapture.VideoDeviceController.GetAvailableMediaStreamProperties(Windows.Media.Capture.MediaStreamType.VideoRecord);

                for (int m = 0; m < allprop.Count; m++)
                {
                    VideoEncodingProperties vp = (VideoEncodingProperties)allprop[m];
                }

                // Choose the highest resolution and, among these, the highest frame rate
                var pr_ordered = allprop.OrderBy(x => ((VideoEncodingProperties)x).Width * ((VideoEncodingProperties)x).Height).ThenBy(x => ((VideoEncodingProperties)x).FrameRate.Numerator / ((VideoEncodingProperties)x).FrameRate.Denominator);
                var pr = pr_ordered.Last();

                // Kept for StartRecord, which sizes the recording profile from this format.
                captureRes = (VideoEncodingProperties)pr;

                // Applies the chosen format to the record stream before the preview starts.
                await mediaCapture.VideoDeviceController.SetMediaStreamPropertiesAsync(Windows.Media.Capture.MediaStreamType.VideoRecord, pr);

                // Start the preview  
                previewElement1.Source = mediaCapture;
                await mediaCapture.StartPreviewAsync();

                if (mediaCapture.MediaCaptureSettings.VideoDeviceId != "" && mediaCapture.MediaCaptureSettings.AudioDeviceId != "")
                {
                    // Hooks the limit and failure events only after the device id check has
                    // passed; otherwise the exception below skips them and the photo button stays
                    // hidden.
                    mediaCapture.RecordLimitationExceeded += RecordLimitationExceeded;
                    mediaCapture.Failed += Failed;
                }
                else
                {
                    throw new Exception("No VideoDevice/AudioDevice Found");
                }

                ButtonCapturePhoto.Visibility = Visibility.Visible;

                // The three sliders are loaded with each device control's range, step and current
                // value while the guard is on, so these assignments do not call SetExposure,
                // SetWhiteBalance or SetFocus.
                skipValueChanged = true;
                SliderExposure.Minimum = mediaCapture.VideoDeviceController.ExposureCompensationControl.Min;
                SliderExposure.Maximum = mediaCapture.VideoDeviceController.ExposureCompensationControl.Max;
                SliderExposure.StepFrequency = mediaCapture.VideoDeviceController.ExposureCompensationControl.Step;
                SliderExposure.Value = mediaCapture.VideoDeviceController.ExposureCompensationControl.Value;
                
                SliderWhiteBalance.Minimum = mediaCapture.VideoDeviceController.WhiteBalanceControl.Min;
                SliderWhiteBalance.Maximum = mediaCapture.VideoDeviceController.WhiteBalanceControl.Max;
                SliderWhiteBalance.StepFrequency = mediaCapture.VideoDeviceController.WhiteBalanceControl.Step;
                SliderWhiteBalance.Value = mediaCapture.VideoDeviceController.WhiteBalanceControl.Value;

                SliderFocus.Minimum = mediaCapture.VideoDeviceController.FocusControl.Min;
                SliderFocus.Maximum = mediaCapture.VideoDeviceController.FocusControl.Max;
                SliderFocus.StepFrequency = mediaCapture.VideoDeviceController.FocusControl.Step;
                SliderFocus.Value = mediaCapture.VideoDeviceController.FocusControl.Value;
                skipValueChanged = false;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "OnNavigatedTo");
            }
        }

        /// <summary>
        /// Puts a device control into automatic (value true) or manual (value false) mode and
        /// returns whether the control ends up in the requested mode. A control without auto
        /// support counts as manual: asking for manual returns true and asking for auto returns
        /// false. Otherwise it reads the mode, sets it only when different, reads it again to
        /// confirm, and turns every failure into a shown message and false.
        /// </summary>
        private bool SetPropertyToAuto(MediaDeviceControl property, bool value = true, bool updateSlider = false)
        {
            try
            {
                bool autoValue = false;
                if (!property.Capabilities.AutoModeSupported)
                {
                    if (value)
                        return false;
                    else
                        return true;
                }

                if (!property.TryGetAuto(out autoValue))
                    throw new Exception("Error in TryGetAuto");

                // Skips the write when the control is already in the requested mode, so repeated
                // clicks do not touch the device.
                if (autoValue != value)
                {
                    if (!property.TrySetAuto(value))
                        throw new Exception("Error in TrySetAuto(" + value + ")");

                    if (!property.TryGetAuto(out autoValue))
                        throw new Exception("Error in TryGetAuto");

                    if (autoValue != value)
                        throw new Exception("TrySetAuto(false) succeeded but had no effect");
                }

                // Refreshes the slider in currentSlider, which the calling toggle handler has set
                // just before this call.
                if (updateSlider)
                    UpdateSlider(property, currentSlider);

                return true;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SetPropertyToAuto");

                return false;
            }
        }


        /// <summary>
        /// These async void setters show a failure to the user themselves. A caller's try/catch
        /// cannot catch an exception raised inside an async void method.
        /// </summary>
        public async void SetFocus(uint value)
        {
            try
            {
                // The focus control is configured for manual mode with the slider's value, then
                // FocusAsync makes the lens move to it.
                if (!mediaCapture.VideoDeviceController.FocusControl.Supported)
                    throw new Exception("Not supported");

                FocusSettings focusSettings = new FocusSettings();
                focusSettings.Mode = FocusMode.Manual;
                focusSettings.Value = value;

                mediaCapture.VideoDeviceController.FocusControl.Configure(focusSettings);
                await mediaCapture.VideoDeviceController.FocusControl.FocusAsync();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SetFocus");
            }
        }

        public async void SetWhiteBalance(uint value)
        {
            try
            {
                // Writes the slider value straight to the white balance control when the device
                // supports it, and shows "Not supported" otherwise.
                if (mediaCapture.VideoDeviceController.WhiteBalanceControl.Supported)
                    await mediaCapture.VideoDeviceController.WhiteBalanceControl.SetValueAsync(value);
                else
                    throw new Exception("Not supported");
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SetWhiteBalance");
            }
        }

        public async void SetExposure(float value)
        {
            try
            {
                // Same pattern as white balance, with the slider's double narrowed to float by the
                // caller.
                if (mediaCapture.VideoDeviceController.ExposureCompensationControl.Supported)
                    await mediaCapture.VideoDeviceController.ExposureCompensationControl.SetValueAsync(value);
                else
                    throw new Exception("Not supported");
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SetExposure");
            }
        }

        private async void SystemMediaControls_PropertyChanged(Windows.Media.SystemMediaTransportControls sender, Windows.Media.SystemMediaTransportControlsPropertyChangedEventArgs e)
        {
            try
            {
                switch (e.Property)
                {
                    case Windows.Media.SystemMediaTransportControlsProperty.SoundLevel:
                        await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                        {
                        });
                        break;
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public async void RecordLimitationExceeded(MediaCapture currentCaptureObject)
        {
            // Nothing is done unless a recording is running when the capture limit is reached.
            if (m_bRecording)
            {
                // The work runs through the page's dispatcher so the message, the dialog and
                // navigation happen on the UI thread.
                await this.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, async () =>
                {
                    try
                    {
                        await App.DisplayMessage("Stopping Record on exceeding max record duration");

                        await mediaCapture.StopRecordAsync();

                        // The flag is cleared right after stopping so OnNavigatedFrom does not try
                        // to stop the recording again.
                        m_bRecording = false;
                        
                        if (m_recordStorageFile != null)
                        {
                            // A Primary result inserts the recording at App.currentPosition;
                            // either way the page then goes back to MainPage.
                            if (await App.OkCancelDialog("Add the capture to the video timeline (it will be inserted at current cursor position) ?", "import") == Windows.UI.Xaml.Controls.ContentDialogResult.Primary)
                            {
                                MediaClip clip = await MediaClip.CreateFromFileAsync(m_recordStorageFile);

                                clip.AddOrUpdateFilePath(m_recordStorageFile.Path);
                                // The original-path entry is copied from the path just stored on
                                // the clip, so both point at the recorded file.
                                clip.AddOrUpdateOriginalFilePath(clip.FilePath());

                                // Adds the clip to the movie as video at the current cursor, then
                                // records an undo step for that insertion.
                                App.movieMaker.AddClip(clip, App.currentPosition, MediaTypeEnum.Video, true, 100);
                                await App.movieMaker.AddUndo();

                                App.currentClip = clip;
                            }

                            await App.SecureNavigate(typeof(MainPage));
                        }
                    }
                    catch (Exception exc)
                    {
                        App.DisplayMessage(exc, "RecordLimitationExceeded");
                    }
                });
            }
        }

        public async void Failed(MediaCapture currentCaptureObject, MediaCaptureFailedEventArgs currentFailure)
        {
            await App.DisplayMessage("Fatal error" + currentFailure.Message);
        }

        private async void StartRecord()
        {
            try
            {
                DateTime t = DateTime.Now;
                // Names the file from the current time, for example 03_14_09_26_53.mp4;
                // GenerateUniqueName gives a second file created in the same second a distinct
                // name.
                string FilePath = t.ToString("MM_dd_HH_mm_ss") + ".mp4";

                m_recordStorageFile = await App.movieMaker.TemporaryFolder.CreateFileAsync(FilePath, CreationCollisionOption.GenerateUniqueName);

                MediaEncodingProfile recordProfile = null;

                // Picks the MP4 preset from the capture height, e.g. 1080 or more gives HD1080p,
                // 720 gives HD720p and 480 gives Wvga, then overrides its size with the exact
                // capture format so the output matches the camera.
                if (captureRes.Height >= 1080)
                    recordProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD1080p);
                else if (captureRes.Height >= 720)
                    recordProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD720p);
                else
                    recordProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Wvga);

                recordProfile.Video.Width = captureRes.Width;
                recordProfile.Video.Height = captureRes.Height;

                await mediaCapture.StartRecordToStorageFileAsync(recordProfile, m_recordStorageFile);

                // Set only after recording has really started, so a failure above leaves the page
                // in its not-recording state.
                m_bRecording = true;

                // Hides the photo button while recording on devices that cannot take a photo
                // during a recording.
                if (!mediaCapture.MediaCaptureSettings.ConcurrentRecordAndPhotoSupported)
                    ButtonCapturePhoto.Visibility = Visibility.Collapsed;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "StartRecord");
            }
        }

        internal async void TakePhoto()
        {
            try
            {
                // Disabled for the whole capture so a second tap cannot start an overlapping
                // capture; the finally block turns it back on on every path.
                ButtonCapturePhoto.IsEnabled = false;

                DateTime t = DateTime.Now;

                string FilePath = t.ToString("MM_dd_HH_mm_ss") + ".jpg";

                StorageFolder libraryFolder = App.movieMaker.TemporaryFolder;

                var file = libraryFolder.CreateFileAsync(FilePath, CreationCollisionOption.GenerateUniqueName);

                m_photoStorageFile = await file;

                ImageEncodingProperties encodingProperties = ImageEncodingProperties.CreateJpeg();
                await mediaCapture.CapturePhotoToStorageFileAsync(encodingProperties, m_photoStorageFile);

                // A photo becomes a two-second still clip on the timeline.
                MediaClip clip = await MediaClip.CreateFromImageFileAsync(m_photoStorageFile, TimeSpan.FromSeconds(2));

                clip.AddOrUpdateType(MediaTypeEnum.Image);
                clip.AddOrUpdateFilePath(m_photoStorageFile.Path);
                clip.AddOrUpdateOriginalFilePath(clip.FilePath());

                // Inserts the still at the cursor as an image clip, then moves the cursor to where
                // the clip actually starts in the composition before recording the undo step.
                App.movieMaker.AddClip(clip, App.currentPosition, MediaTypeEnum.Image, true, 100);

                App.currentPosition = clip.StartTimeInComposition;

                await App.movieMaker.AddUndo();

                // While a recording is running the page stays open so recording can continue;
                // otherwise it returns to the previous page.
                if (!m_bRecording)
                    this.Frame.GoBack();
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "TakePhoto");
            }
            finally
            {
                ButtonCapturePhoto.IsEnabled = true;
            }
        }

        private async void ButtonCapture_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled while a start or stop is handled so a double tap cannot start and stop
                // in one go; the finally block re-enables it.
                ButtonCaptureVideo.IsEnabled = false;

                if (!m_bRecording)
                {
                    // StartRecord is not awaited: it returns at its first await, so the timer and
                    // the RecordingState visual start right away while m_bRecording becomes true
                    // only once recording has begun.
                    StartRecord();

                    timer.Start();

                    VisualStateManager.GoToState(ButtonCaptureVideo, "RecordingState", true);
                }
                else
                {                    
                    await mediaCapture.StopRecordAsync();

                    // Cleared before building the clip so leaving the page during the next awaits
                    // does not stop the recording again.
                    m_bRecording = false;
                    
                    if (m_recordStorageFile != null)
                    {
                        MediaClip clip = await MediaClip.CreateFromFileAsync(m_recordStorageFile);

                        clip.AddOrUpdateType(MediaTypeEnum.Video);
                        clip.AddOrUpdateFilePath(m_recordStorageFile.Path);
                        clip.AddOrUpdateOriginalFilePath(clip.FilePath());

                        // The new video becomes the current clip and the trim page is opened with
                        // the Trim tool, flagged as freshly added media.
                        App.currentClip = clip;

                        App.IsClipBarSelected = true;
                        App.JustAddedMedia = true;

                        await App.SecureNavigate(typeof(TrimPage), ToolBarItemEnum.Trim);
                    }
                    else
                    {
                        // Without a record file the page resets in place: timer stopped, duration
                        // back to 00:00, button back to its waiting look and the photo button
                        // shown again.
                        this.timer.Stop();
                        videoDuration = TimeSpan.FromSeconds(0);
                        this.SetTimerText();

                        VisualStateManager.GoToState(ButtonCaptureVideo, "WaitingState", true);
                        ButtonCapturePhoto.Visibility = Visibility.Visible;
                    }
                }
            }
            catch(Exception exc)
            {
                App.DisplayMessage(exc, "ButtonCapture_Click");
            }
            finally
            {
                ButtonCaptureVideo.IsHitTestVisible = true;
                ButtonCaptureVideo.IsEnabled = true;
            }


        }




        private void SliderExposure_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            try
            {
                // Returns early while code is setting slider values, and before the capture object
                // exists, so only user changes reach the device.
                if (skipValueChanged || mediaCapture == null)
                    return;

                SetExposure((float)e.NewValue);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SliderExposure_ValueChanged");
            }

        }

        private void SliderWhiteBalance_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            try
            {
                if (skipValueChanged || mediaCapture == null)
                    return;

                // The slider value is cast to uint for the white balance call, dropping any
                // fraction.
                SetWhiteBalance((uint)e.NewValue);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SliderWhiteBalance_ValueChanged");
            }

        }

        private void SliderFocus_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            try
            {
                if (skipValueChanged || mediaCapture == null)
                    return;

                // Cast to uint like white balance; SetFocus configures manual focus with it.
                SetFocus((uint)e.NewValue);
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "SliderFocus_ValueChanged");
            }

        }

        /// <summary>
        /// Checking this toggle switches focus to manual, shows its current value on SliderFocus
        /// and unchecks the other two toggles; unchecking it hides the settings panel. Only one of
        /// the three toggles is checked at any time.
        /// </summary>
        private void ToggleButtonFocus_Click(object sender, RoutedEventArgs e)
        {
            currentSlider = SliderFocus;

            if (ToggleButtonFocus.IsChecked.Value)
            {
                SetPropertyToAuto(mediaCapture.VideoDeviceController.Focus, false, true);

                ToggleButtonExposure.IsChecked = false;
                ToggleButtonWhiteBalance.IsChecked = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "SettingsHiddenState", true);

                ToggleButtonExposure.IsChecked = false;
                ToggleButtonWhiteBalance.IsChecked = false;
            }
        }

        /// <summary>
        /// Same as focus, but switching white balance to manual and syncing SliderWhiteBalance.
        /// </summary>
        private void ToggleButtonWhiteBalance_Click(object sender, RoutedEventArgs e)
        {
            currentSlider = SliderWhiteBalance;

            if (ToggleButtonWhiteBalance.IsChecked.Value)
            {
                SetPropertyToAuto(mediaCapture.VideoDeviceController.WhiteBalance, false, true);

                ToggleButtonExposure.IsChecked = false;
                ToggleButtonFocus.IsChecked = false;

            }
            else
            {
                VisualStateManager.GoToState(this, "SettingsHiddenState", true);

                ToggleButtonExposure.IsChecked = false;
                ToggleButtonFocus.IsChecked = false;

            }
        }

        /// <summary>
        /// Same as focus, but switching exposure to manual and syncing SliderExposure.
        /// </summary>
        private void ToggleButtonExposure_Click(object sender, RoutedEventArgs e)
        {
            currentSlider = SliderExposure;

            if(ToggleButtonExposure.IsChecked.Value)
            {
                SetPropertyToAuto(mediaCapture.VideoDeviceController.Exposure, false, true);

                ToggleButtonFocus.IsChecked = false;
                ToggleButtonWhiteBalance.IsChecked = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "SettingsHiddenState", true);

                ToggleButtonFocus.IsChecked = false;
                ToggleButtonWhiteBalance.IsChecked = false;
            }
        }

        /// <summary>
        /// Sets the page visual state and the slider's enabled state from the control's mode, then
        /// loads the control's current value into the slider. An unsupported control, or one whose
        /// mode cannot be read, just disables the slider and stops; a control without auto support
        /// is treated as manual, which enables the slider.
        /// </summary>
        private void UpdateSlider(MediaDeviceControl property, Slider slider)
        {
            try
            {
                bool value = true;
                if (!property.Capabilities.Supported)
                {
                    value = true;
                    slider.IsEnabled = false;

                    return;
                }
                else if (!property.Capabilities.AutoModeSupported)
                    value = false;
                else if (!property.TryGetAuto(out value))
                {
                    slider.IsEnabled = false;

                    return;
                }

                // In automatic mode the slider only displays the value and cannot be dragged; in
                // manual mode it is live.
                if (value)
                {
                    VisualStateManager.GoToState(this, "AutomaticState", true);

                    slider.IsHitTestVisible = false;
                    slider.IsEnabled = false;
                }
                else
                {
                    VisualStateManager.GoToState(this, "ManualState", true);

                    slider.IsHitTestVisible = true;
                    slider.IsEnabled = true;
                }

                // Guard is on while the slider is set, so showing the device value does not write
                // it back to the device.
                skipValueChanged = true;
                double val = property.Capabilities.Default;
                property.TryGetValue(out val);
                slider.Value = val;
                skipValueChanged = false;
            }
            catch(Exception exc)
            {
                App.DisplayMessage(exc, "UpdateSlider");
            }
        }

        private void ButtonCapturePhoto_Click(object sender, RoutedEventArgs e)
        {
            TakePhoto();
        }

        private void timer_Tick(object sender, object e)
        {
            // Adds one second per tick; the count starts from whatever videoDuration holds, and
            // only the no-file stop path sets it back to zero.
            videoDuration = videoDuration.Add(TimeSpan.FromSeconds(1));

            SetTimerText();
        }

        /// <summary>
        /// Formats videoDuration as mm:ss, with an hh: prefix only once an hour has passed, padding
        /// single digits with a zero. For example 65 seconds gives 01:05 and 3725 seconds gives
        /// 01:02:05.
        /// </summary>
        private void SetTimerText()
        {
            String s = string.Empty;

            if(videoDuration.Hours > 0)
            {
                if (videoDuration.Hours >= 10)
                    s = s + videoDuration.Hours;
                else
                    s = s + "0" + videoDuration.Hours;

                s = s + ":";
            }

            if (videoDuration.Minutes >= 10)
                s = s + videoDuration.Minutes;
            else
                s = s + "0" + videoDuration.Minutes;

            s = s + ":";

            if (videoDuration.Seconds >= 10)
                s = s + videoDuration.Seconds;
            else
                s = s + "0" + videoDuration.Seconds;

            TextBlockTimer.Text = s;
        }

        private void ButtonSettingsMode_Click(object sender, RoutedEventArgs e)
        {
            
        }


        private void canvas_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // Moves the tap-to-focus marker so it is offset by 65 on each axis from the tap
                // point, for example a tap at (200, 100) sets Left to 135 and Top to 35.
                Point p = e.GetPosition(canvas);
                GridTapToFocus.SetValue(Canvas.LeftProperty, p.X - 65.0);
                GridTapToFocus.SetValue(Canvas.TopProperty, p.Y - 65.0);

                double x = p.X / canvas.Width;
                double y = p.Y / canvas.Height;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "canvas_Tapped");
            }
        }
    }
}
