// Stand-in for the app maker's content server, which serves the catalogue of each track and sound library (each
// track's title, duration, size, category and download address). The server can't be had here, so every catalogue
// it answers is empty: the library pages then list no tracks.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ContentServer
{
    public class CatalogueEntry
    {
        public string Title { get; set; }
        public string Duration { get; set; }
        public string Size { get; set; }
        public string Category { get; set; }
        public string Url { get; set; }
    }

    public static class Catalogue
    {
        public static Task<IList<CatalogueEntry>> GetTracksAsync(string library)
        {
            return Task.FromResult<IList<CatalogueEntry>>(new List<CatalogueEntry>());
        }
    }
}
