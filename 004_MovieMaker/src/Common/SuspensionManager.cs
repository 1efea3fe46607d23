using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace MovieMaker.Common
{
    /// <summary>
    /// Saves the navigation state of the registered frames when the app is suspended, and puts it
    /// back when the app comes back after the system terminated it.
    /// </summary>
    internal sealed class SuspensionManager
    {
        private const string sessionStateFilename = "_sessionState.xml";

        // Navigation state of each registered frame, by the frame's key.
        private static Dictionary<string, string> _sessionState = new Dictionary<string, string>();
        private static List<KeyValuePair<WeakReference<Frame>, string>> _registeredFrames = new List<KeyValuePair<WeakReference<Frame>, string>>();

        /// <summary>
        /// Registers a frame under a key, so its navigation is saved by SaveAsync. A frame
        /// registered after RestoreAsync gets its saved navigation back at once.
        /// </summary>
        public static void RegisterFrame(Frame frame, string sessionStateKey)
        {
            _registeredFrames.Add(new KeyValuePair<WeakReference<Frame>, string>(new WeakReference<Frame>(frame), sessionStateKey));
            RestoreFrameNavigationState(frame, sessionStateKey);
        }

        public static async Task SaveAsync()
        {
            try
            {
                foreach (var registeredFrame in _registeredFrames)
                {
                    Frame frame;
                    if (registeredFrame.Key.TryGetTarget(out frame))
                        _sessionState[registeredFrame.Value] = frame.GetNavigationState();
                }

                // Serialized in memory first, so a failure leaves the last saved file whole.
                MemoryStream sessionData = new MemoryStream();
                new DataContractSerializer(typeof(Dictionary<string, string>)).WriteObject(sessionData, _sessionState);

                StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(sessionStateFilename, CreationCollisionOption.ReplaceExisting);
                using (Stream fileStream = await file.OpenStreamForWriteAsync())
                {
                    sessionData.Seek(0, SeekOrigin.Begin);
                    await sessionData.CopyToAsync(fileStream);
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }

        public static async Task RestoreAsync()
        {
            _sessionState = new Dictionary<string, string>();

            try
            {
                StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(sessionStateFilename);
                using (Stream inStream = await file.OpenStreamForReadAsync())
                {
                    _sessionState = (Dictionary<string, string>)new DataContractSerializer(typeof(Dictionary<string, string>)).ReadObject(inStream);
                }

                foreach (var registeredFrame in _registeredFrames)
                {
                    Frame frame;
                    if (registeredFrame.Key.TryGetTarget(out frame))
                        RestoreFrameNavigationState(frame, registeredFrame.Value);
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }

        private static void RestoreFrameNavigationState(Frame frame, string sessionStateKey)
        {
            // Only a frame that shows nothing yet is given its saved navigation: a frame that
            // kept its pages in memory (a resume) keeps them as they are.
            string navigationState;
            if (frame.Content == null && _sessionState.TryGetValue(sessionStateKey, out navigationState))
                frame.SetNavigationState(navigationState);
        }
    }

    public class SuspensionManagerException : Exception
    {
        public SuspensionManagerException(Exception e)
            : base("SuspensionManager failed", e)
        {
        }
    }
}
