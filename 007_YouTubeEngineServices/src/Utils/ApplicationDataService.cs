using Windows.Foundation.Collections;
using Windows.Storage;

namespace YouTubeEngine.Utils
{
    /// <summary>
    /// Gives the app's local settings, where the signed-in session is stored.
    /// </summary>
    public class ApplicationDataService
    {
        /// <summary>
        /// The local settings values; reading a key that was never stored gives null.
        /// </summary>
        public IPropertySet LocalSettings
        {
            get { return ApplicationData.Current.LocalSettings.Values; }
        }
    }
}
