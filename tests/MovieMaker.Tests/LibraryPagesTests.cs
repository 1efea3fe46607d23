using System.Collections.Generic;
using System.IO;
using System.Linq;
using ContentServer;
using MovieMaker.Models;
using Xunit;

namespace MovieMaker.Tests
{
    public class LibraryPagesTests
    {
        /// <summary>
        /// Only a path is built; no file is created.
        /// </summary>
        private static string InMusicFolder(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), "Music", fileName);
        }

        [Fact]
        public void LibraryListsOnlyItsCatalogueTracksInLibraryWhenDownloaded()
        {
            var entries = new List<CatalogueEntry>
            {
                new CatalogueEntry { Title = "Sea Breeze", Category = "Cinematics", Url = "http://server.example/ambient/Sea%20Breeze.mp3" },
                new CatalogueEntry { Title = "Rain", Category = "Folk", Url = "http://server.example/ambient/Rain.mp3" },
            };
            // TrackDownloader saved Sea Breeze under its address's last segment, still escaped; My Song is another
            // library's download.
            var library = new List<TrackModel>
            {
                TrackCatalogue.FromLibraryFile(InMusicFolder("Sea%20Breeze.mp3"), "02:10", "2.00 MB"),
                TrackCatalogue.FromLibraryFile(InMusicFolder("My Song.mp3"), "03:00", "3.00 MB"),
            };

            var tracks = TrackCatalogue.Build(entries, library);

            // Only catalogue entries are listed, in catalogue order; a library file with no entry,
            // like My Song, is left out.
            Assert.Equal(new[] { "Sea Breeze", "Rain" }, tracks.Select(x => x.Title));
            Assert.Equal(new[] { true, false }, tracks.Select(x => x.InLibrary));
            // Source stays the catalogue URL even when the track is already in the library.
            Assert.Equal("http://server.example/ambient/Sea%20Breeze.mp3", tracks[0].Source);
        }

        [Fact]
        public void LibraryFileNameIsTheNameTheTrackHasInTheMusicFolder()
        {
            var downloaded = TrackCatalogue.FromEntry(new CatalogueEntry { Url = "http://server.example/ambient/Sea%20Breeze.mp3" });
            var listedFromFolder = TrackCatalogue.FromLibraryFile(InMusicFolder("My Song #2.mp3"), "", "");

            Assert.Equal("Sea%20Breeze.mp3", TrackCatalogue.LibraryFileName(downloaded));
            // A folder track keeps its own file name unchanged, including a '#' that a URL would
            // treat as a fragment.
            Assert.Equal("My Song #2.mp3", TrackCatalogue.LibraryFileName(listedFromFolder));
        }

        [Theory]
        [InlineData("rock", TrackModel.TrackCategory.Rock)]
        [InlineData("Jazz", TrackModel.TrackCategory.Other)]
        public void CatalogueCategoryTheAppDoesNotKnowIsOther(string category, TrackModel.TrackCategory expected)
        {
            var track = TrackCatalogue.FromEntry(new CatalogueEntry { Title = "t", Category = category, Url = "http://server.example/t.mp3" });

            Assert.Equal(expected, track.Category);
        }
    }
}
