/*
 * Static helpers for a UWP movie-making app that wrap platform calls so that most failures turn
 * into default values rather than exceptions. Settings getters and setters persist string values
 * in the local or roaming settings store. File helpers open package assets and paths, test whether
 * a file exists and delete temporary files. Media helpers build multi-line text reports of a
 * file's or a composition's size, duration and encoding properties. Device helpers report memory
 * size, a hardware ID, the culture and the package version, and one helper runs an action once
 * after a timer delay.
 */
using Windows.Security.Cryptography;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Profile;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.Media.Editing;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;

namespace MovieMaker
{
    public static class Utils
    {
        /// <summary>
        /// Cached total physical memory in bytes for IsLowRamDevice: 0 means not read yet, and 1
        /// marks a failed read, so later calls skip the query and still report a low-RAM device.
        /// </summary>
        private static long ramDevice;

        /// <summary>
        /// Reads a roaming setting as a string, and roaming settings can sync across the user's
        /// devices; a missing key returns defaultValue and also stores it when saveDefaultIfMissing
        /// is true.
        /// </summary>
        public static string GetRoamingSettings(string key, string defaultValue = "", bool saveDefaultIfMissing = false)
        {
            try
            {
                if (!ApplicationData.Current.RoamingSettings.Values.ContainsKey(key))
                {
                    if (saveDefaultIfMissing) ApplicationData.Current.RoamingSettings.Values[key] = defaultValue;
                    return defaultValue;
                }
                // Stored values are returned through ToString, so a non-string value saved
                // elsewhere comes back in its text form.
                return ApplicationData.Current.RoamingSettings.Values[key].ToString();
            }
            catch (Exception e)
            {
                // Any failure reading the store falls back to defaultValue, so callers never see
                // an exception from this method.
                return defaultValue;
            }
        }

