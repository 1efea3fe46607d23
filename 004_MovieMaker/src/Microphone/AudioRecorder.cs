using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.UI.Xaml;

namespace MovieMaker.Microphone
{
    /// <summary>
    /// Provides methods for starting and stopping a record operation.
    /// The recording is saved as StorageFile.
    /// </summary>
    public class AudioRecorder : Ralrevia.Base
    {
        #region Events
        /// <summary>
        /// Occurs when the duration of the recording changes.
        /// </summary>
        public event EventHandler DurationChange;
        #endregion

        #region Private fields
        /// <summary>
        /// Capturing devices (and their controlling interfaces) for a given choice of video or sound capture.
        /// </summary>
        private MediaCapture capture = null;

        /// <summary>
        /// Timer that helps compute the recording duration.
        /// </summary>
        private DispatcherTimer tmrRecordingDuration;

        /// <summary>
        /// Temporary file to write audio data in.
        /// </summary>
        private StorageFile m_recordStorageFile = null;

        /// <summary>
        /// Indicating if MediaCapture is initialized.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// Indicating if recording.
        /// </summary>
        private bool _isRecording = false;

        /// <summary>
        /// Gets the recording start date.
        /// Default value equals DateTime.Now.
        /// </summary>
        private DateTime _recordingStart = DateTime.Now;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets a value indicating whether there is an active recording.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }
        }

        /// <summary>
        /// Gets how long the recording has been running for.
        /// </summary>
        public TimeSpan RecordingDuration { get; private set; }

        /// <summary>
        /// Gets the name of the last recording.
        /// </summary>
        public string LastRecordingFileName { get; private set; }
        #endregion

        #region Public methods

        #region Events
        /// <summary>
        /// Raises DurationChange event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispatcherTimer_Tick(Object sender, Object e)
        {
            // Duration comes from the wall-clock start time rather than from counting ticks, so
            // late or skipped ticks cause no drift. For example, a tick arriving 760 ms after
            // start reports 0.76 s, not 3 × 250 ms.
            this.RecordingDuration = DateTime.Now.Subtract(_recordingStart);

            if (DurationChange != null)
                DurationChange(this, EventArgs.Empty);
        }
        #endregion

        #region Recording
        /// <summary>
        /// Deletes the last recording from the current state.
        /// </summary>
        /// <returns></returns>
        public async Task DeleteLastRecording()
        {
            try
            {
                // The take is held before StopRecord clears the reference. Recording is stopped
                // first so the capture no longer writes to the file before it is deleted.
                var recording = this.m_recordStorageFile;
                if (_isRecording)
                    await StopRecord();

                if (recording != null)
                {
                    await recording.DeleteAsync();
                    // Clearing the reference makes a repeated call do nothing instead of deleting
                    // again.
                    this.m_recordStorageFile = null;
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex, "DeleteLastRecording");
            }
        }

        /// <summary>
        /// Asynchronously initializes all capture objects needed to capture audio.
        /// </summary>
        /// <returns></returns>
        private async Task InitMediaCapture()
        {
            try
            {
                this.capture = new MediaCapture();
                var captureInitSettings = new MediaCaptureInitializationSettings();
                captureInitSettings.StreamingCaptureMode = StreamingCaptureMode.Audio;
                captureInitSettings.MediaCategory = MediaCategory.Other;

                // Initialize MediaCapture.
                await this.capture.InitializeAsync(captureInitSettings);

                // Register for events.
                this.capture.Failed += this.MediaCaptureOnFailed;
                // Both handlers call StopRecord, the same path used when the caller stops, so
                // every way a take ends leaves the same state.
                this.capture.RecordLimitationExceeded += MediaCaptureOnRecordLimitationExceeded;

                // Set only after InitializeAsync succeeds and both handlers are attached; if
                // initialization throws, it stays false so the next StartRecord initializes again.
                this.isInit = true;
            }
            catch (Exception ex)
            {
                RaiseError(ex, "InitMediaCapture");
            }
        }
        #endregion

        #region Levels
        /// <summary>
        /// Updates audio levels.
        /// </summary>
        /// <param name="maxLevels">An array of preferibly 4 values between 0.0 and 1.0.</param>
        /// <param name="minLevels">An array of preferibly 4 values between 0.0 and 1.0.</param>
        public void UpdateAudioLevels(double[] maxLevels, double[] minLevels)
        {
        }
        #endregion

        #region Start/Stop record
        /// <summary>
        /// Starts the recording.
        /// </summary>
        /// <param name="Debug4Selvario">Set Debug4Selvario to true to have the recorded file on Video Library.</param>
        /// <returns></returns>
        public async Task StartRecord(bool Debug4Selvario = false)
        {
            // A call made while already recording does nothing, and the running take keeps its
            // file and timer.
            try
            {
                // Check if the audio device is recording
                if (this._isRecording == false)
                {
                    // Reset storage file
                    this.m_recordStorageFile = null;

                    // Initialize media capture
                    if (isInit == false || capture == null)
                        await InitMediaCapture();

                    MediaEncodingProfile recordProfile = null;
                    recordProfile = MediaEncodingProfile.CreateM4a(Windows.Media.MediaProperties.AudioEncodingQuality.High);
                    LastRecordingFileName = Guid.NewGuid().ToString() + ".mp3";

                    StorageFolder storageFolder = null;

                    // Create storage file in local app storage
                    if (Debug4Selvario == false)
                        storageFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);
                    else
                        storageFolder = await KnownFolders.VideosLibrary.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);


                    // GenerateUniqueName picks a different name if one already exists, and the
                    // created file may then not be named LastRecordingFileName.
                    this.m_recordStorageFile = await storageFolder.CreateFileAsync(LastRecordingFileName, CreationCollisionOption.GenerateUniqueName);

                    await this.capture.StartRecordToStorageFileAsync(recordProfile, this.m_recordStorageFile);

                    // The flag is set only once recording has actually started; if any step above
                    // throws, it stays false and a later StartRecord tries again.
                    this._isRecording = true;

                    this.tmrRecordingDuration = new DispatcherTimer();
                    // At 250 ms the duration updates and DurationChange is raised about four times
                    // a second.
                    this.tmrRecordingDuration.Interval = TimeSpan.FromMilliseconds(250);
                    // The start time is taken after StartRecordToStorageFileAsync completes, so
                    // the reported duration leaves out folder, file and device setup time.
                    this._recordingStart = DateTime.Now;
                    this.tmrRecordingDuration.Tick += DispatcherTimer_Tick;
                    this.tmrRecordingDuration.Start();
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through RaiseError rather than thrown, so awaiting callers
                // never receive an exception from this method.
                RaiseError(ex, "StartRecord");
            }
        }

        /// <summary>
        /// Stops the recording.
        /// </summary>
        /// <returns></returns>
        public async Task StopRecord()
        {
            try
            {
                // Stop timer
                if (this.tmrRecordingDuration != null)
                {
                    // The timer is stopped before awaiting StopRecordAsync so no DurationChange is
                    // raised while the capture shuts down.
                    this.tmrRecordingDuration.Stop();
                    this.tmrRecordingDuration = null;
                }
                // Stop record
                if (this._isRecording == true)
                {
                    await this.capture.StopRecordAsync();
                }
                // The capture object is disposed on every stop, so the next StartRecord builds and
                // initializes a new one, which is why isInit is cleared below.
                this.capture.Dispose();
                this.capture = null;

                if (this.m_recordStorageFile != null)
                {
                    this.m_recordStorageFile = null;
                }

                // Both flags are reset even when nothing was recording, so after any stop the
                // recorder starts from a fresh state.
                this._isRecording = false;
                this.isInit = false;
            }
            catch (Exception ex)
            {
                RaiseError(ex, "StopRecord");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Handles record limitation being exceeded.
        /// </summary>
        /// <param name="sender"></param>
        private async void MediaCaptureOnRecordLimitationExceeded(MediaCapture sender)
        {
            // This is an async void handler, so nothing can observe an exception from it;
            // StopRecord reports its own failures through RaiseError instead of throwing.
            await StopRecord();
            RaiseError(new Exception("The media recording has been stopped because you exceeded the maximum recording length."), "MediaCaptureOnRecordLimitationExceeded");
        }

        /// <summary>
        /// Handles media capture failures.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="errorEventArgs"></param>
        private async void MediaCaptureOnFailed(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs)
        {
            // The capture is torn down before the error is raised, so handlers of the error see
            // the recorder already idle.
            await StopRecord();
            RaiseError(new Exception(string.Format("The media capture failed: {0}", errorEventArgs.Message)), "MediaCaptureOnFailed");
        }
        #endregion
        #endregion
    }
}
