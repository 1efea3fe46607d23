/*
 * Names the overlay buttons with implicit values: mergeAllClips is 0 and each later member counts
 * up by one. Inserting or reordering a member therefore shifts every number after it.
 */
namespace MovieMaker.Models
{
    public enum OverlayButtonEnum
    {
        mergeAllClips,
        muteAllClips,
        changeAllImageDurations,
        grabMp3,
        saveProject,
        MMConsole,
        encodeVideo,
        voiceNote,
        videoCamera,

        addTitle,
        YouTubeDownloadVideo,
        YouTubeDownloadTrack,

        addClip,
        addClipFromPhone,
        addTrack,
        addTrackFromPhone,

        TrackLibrary,
        AudioSoundLibrary,
        ExclusiveTrackLibrary,
        
		runAppMelodie,
		InstagramUpload,
		YouTubeUpload,
        share
    }
}
