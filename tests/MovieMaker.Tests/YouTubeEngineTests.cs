using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using YouTubeEngine.Services;
using YouTubeEngine.Services.Model;
using YouTubeEngine.Utils;

namespace MovieMaker.Tests
{
    public class YouTubeEngineTests
    {
        // Points the service's search request at a local server instead of googleapis.com.
        private class LocalSearchQuery : YouTubeSearchQuery
        {
            public string Url { get; set; }

            public override string ToString()
            {
                return Url;
            }
        }

        private static async Task<YouTubeSearchResponse> SearchAgainst(int status, string json)
        {
            // Port 0 lets the OS choose a free port. The probe is stopped so HttpListener can bind
            // that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var prefix = "http://localhost:" + port + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly one request with the given status and body. Closing the response
                // lets the client's read finish.
                var serve = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    var bytes = Encoding.UTF8.GetBytes(json);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
                try
                {
                    return await YouTubeService.Istance.Search(new LocalSearchQuery { Url = prefix + "youtube/v3/search" });
                }
                finally
                {
                    // Awaiting the server task surfaces its exceptions, and keeps the listener
                    // open until the reply is sent, even when Search throws.
                    await serve;
                }
            }
        }

        [Fact]
        public void YouTubeVideo_ToString_IsTheCamelCaseInsertBody()
        {
            var video = new YouTubeVideo
            {
                Snippet = new VideoSnippet { CategoryId = "22", Description = "Our trip", Tags = new[] { "sea", "sun" }, Title = "Trip" },
                Status = new VideoStatus { Embeddable = true, License = "youtube", PrivacyStatus = "private" }
            };

            // Names are camelCase and follow the order title, description, categoryId, tags, not
            // the initializer's order.
            Assert.Equal(
                "{\"snippet\":{\"title\":\"Trip\",\"description\":\"Our trip\",\"categoryId\":\"22\",\"tags\":[\"sea\",\"sun\"]}," +
                "\"status\":{\"embeddable\":true,\"license\":\"youtube\",\"privacyStatus\":\"private\"}}",
                video.ToString());
        }

        [Fact]
        public void YouTubeUploadOptions_ToString_AppendsEachOptionToTheUploadQuery()
        {
            var options = new YouTubeUploadOptions { Stabilize = true, AutoLevels = false, NotifySubscribers = true };

            // Every option is written, false included, each prefixed with & so it appends to an
            // existing query.
            Assert.Equal("&stabilize=true&autoLevels=false&notifySubscribers=true", options.ToString());
        }

        [Fact]
        public void YouTubeSearchQuery_ToString_IsTheSearchUrlWithEscapedTerms()
        {
            var query = new YouTubeSearchQuery { Query = "cats & dogs" };

            // Spaces become %20 and & becomes %26, so the & in the term does not split the
            // parameter.
            Assert.Equal(
                "https://www.googleapis.com/youtube/v3/search?part=snippet&type=video&q=cats%20%26%20dogs&key=YOUR_API_KEY",
                query.ToString());
        }

        [Fact]
        public void TheOneWithMostInfo_PrefersTheHighestResolutionWithAudio()
        {
            var silent1080 = new VideoInfo { Resolution = 1080, AudioBitrate = 0 };
            var small = new VideoInfo { Resolution = 360, AudioBitrate = 192 };
            var hd = new VideoInfo { Resolution = 720, AudioBitrate = 128 };
            var hdBetterAudio = new VideoInfo { Resolution = 720, AudioBitrate = 192 };
            IList<VideoInfo> formats = new List<VideoInfo> { silent1080, small, hd, hdBetterAudio };

            // Among formats with audio, the highest resolution wins, so the silent 1080 loses to
            // 720. Between the two 720s, 192 audio beats 128.
            Assert.Same(hdBetterAudio, formats.TheOneWithMostInfo());
            // When no format has audio, the highest resolution wins.
            Assert.Same(silent1080, new List<VideoInfo> { new VideoInfo { Resolution = 480 }, silent1080 }.TheOneWithMostInfo());
        }

        [Fact]
        public async Task Search_ReadsEachResultIntoASimpleVideo()
        {
            var json = "{\"kind\":\"youtube#searchListResponse\",\"items\":[{\"kind\":\"youtube#searchResult\"," +
                "\"id\":{\"kind\":\"youtube#video\",\"videoId\":\"abc123\"}," +
                "\"snippet\":{\"title\":\"A walk\",\"description\":\"By the river\",\"channelTitle\":\"Walker\",\"thumbnails\":{" +
                "\"default\":{\"url\":\"https://i.example/abc123/default.jpg\",\"width\":120,\"height\":90}," +
                "\"medium\":{\"url\":\"https://i.example/abc123/mqdefault.jpg\",\"width\":320,\"height\":180}," +
                "\"high\":{\"url\":\"https://i.example/abc123/hqdefault.jpg\",\"width\":480,\"height\":360}}}}]}";

            var response = await SearchAgainst(200, json);

            var video = Assert.Single(response.Videos);
            Assert.Equal("abc123", video.Id);
            Assert.Equal("A walk", video.Title);
            Assert.Equal("By the river", video.Description);
            Assert.Equal("Walker", video.ChannelTitle);
            // The default, medium and high thumbnails map to Little, Medium and Big.
            Assert.Equal("https://i.example/abc123/default.jpg", video.LittleThumbnailUri);
            Assert.Equal("https://i.example/abc123/mqdefault.jpg", video.MediumThumbnailUri);
            Assert.Equal("https://i.example/abc123/hqdefault.jpg", video.BigThumbnailUri);
        }

        [Fact]
        public async Task Search_Failed_ThrowsTheApiErrorMessage()
        {
            var json = "{\"error\":{\"code\":403,\"message\":\"The request cannot be completed because you have exceeded your quota.\"}}";

            // ThrowsAsync matches the exact type, so a derived exception type would fail here. The
            // message comes from error.message in the body.
            var ex = await Assert.ThrowsAsync<Exception>(() => SearchAgainst(403, json));

            Assert.Equal("The request cannot be completed because you have exceeded your quota.", ex.Message);
        }
    }
}
