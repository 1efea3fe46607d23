using System.Collections.Generic;

namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// The response of youtube/v3/videoCategories.
    /// </summary>
    public class YouTubeCategoryResponse
    {
        public List<CategoryItem> Items { get; set; }

        public class CategoryItem
        {
            /// <summary>
            /// Id is an int here, while VideoSnippet.CategoryId holds it as a string.
            /// </summary>
            public int Id { get; set; }
            public CategorySnippet Snippet { get; set; }
        }

        public class CategorySnippet
        {
            public string Title { get; set; }
        }
    }
}
