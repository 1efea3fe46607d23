namespace YouTubeEngine.Enums
{
    /// <summary>
    /// The access a sign-in asks for.
    /// </summary>
    public enum YouTubePermissionType
    {
        YouTubeUpload,
        YouTubeReadOnly
    }
}
