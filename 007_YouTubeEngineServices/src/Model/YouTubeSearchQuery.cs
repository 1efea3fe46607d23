using System;

namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// A video search; ToString gives the youtube/v3/search URL that the service requests.
    /// </summary>
    public class YouTubeSearchQuery
    {
        public string Query { get; set; }

        public override string ToString()
        {
            return "https://www.googleapis.com/youtube/v3/search?part=snippet&type=video&q=" + Uri.EscapeDataString(Query) + "&key=" + Uri.EscapeDataString("YOUR_API_KEY");
        }
    }
}
