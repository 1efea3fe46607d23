namespace YouTubeEngine.Services.Model
{
    /// <summary>
    /// A video category that an upload can be filed under.
    /// </summary>
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
