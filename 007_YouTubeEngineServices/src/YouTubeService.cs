/*
 * Wraps YouTube and Google OAuth access for a Windows app behind one lazily created shared
 * instance. Sign-in runs in two halves. LoginAsync either starts the web authentication broker,
 * whose result later reaches Finalize, or refreshes the stored access token. Finalize exchanges
 * the returned code for tokens and persists them. Session fields live as strings in local
 * application settings: Save writes them, GetSession reads them back, and CleanSession removes
 * them, while a LoginToken flag marks whether the stored session counts as valid. Search and
 * category lookups call the Data API through HttpClient; downloads and uploads hand work to the
 * background transfer APIs and return the pending operation.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Windows.Security.Authentication.Web;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Globalization;
using GoogleService.Annotations;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Activation;
using YouTubeEngine.Enums;
using YouTubeEngine.Services.Model;
using YouTubeEngine.Utils;
using Windows.Networking.BackgroundTransfer;

namespace YouTubeEngine.Services
{
    /// <summary>
    /// The constructor is private, so the only instance is the one handed out by Istance.
    /// </summary>
    public class YouTubeService
    {
        #region Singleton

        [UsedImplicitly]
        private static YouTubeService _istance;

        public static YouTubeService Istance
        {
            // Creates the instance on first access and returns that same object on every later
            // read.
            get { return _istance ?? (_istance = new YouTubeService()); }
        }

        /// <summary>
        /// Every read and write of session values and of the LoginToken flag goes through this
        /// object.
        /// </summary>
        private readonly ApplicationDataService _applicationSettings;

        private YouTubeService()
        {
            _applicationSettings = new ApplicationDataService();
        }

        #endregion

        public bool IsUserLoggedIn
        {
            // True only while the stored expiry is in the future and LoginToken is true. If
            // nothing is stored, GetSession yields DateTime.MinValue, so the first test fails and
            // the && skips the bool cast of the flag. An expiry saved an hour ago also gives false
            // before the flag is read.
            get
            {
                var session = GetSession();
                return session.ExpireDate > DateTime.Now && (bool)_applicationSettings.LocalSettings["LoginToken"];
            }
        }

        /// <summary>
        /// Writes each session field as a string. The expiry is stored as its Ticks count in
        /// invariant culture so that GetSession can parse it back with long.TryParse.
        /// SaveEncryptedSettingValue skips null or blank fields, so a previously stored value for
        /// that key stays in place. validSession sets LoginToken, which lets a refresh that
        /// returned no access token mark the session invalid.
        /// </summary>
        private void Save(Session session, bool validSession = true)
        {
            SaveEncryptedSettingValue("session_token", session.AccessToken);
            SaveEncryptedSettingValue("session_id", session.Id);
            SaveEncryptedSettingValue("session_expiredate", session.ExpireDate.Ticks.ToString(CultureInfo.InvariantCulture));
            SaveEncryptedSettingValue("session_provider", session.Provider);
            SaveEncryptedSettingValue("refresh_token", session.RefreshToken);
            _applicationSettings.LocalSettings["LoginToken"] = validSession;
        }

        /// <summary>
        /// Removes every session key plus LoginToken. Afterwards GetSession falls back to
        /// DateTime.MinValue, so IsUserLoggedIn reports false.
        /// </summary>
        private void CleanSession()
        {
            _applicationSettings.LocalSettings.Remove("session_token");
            _applicationSettings.LocalSettings.Remove("session_id");
            _applicationSettings.LocalSettings.Remove("session_expiredate");
            _applicationSettings.LocalSettings.Remove("session_provider");
            _applicationSettings.LocalSettings.Remove("refresh_token");
            _applicationSettings.LocalSettings.Remove("LoginToken");
        }

        /// <summary>
        /// Returns null when the key is absent or holds null, and otherwise the stored value's
        /// string form.
        /// </summary>
        private string LoadEncryptedSettingValue(string key)
        {
            string result = null;

            var item = _applicationSettings.LocalSettings[key];
            if (item != null)
            {
                result = item.ToString();
            }

            return result;
        }

        /// <summary>
        /// Null, empty or whitespace keys and values are ignored rather than stored, so this never
        /// clears an existing entry.
        /// </summary>
        private void SaveEncryptedSettingValue(string key, string value)
        {
            if (!String.IsNullOrWhiteSpace(key) && !String.IsNullOrWhiteSpace(value))
            {
                _applicationSettings.LocalSettings[key] = value;
            }
        }

        /// <summary>
        /// Resolves the video's page URL into downloadable streams, takes the one
        /// TheOneWithMostInfo selects, and registers a download with the supplied
        /// BackgroundDownloader. The returned operation has not been started yet. Only null
        /// arguments throw. A failure while resolving or creating the download, or an empty result
        /// list, yields null instead of an exception.
        /// </summary>
        public async Task<DownloadOperation> DownloadVideo(VideoInfo videoToDownload, BackgroundDownloader downloader, StorageFile destinationFile)
        {
            if (videoToDownload == null)
            {
                throw new ArgumentNullException("videoToDownload", "Can't be null!");
            }

            if (downloader == null)
            {
                throw new ArgumentNullException("downloader", "Can't be null!");
            }

            if (destinationFile == null)
            {
                throw new ArgumentNullException("destinationFile", "Can't be null!");
            }

            try
            {
                // Unlike the GetVideoInfos overloads, this passes true and the video's string form
                // to the resolver.
                var result = await DownloadUrlResolver.GetVideosAsync(videoToDownload.OriginalUrl, true, videoToDownload.ToString());

                // Reuses the result when it is already a list, so the sequence is not enumerated
                // twice.
                var videoInfos = result as IList<VideoInfo> ?? result.ToList();
                if (result != null && videoInfos.Count() != 0)
                {
                    var info = videoInfos.TheOneWithMostInfo();
                    return downloader.CreateDownload(new Uri(info.DownloadUrl), destinationFile);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Fetches the video categories for a region and maps each item to a Category holding its
        /// id and snippet title. A null or blank region throws ArgumentNullException. A non-success
        /// status becomes an exception carrying the API's error message, and the catch rethrows it
        /// with a bare throw, which keeps its stack trace.
        /// </summary>
        public async Task<IEnumerable<Category>> GetAvailableCategories(string regionCode = "US")
        {
            if (String.IsNullOrWhiteSpace(regionCode))
            {
                throw new ArgumentNullException("regionCode", "Can't be null!");
            }

            try
            {
                var client = new HttpClient();
                // The region code is appended without escaping, so it must already be URL-safe,
                // such as a two-letter country code.
                var request = new HttpRequestMessage(HttpMethod.Get, "https://www.googleapis.com/youtube/v3/videoCategories?part=snippet&regionCode=" + regionCode + "&key=" + Uri.EscapeDataString("YOUR_API_KEY"));

                var response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    var error = JsonConvert.DeserializeObject<YouTubeErrorResponse>(json);
                    throw new Exception(error.Error.message);
                }

                var categoryResponse = JsonConvert.DeserializeObject<YouTubeCategoryResponse>(json);

                return categoryResponse.Items.Select(
                        searchResult => new Category() { Id = searchResult.Id, Name = searchResult.Snippet.Title }
                    )
                    .ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds a Session from local settings. Missing values come back null, and a missing or
        /// unparsable expiry becomes DateTime.MinValue, so such a session is always treated as
        /// expired.
        /// </summary>
        private Session GetSession()
        {
            DateTime expireDate = DateTime.MinValue;

            var expireDateString = LoadEncryptedSettingValue("session_expiredate");
            if (!String.IsNullOrWhiteSpace(expireDateString))
            {
                long expireDateTicks;
                if (long.TryParse(expireDateString, out expireDateTicks))
                {
                    expireDate = new DateTime(expireDateTicks);
                }
            }

            var session = new Session
            {
                AccessToken = LoadEncryptedSettingValue("session_token"),
                Id = LoadEncryptedSettingValue("session_id"),
                ExpireDate = expireDate,
                Provider = LoadEncryptedSettingValue("session_provider"),
                RefreshToken = LoadEncryptedSettingValue("refresh_token")
            };

            return session;
        }

        /// <summary>
        /// Turns a broker result into a new Session. On success it pulls the code from the response
        /// data, exchanges it through GetToken, and sets the expiry to now plus expires_in seconds;
        /// an expires_in of 3600 gives one hour from now. An HTTP error or user cancellation
        /// throws, and any other status returns null.
        /// </summary>
        private async Task<Session> GetSession(WebAuthenticationResult result)
        {
            if (result.ResponseStatus == WebAuthenticationStatus.Success)
            {
                var code = GetCode(result.ResponseData);

                var token = await GetToken(code);

                var total = Convert.ToDouble(token.expires_in);
                var expiry = DateTime.Now;
                var actualExpiry = expiry.AddSeconds(total);

                var session = new Session();
                session.AccessToken = token.access_token;
                session.ExpireDate = actualExpiry;
                session.Id = token.id_token;
                session.Provider = "google";
                session.RefreshToken = token.refresh_token;

                return session;
            }
            else if (result.ResponseStatus == WebAuthenticationStatus.ErrorHttp)
            {
                throw new Exception("Error http");
            }
            else if (result.ResponseStatus == WebAuthenticationStatus.UserCancel)
            {
                throw new Exception("User Canceled.");
            }

            return null;
        }

        public async Task<IEnumerable<VideoInfo>> GetVideoInfos(string youtubeVideoUrl)
        {
            if (String.IsNullOrWhiteSpace(youtubeVideoUrl))
            {
                throw new ArgumentNullException("youtubeVideoUrl", "Can't be null!");
            }

            // Passes false as the resolver's second argument and returns the resolver's result
            // unchanged.
            var result = await DownloadUrlResolver.GetVideosAsync(youtubeVideoUrl, false);
            return result;
        }

        public async Task<IEnumerable<VideoInfo>> GetVideoInfos(YouTubeSimpleVideo simpleVideo)
        {
            if (simpleVideo == null)
            {
                throw new ArgumentNullException("simpleVideo", "Can't be null!");
            }

            // Builds the watch-page URL from the video id, so an id of abc becomes the watch URL
            // with v=abc, then resolves it as the string overload does.
            var url = "http://www.youtube.com/watch?v=" + simpleVideo.Id;
            var result = await DownloadUrlResolver.GetVideosAsync(url, false);

            return result;
        }

        /// <summary>
        /// Returns true only when the stored session is flagged valid and its refresh succeeds.
        /// Without the flag, it launches the broker sign-in and returns false at once, because that
        /// result arrives later through Finalize. Any exception, including a failed refresh, wipes
        /// the stored session and returns false.
        /// </summary>
        public async Task<bool> LoginAsync()
        {
            try
            {
                var session = GetSession();

                // The key is checked first because the settings indexer yields null for an absent
                // key, and casting that null to bool would throw.
                var value = _applicationSettings.LocalSettings.Keys.Contains("LoginToken") && (bool)_applicationSettings.LocalSettings["LoginToken"];
                if (!value)
                {
                    await LoginAsyncInternal(YouTubePermissionType.YouTubeUpload);
                    return false;
                }

                // This uses the session read from the settings stored earlier, so its refresh token
                // comes from the last sign-in.
                await RefreshTokenAsync(session);

                return value;
            }
            catch (Exception ex)
            {
                CleanSession();
                return false;
            }
        }

        /// <summary>
        /// Builds the Google authorization URL for the chosen permission and hands it to
        /// AuthenticateAndContinue. Its result comes back through app activation, not through this
        /// call, so the returned task always carries null. A permission type other than the two
        /// handled leaves the scope empty.
        /// </summary>
        private Task<Session> LoginAsyncInternal(YouTubePermissionType _youTubePermissionType)
        {
            string scope = "";

            switch (_youTubePermissionType)
            {
                case YouTubePermissionType.YouTubeUpload:
                    scope = "https://www.googleapis.com/auth/youtube.upload";
                    break;
                case YouTubePermissionType.YouTubeReadOnly:
                    scope = "https://www.googleapis.com/auth/youtube.readonly";
                    break;
            }

            StringBuilder builder = new StringBuilder();
            builder.Append("https://accounts.google.com/o/oauth2/auth?client_id=");
            builder.Append(Uri.EscapeDataString("YOUR_CLIENT_ID"));
            builder.Append("&scope=");
            builder.Append(Uri.EscapeDataString(scope));
            builder.Append("&redirect_uri=");
            builder.Append(Uri.EscapeDataString("http://localhost"));
            builder.Append("&state=foobar");
            builder.Append("&response_type=code");

            Uri uri = new Uri(builder.ToString());
            
            WebAuthenticationBroker.AuthenticateAndContinue(uri, new Uri("http://localhost"));
            return Task.FromResult<Session>(null);
        }

        /// <summary>
        /// Splits the redirect data on ampersands and returns the first piece containing code, with
        /// the key included. For data ending in state=foobar&amp;code=xyz, the result is code=xyz.
        /// GetToken prepends that piece directly as the first form field. Returns null when no
        /// piece matches.
        /// </summary>
        private string GetCode(string webAuthResultResponseData)
        {
            var parts = webAuthResultResponseData.Split('&');

            return parts.FirstOrDefault(value => value.Contains("code"));
        }

        /// <summary>
        /// Completes the sign-in started by LoginAsyncInternal. It converts the continuation's
        /// broker result into a session and stores it with LoginToken set to true. Any failure
        /// returns null, and a null session makes Save fail before it writes anything.
        /// </summary>
        public async Task<Session> Finalize(
            WebAuthenticationBrokerContinuationEventArgs args
        )
        {
            try
            {
                Session session = await GetSession(args.WebAuthenticationResult);
                Save(session);

                return session;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Exchanges an authorization code for tokens by posting a form-encoded body to the token
        /// endpoint. A non-success status throws with the message taken from the error JSON.
        /// </summary>
        private static async Task<ServiceResponse> GetToken(string code)
        {
            var content = new StringBuilder();
            content.Append(code);
            content.Append("&client_id=");
            content.Append(Uri.EscapeDataString("YOUR_CLIENT_ID"));
            content.Append("&client_secret=");
            content.Append(Uri.EscapeDataString("YOUR_CLIENT_SECRET"));
            content.Append("&redirect_uri=");
            content.Append(Uri.EscapeDataString("http://localhost"));
            content.Append("&grant_type=authorization_code");

            var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri("https://accounts.google.com/o/oauth2/token"));

            request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");

            var response = await client.SendAsync(request);
            var json = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                var error = JsonConvert.DeserializeObject<YouTubeErrorResponse>(json);
                throw new Exception(error.Error.message);
            }

            var parsed = JsonConvert.DeserializeObject<ServiceResponse>(json);

            return parsed;
        }

        /// <summary>
        /// Clears all stored session values. An exception from reading or clearing them is caught
        /// and not rethrown to the caller.
        /// </summary>
        public void Logout()
        {
            Exception error = null;

            try
            {
                var session = GetSession();
                CleanSession();
            }
            catch (Exception ex)
            {
                error = ex;
            }
        }

        /// <summary>
        /// Uses the stored refresh token to obtain a new access token. It then saves a session that
        /// keeps the old refresh token, id and provider, with a new expiry of now plus expires_in
        /// seconds. If the response has no access_token, LoginToken is saved as false, and because
        /// Save skips null values the earlier access token stays stored.
        /// </summary>
        private async Task<Session> RefreshTokenAsync(Session currentSession)
        {
            var content = new StringBuilder();
            content.Append("client_id=");
            content.Append(Uri.EscapeDataString("YOUR_CLIENT_ID"));
            content.Append("&client_secret=");
            content.Append(Uri.EscapeDataString("YOUR_CLIENT_SECRET"));
            content.Append("&refresh_token=");
            // Uri.EscapeDataString throws on null, so a session with no stored refresh token fails
            // here, and LoginAsync then clears the session.
            content.Append(Uri.EscapeDataString(currentSession.RefreshToken));
            content.Append("&grant_type=refresh_token");

            var client = new HttpClient();

            var request = new HttpRequestMessage(HttpMethod.Post, new Uri("https://accounts.google.com/o/oauth2/token"));
            request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");

            var response = await client.SendAsync(request);
            var json = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                var error = JsonConvert.DeserializeObject<YouTubeErrorResponse>(json);
                throw new Exception(error.Error.message);
            }

            var refreshTokenResponse = JsonConvert.DeserializeObject<RefreshTokenResponse>(json);

            var total = Convert.ToDouble(refreshTokenResponse.expires_in);
            var expiry = DateTime.Now;
            var actualExpiry = expiry.AddSeconds(total);

            var session = new Session();
            session.RefreshToken = currentSession.RefreshToken;
            session.AccessToken = refreshTokenResponse.access_token;
            session.Id = currentSession.Id;
            session.Provider = currentSession.Provider;
            session.ExpireDate = actualExpiry;

            var isValidSession = refreshTokenResponse.access_token != null;
            Save(session, isValidSession);

            return session;
        }

        /// <summary>
        /// Sends the query's string form as the request URL. Each result is copied into a
        /// YouTubeSimpleVideo with its three thumbnail sizes and its video id. A non-success status
        /// or any parsing error reaches the caller as an exception.
        /// </summary>
        public async Task<YouTubeSearchResponse> Search(YouTubeSearchQuery query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "Can't be null!");
            }

            try
            {
                var client = new HttpClient();
                var request = new HttpRequestMessage(HttpMethod.Get, query.ToString());

                var response = await client.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    var error = JsonConvert.DeserializeObject<YouTubeErrorResponse>(json);
                    throw new Exception(error.Error.message);
                }

                var searchResponse = JsonConvert.DeserializeObject<YouTubeSearchResponse>(json);

                // Videos is rebuilt from scratch on every call. Each item must carry high, default
                // and medium thumbnails, because the dictionary lookups throw on a missing key.
                searchResponse.Videos = new List<YouTubeSimpleVideo>();
                foreach (var searchResult in searchResponse.Items)
                {
                    searchResponse.Videos.Add(
                        new YouTubeSimpleVideo()
                        {
                            BigThumbnailUri = searchResult.Snippet.Thumbnails["high"].Url,
                            ChannelTitle = searchResult.Snippet.ChannelTitle,
                            Description = searchResult.Snippet.Description,
                            LittleThumbnailUri = searchResult.Snippet.Thumbnails["default"].Url,
                            MediumThumbnailUri = searchResult.Snippet.Thumbnails["medium"].Url,
                            Title = searchResult.Snippet.Title,
                            Id = searchResult.Id.VideoId
                        }
                    );
                }

                return searchResponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Starts a resumable upload in two steps. A metadata POST returns a session URL in its
        /// Location header, and then the file bytes are queued as a PUT on the BackgroundUploader.
        /// Null arguments throw only when a user is logged in. The method returns null when no user
        /// is logged in or when any later step fails, and the caller must start the returned
        /// operation.
        /// </summary>
        public async Task<UploadOperation> Upload(
            StorageFile file,
            BackgroundUploader backgroundUploader,
            YouTubeVideo videoInfo,
            YouTubeUploadOptions options = null
        )
        {
            if (IsUserLoggedIn)
            {
                if (file == null)
                {
                    throw new ArgumentNullException("file", "Can't be null!");
                }

                if (backgroundUploader == null)
                {
                    throw new ArgumentNullException("backgroundUploader", "Can't be null!");
                }

                if (videoInfo == null)
                {
                    throw new ArgumentNullException("videoInfo", "Can't be null!");
                }

                try
                {
                    var httpClient = new HttpClient();

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetSession().AccessToken);

                    var fileBasicProperties = await file.GetBasicPropertiesAsync();

                    // Declares the file's byte size and type before any data is sent, as the
                    // resumable upload request carries them in headers.
                    httpClient.DefaultRequestHeaders.Add("X-Upload-Content-Length", fileBasicProperties.Size.ToString());
                    httpClient.DefaultRequestHeaders.Add("X-upload-content-type", "video/*");

                    if (options == null)
                    {
                        options = new YouTubeUploadOptions();
                    }

                    var serializedVideoInfo = videoInfo.ToString();

                    var content = new StringContent(serializedVideoInfo);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "UTF-8" };
                    // The length is the UTF-8 byte count, not the character count; an accented e
                    // is one character but two bytes.
                    content.Headers.ContentLength = Encoding.UTF8.GetBytes(serializedVideoInfo).Length;

                    // The options' string form is appended straight after the part parameter, so
                    // whatever it yields must continue this query string.
                    var response = await httpClient.PostAsync("https://www.googleapis.com/upload/youtube/v3/videos?uploadType=resumable&part=snippet,status" + options.ToString(), content);

                    try
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException ex)
                    {
                        // A failure whose message contains 401 is not thrown here, and execution
                        // continues to the Location header read.
                        if (!ex.Message.Contains("401"))
                        {
                            throw ex;
                        }
                    }

                    var url = new Uri(response.Headers.Location.AbsoluteUri);

                    // These settings change the caller's uploader instance, so they remain in
                    // effect for any later uploads made with it.
                    backgroundUploader.Method = "PUT";
                    backgroundUploader.SetRequestHeader("Content-Type", "application/octet-stream");

                    Stream stream = await file.OpenStreamForReadAsync();
                    var uploadOperation = await backgroundUploader.CreateUploadFromStreamAsync(url, stream.AsRandomAccessStream());
                    return uploadOperation;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }
    }

}
