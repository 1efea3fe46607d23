namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The OAuth token response to an authorization code; expires_in is in seconds.
    /// </summary>
    public class ServiceResponse
    {
        public string access_token { get; set; }
        public string id_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
    }
}
