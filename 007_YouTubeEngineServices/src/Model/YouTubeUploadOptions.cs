namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The optional parameters of videos.insert; ToString gives them as query text to append to the upload URL.
    /// NotifySubscribers starts true, as the API's own default.
    /// </summary>
    public class YouTubeUploadOptions
    {
        public bool Stabilize { get; set; }
        public bool AutoLevels { get; set; }
        public bool NotifySubscribers { get; set; } = true;

        public override string ToString()
        {
            return "&stabilize=" + (Stabilize ? "true" : "false")
                + "&autoLevels=" + (AutoLevels ? "true" : "false")
                + "&notifySubscribers=" + (NotifySubscribers ? "true" : "false");
        }
    }
}
