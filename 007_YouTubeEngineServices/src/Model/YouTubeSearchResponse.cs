using System.Collections.Generic;
using Newtonsoft.Json;

namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The response of youtube/v3/search; Videos is filled from Items by the service.
    /// </summary>
    public class YouTubeSearchResponse
    {
        public List<SearchResult> Items { get; set; }

        /// <summary>
        /// JsonIgnore keeps Json.NET from reading or writing Videos, so it stays null after
        /// deserializing until the service fills it from Items.
        /// </summary>
        [JsonIgnore]
        public List<YouTubeSimpleVideo> Videos { get; set; }

        public class SearchResult
        {
            public SearchResultId Id { get; set; }
            public SearchResultSnippet Snippet { get; set; }
        }

        public class SearchResultId
        {
            public string VideoId { get; set; }
        }

        public class SearchResultSnippet
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string ChannelTitle { get; set; }
            public Dictionary<string, Thumbnail> Thumbnails { get; set; }
        }

        public class Thumbnail
        {
            public string Url { get; set; }
        }
    }
}
