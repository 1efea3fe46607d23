using System.Collections.Generic;
using System.Linq;

namespace YouTubeEngine.Utils
{
    public static class VideoInfoExtensions
    {
        /// <summary>
        /// Picks the richest format: the highest resolution among the formats that have audio, the best
        /// audio on a tie. When no format has audio, the highest resolution.
        /// </summary>
        public static VideoInfo TheOneWithMostInfo(this IEnumerable<VideoInfo> videoInfos)
        {
            return videoInfos
                .OrderByDescending(info => info.AudioBitrate > 0)
                .ThenByDescending(info => info.Resolution)
                .ThenByDescending(info => info.AudioBitrate)
                .FirstOrDefault();
        }
    }
}
