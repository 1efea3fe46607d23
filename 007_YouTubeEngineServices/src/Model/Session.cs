using System;

namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// A signed-in Google session, as stored in the local settings.
    /// </summary>
    public class Session
    {
        public string AccessToken { get; set; }
        public string Id { get; set; }
        public string Provider { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