        /// <summary>
        /// Writes a string to roaming settings; a failed write is swallowed, so the caller gets no
        /// sign that the value was not stored.
        /// </summary>
        public static void SaveRoamingSettings(string key, string value)
        {
            try
            {
                ApplicationData.Current.RoamingSettings.Values[key] = value;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Local-settings counterpart of GetRoamingSettings, with the same missing-key and failure
        /// fallbacks, kept on this device only.
        /// </summary>
        public static string GetSettings(string key, string defaultValue = "", bool saveDefaultIfMissing = false)
        {
            try
            {
                if (!ApplicationData.Current.LocalSettings.Values.ContainsKey(key))
                {
                    if (saveDefaultIfMissing) ApplicationData.Current.LocalSettings.Values[key] = defaultValue;
                    return defaultValue;
                }
                return ApplicationData.Current.LocalSettings.Values[key].ToString();
            }
            catch (Exception e)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Local-settings counterpart of SaveRoamingSettings; failures are likewise ignored.
        /// </summary>
        public static void SaveSettings(string key, string value)
        {
            try
            {
                ApplicationData.Current.LocalSettings.Values[key] = value;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Uses only the Minutes and Seconds components, so hours are dropped: 1 h 2 min 3.004 s
        /// formats as "02:03.004", or "02:03" when includeMs is false.
        /// </summary>
        public static string FormatTime(TimeSpan time, bool includeMs = true)
        {
            var text = string.Format("{0:00}", time.Minutes) + ":" + string.Format("{0:00}", time.Seconds);
            // Milliseconds runs from 0 to 999, so it takes three digits: 5 ms gives ".005".
            if (includeMs) text += "." + string.Format("{0:000}", time.Milliseconds);
            return text;
        }

        /// <summary>
        /// Reads total physical memory on each call with no caching and returns 0 if the
        /// diagnostics query fails.
        /// </summary>
        public static int GetRamSize()
        {
            try
            {
                var ram = (int) Windows.System.Diagnostics.SystemDiagnosticInfo.GetForCurrentSystem().MemoryUsage.GetReport().TotalPhysicalSizeInBytes;
                return ram;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads total physical memory once and caches it in ramDevice; a failed query stores 1 and
        /// answers true.
        /// </summary>
        public static bool IsLowRamDevice()
        {
            try
            {
                if (ramDevice == 0) ramDevice = (long) Windows.System.Diagnostics.SystemDiagnosticInfo.GetForCurrentSystem().MemoryUsage.GetReport().TotalPhysicalSizeInBytes;

                // A device with 512 MiB (536870912 bytes) counts as low-RAM, while one with 1 GiB
                // (1073741824 bytes) does not.
                return ramDevice <= 600000000; //about 500mb to be safe
            }
            catch (Exception e)
            {
                ramDevice = 1;
                return true;
            }
        }

        /// <summary>
        /// Encodes the package-specific hardware token, which differs between app packages on the
        /// same device, as Base64; a null nonce is passed.
        /// </summary>
        public static string GetHardwareId()
        {
            try
            {
                HardwareToken token = HardwareIdentification.GetPackageSpecificToken(null);
                return CryptographicBuffer.EncodeToBase64String(token.Id);
            }
            catch (Exception exception)
            {
                // On any failure a fixed placeholder string is returned instead of an ID.
                return "00000000000000000";
            }
        }

        public static string CurrentCulture()
        {
            // Returns the current culture's name, such as "en-US".
            return System.Globalization.CultureInfo.CurrentCulture.Name;
        }

        public static string Appversion()
        {
            Windows.ApplicationModel.PackageVersion version = Windows.ApplicationModel.Package.Current.Id.Version;
            var appversion = String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build,
                version.Revision);

            return appversion;
        }

        /// <summary>
        /// Builds the same Base64 hardware token as GetHardwareId but without a catch, so any
        /// failure reaches the caller.
        /// </summary>
        public static string DeviceUId()
        {
            HardwareToken token = HardwareIdentification.GetPackageSpecificToken(null);
            var en = CryptographicBuffer.EncodeToBase64String(token.Id);

            return en;
        }

        public static async Task<BitmapImage> LoadAsset(string imageFileName)
        {
            try
            {
                StorageFile file = await StorageFile.GetFileFromApplicationUriAsync(
                    new Uri("ms-appx:///Assets/images/" + imageFileName));

                var astream = await file.OpenAsync(FileAccessMode.Read);

                BitmapImage b = new BitmapImage();

                // The stream stays open after return because the bitmap was given it as its
                // source.
                b.SetSource(astream);
                return b;
            }
            catch (Exception et)
            {
                // Failures are rethrown, so a missing asset reaches the caller as an exception.
                throw et;
            }
        }

        /// <summary>
        /// Opens a read stream on a file path; the stream is returned open, and disposing of it is
        /// left to the caller.
        /// </summary>
        public static async Task<IRandomAccessStream> LoadFile(string filePath)
        {
            try
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(filePath);

                var astream = await file.OpenAsync(FileAccessMode.Read);

                return astream;
            }
            catch (Exception et)
            {
                throw et;
            }
        }

        /// <summary>
        /// Any exception from the lookup, whether the file is missing or access is denied, is
        /// reported as false.
        /// </summary>
        public static async Task<bool> FileExists(string filePath)
        {
            try
            {
                await StorageFile.GetFileFromPathAsync(filePath);
                return true;
            }
            catch (Exception et)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the action once after delay_ms; the TimeSpan constructor normalises milliseconds,
        /// so 1500 gives 1.5 seconds.
        /// </summary>
        public static void RunDelayedMs(int delay_ms, Action a, bool UIThread = false)
        {
            try
            {
                var tmrDelayer = new DispatcherTimer();
                tmrDelayer.Interval = new TimeSpan(0, 0, 0, 0, delay_ms);

                tmrDelayer.Tick += async (_, _x) =>
                {
                    if (tmrDelayer == null) return;

                    // Stopping the timer before the action makes it fire only once instead of
                    // every interval.
                    tmrDelayer.Stop();

                    // When UIThread is true the action is queued on the current window's
                    // dispatcher, and only that path wraps the action in its own catch.
                    if (!UIThread) a();
                    else
                        await Window.Current.Content.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                        {
                            try
                            {
                                a();
                            }
                            catch (Exception e)
                            {
                            }
                        });
                };

                // The outer catch covers only creating and starting the timer, not anything that
                // runs later in Tick.
                tmrDelayer.Start();
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Deletes files whose lower-cased name is in fileNames, so the list entries must be
        /// lower-case to match.
        /// </summary>
        public static async Task DeleteTempFiles(List<string> fileNames)
        {
            try
            {
                var folder = ApplicationData.Current.TemporaryFolder;
                foreach (var file in await folder.GetFilesAsync())
                    if (fileNames.Contains(file.Name.ToLower()))
                        await file.DeleteAsync();

                // The second pass scans the "Temp" subfolder of local storage; if that folder is
                // missing, GetFolderAsync throws and the error is only logged, after the
                // temporary-folder pass has already run.
                StorageFolder local = Windows.Storage.ApplicationData.Current.LocalFolder;
                var dataFolder = await local.GetFolderAsync("Temp");
                foreach (var file in await dataFolder.GetFilesAsync())
                    if (fileNames.Contains(file.Name.ToLower()))
                        await file.DeleteAsync();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Deletes one file by name; a missing file makes GetFileAsync throw, and that error is
        /// only logged.
        /// </summary>
        public static async Task DeleteFile(StorageFolder folder, string fileName)
        {
            try
            {
                var file = await folder.GetFileAsync(fileName);
                if (file != null) await file.DeleteAsync();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Builds a text report for an audio file: name, size from FileSizeAsString and trimmed
        /// duration, each on its own line.
        /// </summary>
        public static async Task<string> GetAudioInfos(StorageFile file)
        {
            try
            {
                if (file == null) return string.Empty;

                var text1 = "File    : " + file.Name;
                var text2 = "\r\nSize    : " + await file.FileSizeAsString();

                string text = text1 + text2;

                // Opening the file as a background audio track gives both its duration and its
                // encoding properties.
                var bgTrack = await BackgroundAudioTrack.CreateFromFileAsync(file);

                text += "\r\nDuration: " + bgTrack.TrimmedDuration.ToString("g");

                // Encoding details are added only under a debugger or when the file name contains
                // "tester", which is a case-sensitive match.
                if (file.Name.Contains("tester") || Debugger.IsAttached)
                {
                    var audio = bgTrack.GetAudioEncodingProperties();
                    if (audio != null)
                    {
                        text += "\r\n\r\nAudio:";
                        text += "\r\n  Type         : " + audio.Subtype;
                        text += "\r\n  Bitrate      : " + audio.Bitrate;
                        text += "\r\n  BitsPerSample: " + audio.BitsPerSample;
                        text += "\r\n  ChannelCount : " + audio.ChannelCount;
                        text += "\r\n  SampleRate   : " + audio.SampleRate;
                    }
                }

                return text;
            }
            catch (Exception e)
            {
                // A null file already returned empty inside the try, so file is set here and any
                // failure falls back to just its name.
                return file.Name;
            }
        }


        /// <summary>
        /// Video counterpart of the audio report: it opens the file as a media clip and, in tester
        /// or debug mode, adds video and audio encoding details.
        /// </summary>
        public static async Task<string> GetVideoInfos(StorageFile file)
        {
            try
            {
                if (file == null) return string.Empty;

                var text1 = "File    : " + file.Name;
                var text2 = "\r\nSize    : " + await file.FileSizeAsString();

                string text = text1 + text2;

                var bgTrack = await MediaClip.CreateFromFileAsync(file);

                text += "\r\nDuration: " + bgTrack.TrimmedDuration.ToString("g");

                if (file.Name.Contains("tester") || Debugger.IsAttached)
                {
                    var video = bgTrack.GetVideoEncodingProperties();
                    if (video != null)
                    {
                        text += "\r\n\r\nVideo:";
                        text += "\r\n  Resolution: " + video.Width + "x" + video.Height;
                        text += "\r\n  Bitrate   : " + video.Bitrate;
                        // The frame rate is a ratio rounded to one decimal: 30000/1001 is about
                        // 29.97 and shows as 30.
                        text += "\r\n  FrameRate : " + Math.Round((double) video.FrameRate.Numerator /
                                                                  (double) video.FrameRate.Denominator, 1);
                        text += "\r\n  PixelRatio: " + video.PixelAspectRatio.Numerator + ":" +
                                video.PixelAspectRatio.Denominator;
                        text += "\r\n  Subtype   : " + video.Subtype;
                    }

                    // A clip with no embedded audio track makes this index throw, so the whole
                    // report falls back to the file name.
                    var track = bgTrack.EmbeddedAudioTracks[0];
                    var audio = track.GetAudioEncodingProperties();
                    if (audio != null)
                    {
                        text += "\r\n\r\nAudio:";
                        text += "\r\n  Type         : " + audio.Subtype;
                        text += "\r\n  Bitrate      : " + audio.Bitrate;
                        text += "\r\n  BitsPerSample: " + audio.BitsPerSample;
                        text += "\r\n  ChannelCount : " + audio.ChannelCount;
                        text += "\r\n  SampleRate   : " + audio.SampleRate;
                    }
                }

                return text;
            }
            catch (Exception e)
            {
                return file.Name;
            }
        }

        /// <summary>
        /// Reports the composition's duration and its default encoding profile; it has no file name
        /// or size lines and no tester gate, and the text starts with a line break.
        /// </summary>
        public static string GetVideoInfos(MediaComposition comp)
        {
            try
            {
                if (comp == null) return string.Empty;

                var encoder = comp.CreateDefaultEncodingProfile();
                var text = "\r\nDuration: " + comp.Duration.ToString("g");
                var video = encoder.Video;
                if (video != null)
                {
                    text += "\r\n\r\nVideo:";
                    text += "\r\n  Resolution: " + video.Width + "x" + video.Height;
                    text += "\r\n  Bitrate   : " + video.Bitrate;
                    text += "\r\n  FrameRate : " + Math.Round((double) video.FrameRate.Numerator /
                                                              (double) video.FrameRate.Denominator, 1);
                    text += "\r\n  PixelRatio: " + video.PixelAspectRatio.Numerator + ":" +
                            video.PixelAspectRatio.Denominator;
                    text += "\r\n  Subtype   : " + video.Subtype;
                }

                var audio = encoder.Audio;
                if (audio != null)
                {
                    text += "\r\n\r\nAudio:";
                    text += "\r\n  Type         : " + audio.Subtype;
                    text += "\r\n  Bitrate      : " + audio.Bitrate;
                    text += "\r\n  BitsPerSample: " + audio.BitsPerSample;
                    text += "\r\n  ChannelCount : " + audio.ChannelCount;
                    text += "\r\n  SampleRate   : " + audio.SampleRate;
                }

                return text;
            }
            catch (Exception e)
            {
                // Any failure, such as building the encoding profile, returns an empty string.
                return "";
            }
        }
    }
}
