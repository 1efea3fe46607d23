namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The error body of a failed Google API call: {"error":{"code":...,"message":...}}.
    /// </summary>
    public class YouTubeErrorResponse
    {
        public YouTubeError Error { get; set; }

        public class YouTubeError
        {
            public string message { get; set; }
        }
    }
}
