namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// One video found by a search.
    /// </summary>
    public class YouTubeSimpleVideo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ChannelTitle { get; set; }
        /// <summary>
        /// The thumbnail URIs are plain strings and are not checked as URIs.
        /// </summary>
        public string LittleThumbnailUri { get; set; }
        public string MediumThumbnailUri { get; set; }
        public string BigThumbnailUri { get; set; }
    }
}
