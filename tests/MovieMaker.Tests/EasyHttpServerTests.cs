using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using EasyHttpServer.Utils;
using RemoteDesktopManager.html;
using RemoteDesktopManager.MovieMaker;
using Xunit;

namespace MovieMaker.Tests
{
    public class EasyHttpServerTests
    {
        [Fact]
        public void Locate_GivesEveryMatchAtOrAfterTheStart()
        {
            byte[] data = Encoding.ASCII.GetBytes("abcabcab");

            // The match at 6 ends on the last byte and still counts; a start of 1 skips the match
            // at 0, but offsets stay absolute.
            Assert.Equal(new[] { 0, 3, 6 }, data.Locate(Encoding.ASCII.GetBytes("ab")));
            Assert.Equal(new[] { 3, 6 }, data.Locate(Encoding.ASCII.GetBytes("ab"), 1));
            Assert.Empty(data.Locate(Encoding.ASCII.GetBytes("abd")));
        }

        [Fact]
        public void Util_ContentType_IsAHeaderLineChosenByExtensionInAnyCase()
        {
            // The header line ends in CRLF; an unknown extension or no extension gives an empty
            // string, not a header.
            Assert.Equal("Content-Type: text/html\r\n", Util.getContentType("html\\files.html"));
            Assert.Equal("Content-Type: image/jpeg\r\n", Util.getContentType("PHOTO.JPG"));
            Assert.Equal("Content-Type: video/mp4\r\n", Util.getContentType("clip.mp4"));
            Assert.Equal("", Util.getContentType("Trip.wlmp"));
            Assert.Equal("", Util.getContentType("README"));
        }

        [Fact]
        public void FilesListing_LinksEachFileToItsRoute()
        {
            // .mm, .mp3 in any case, and .mp4 get their own routes; any other file links to
            // files.html with its full path in pd.
            Assert.Equal("movie_maker/Trip.mm", files.fileLink("Trip.mm", "C:\\Data\\Trip.mm"));
            Assert.Equal("play_mp3/Song.MP3", files.fileLink("Song.MP3", "C:\\Data\\Song.MP3"));
            Assert.Equal("play_avi/clip.mp4", files.fileLink("clip.mp4", "C:\\Data\\clip.mp4"));
            Assert.Equal("files.html?pd=C:\\Data\\notes.txt", files.fileLink("notes.txt", "C:\\Data\\notes.txt"));
        }

        [Fact]
        public async Task Wlmp_PutsEachClipOnItsTrackWithItsTrims()
        {
            Project project = movie_maker.newProject("Trip");
            movie_maker.addClip(project, 1, "C:\\Videos\\a.mp4", "2", TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5), 1);
            movie_maker.addClip(project, 1, "C:\\Pictures\\b.jpg", "1", TimeSpan.FromSeconds(7), TimeSpan.Zero, TimeSpan.FromSeconds(7), 1);
            // This empty-path clip adds no media item and is not among track 1's extent refs.
            movie_maker.addClip(project, 1, "", "7", TimeSpan.FromSeconds(3), TimeSpan.Zero, TimeSpan.FromSeconds(3), 1);
            // Same file as the first clip, so media item 1 is reused; outTime is inTime plus
            // length: 10 + 4 = 14, as 2 + 5 = 7 above.
            movie_maker.addClip(project, 1, "C:\\Videos\\a.mp4", "2", TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(4), 1);
            movie_maker.addClip(project, 2, "C:\\Music\\c.mp3", "3", TimeSpan.FromSeconds(180), TimeSpan.Zero, TimeSpan.FromSeconds(60), 1);

            MemoryStream resp = new MemoryStream();
            await movie_maker.writeWlmp(resp, project);

            string text = Encoding.UTF8.GetString(resp.ToArray());
            int body = text.IndexOf("\r\n\r\n") + 4;
            // Content-Length counts only the bytes after the blank line that ends the headers.
            Assert.StartsWith("HTTP/1.1 200 OK\r\nContent-Length: " + (resp.Length - body) + "\r\n", text);
            Assert.Contains("Content-Disposition: attachment; filename=Trip.wlmp\r\n", text.Substring(0, body));

            XElement root = XDocument.Load(new MemoryStream(resp.ToArray(), body, (int)resp.Length - body)).Root;
            Assert.Equal("Project", root.Name.LocalName);
            Assert.Equal("65540", (string)root.Attribute("version"));
            // Media ids count from 1 in order of first use; mediaItemType is 1 for video, 2 for
            // image, 4 for audio.
            Assert.Equal(new[] { "1|C:\\Videos\\a.mp4|1", "2|C:\\Pictures\\b.jpg|2", "3|C:\\Music\\c.mp3|4" },
                root.Element("MediaItems").Elements("MediaItem").Select(m => m.Attribute("id").Value + "|" + m.Attribute("filePath").Value + "|" + m.Attribute("mediaItemType").Value));

            XElement extents = root.Element("Extents");
            // Clip extent ids start at 5, after selector ids 1 to 4.
            Assert.Equal(new[] { "5|1|2|7", "7|1|10|14" }, extents.Elements("VideoClip").Select(c => c.Attribute("extentID").Value + "|" + c.Attribute("mediaItemID").Value + "|" + c.Attribute("inTime").Value + "|" + c.Attribute("outTime").Value));
            Assert.Equal("6|2|7", extents.Elements("ImageClip").Select(c => c.Attribute("extentID").Value + "|" + c.Attribute("mediaItemID").Value + "|" + c.Attribute("duration").Value).Single());
            Assert.Equal("8|3|0|60", extents.Elements("AudioClip").Select(c => c.Attribute("extentID").Value + "|" + c.Attribute("mediaItemID").Value + "|" + c.Attribute("inTime").Value + "|" + c.Attribute("outTime").Value).Single());
            // Selectors 3 and 4 are written even though no clip is on them.
            Assert.Equal(new[] { "1:5,6,7", "2:8", "3:", "4:" },
                extents.Elements("ExtentSelector").Select(s => s.Attribute("extentID").Value + ":" + string.Join(",", s.Element("ExtentRefs").Elements("ExtentRef").Select(r => r.Attribute("id").Value))));
        }
    }
}
