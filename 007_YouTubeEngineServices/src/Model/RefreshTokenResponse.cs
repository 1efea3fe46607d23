namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The OAuth token response to a refresh token; expires_in is in seconds.
    /// </summary>
    public class RefreshTokenResponse
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
    }
}
