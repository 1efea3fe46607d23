namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// License and PrivacyStatus are plain strings, so their values are not checked here.
    /// </summary>
    public class VideoStatus
    {
        public bool Embeddable { get; set; }
        public string License { get; set; }
        public string PrivacyStatus { get; set; }
    }
}
