// Stand-in for the download-URL resolver's VideoInfo: one downloadable format of a video, as the resolver would
// describe it (see DownloadUrlResolver.cs for why the resolver itself is a stand-in).
namespace YouTubeEngine.Utils
{
    public class VideoInfo
    {
        public string OriginalUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string Title { get; set; }
        public int Resolution { get; set; }
        public int AudioBitrate { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
