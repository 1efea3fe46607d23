// Stand-in for the download-URL resolver: finding a video's download links takes YouTube's own servers (its watch
// pages and player scripts), which can't be had here, so this resolver finds no links and returns an empty list.
// It sits in YouTubeEngine.Utils because that is the namespace YouTubeService reaches it through.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace YouTubeEngine.Utils
{
    public static class DownloadUrlResolver
    {
        public static Task<IEnumerable<VideoInfo>> GetVideosAsync(string videoUrl, bool decryptSignature, string title = null)
        {
            return Task.FromResult(Enumerable.Empty<VideoInfo>());
        }
    }
}
