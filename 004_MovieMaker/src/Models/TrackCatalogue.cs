using System;
using System.Collections.Generic;
using System.Linq;
using ContentServer;

namespace MovieMaker.Models
{
    /// <summary>
    /// Builds the track list of a library page: the library's catalogue on the content server, each track in the
    /// library when its file is already in the Music folder.
    /// </summary>
    public static class TrackCatalogue
    {
        /// <summary>
        /// The name of the track's file in the Music folder. TrackDownloader saves a download under the last
        /// segment of its address, still escaped (TrackModel.FileName); a track read from the folder itself
        /// has the file's own name.
        /// </summary>
        public static string LibraryFileName(TrackModel track)
        {
            Uri uri = new Uri(track.Source);
            return uri.IsFile ? System.IO.Path.GetFileName(uri.LocalPath) : track.FileName;
        }

        public static TrackModel FromEntry(CatalogueEntry entry)
        {
            // A category the app does not know is shown as Other.
            TrackModel.TrackCategory category;
            if (!Enum.TryParse(entry.Category, true, out category))
                category = TrackModel.TrackCategory.Other;

            return new TrackModel() { Title = entry.Title, Duration = entry.Duration, Size = entry.Size, Category = category, Source = entry.Url };
        }

        public static TrackModel FromLibraryFile(string path, string duration, string size)
        {
            return new TrackModel()
            {
                Title = System.IO.Path.GetFileNameWithoutExtension(path),
                Duration = duration,
                Size = size,
                Category = TrackModel.TrackCategory.Other,
                Source = new Uri(path).AbsoluteUri,
                InLibrary = true
            };
        }

        public static List<TrackModel> Build(IEnumerable<CatalogueEntry> entries, IEnumerable<TrackModel> libraryTracks)
        {
            var libraryFileNames = libraryTracks.Select(x => LibraryFileName(x)).ToList();

            var tracks = entries.Select(x => FromEntry(x)).ToList();
            foreach (var track in tracks)
                track.InLibrary = libraryFileNames.Contains(track.FileName);

            return tracks;
        }
    }
}
