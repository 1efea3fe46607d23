using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The video resource of an upload; ToString gives the JSON body of videos.insert.
    /// </summary>
    public class YouTubeVideo
    {
        public VideoSnippet Snippet { get; set; }
        public VideoStatus Status { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }
    }
}
