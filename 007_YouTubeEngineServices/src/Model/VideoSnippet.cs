namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// Metadata of one video; CategoryId is text, though category ids arrive as ints.
    /// </summary>
    public class VideoSnippet
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string CategoryId { get; set; }
        public string[] Tags { get; set; }
    }
}
