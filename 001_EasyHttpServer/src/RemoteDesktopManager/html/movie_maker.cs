using EasyHttpServer.Server;
using EasyHttpServer.Utils;
using RemoteDesktopManager.MovieMaker;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Windows.Media.Editing;
using Windows.Storage;

namespace RemoteDesktopManager.html
{
    /// <summary>
    /// The page of a Movie Maker project (a MediaComposition saved as .mm): its clips, and the
    /// link that exports it as a Windows Live Movie Maker project (.wlmp).
    /// </summary>
    public class movie_maker : PageInterface
    {
        /// <summary>
        /// One path for the whole page: render and generateWlmp both load the composition saved
        /// there, so it must be set before either runs.
        /// </summary>
        public static string mmfilepath;

        public override async Task<string> render(string filepath, string html, Dictionary<string, string> parameters, List<PostParameter> values)
        {
            MediaComposition composition = await MediaComposition.LoadAsync(await StorageFile.GetFileFromPathAsync(mmfilepath));
            string name = Path.GetFileNameWithoutExtension(mmfilepath);

            StringBuilder sb = new StringBuilder();
            // Main-track clips are listed first, then background audio tracks, each in composition
            // order.
            foreach (MediaClip clip in composition.Clips)
                sb.Append(clipLine(userData(clip.UserData, "FilePath"), clip.TrimmedDuration));
            foreach (BackgroundAudioTrack track in composition.BackgroundAudioTracks)
                sb.Append(clipLine(userData(track.UserData, "FilePath"), track.TrimmedDuration));

            return html.Replace("<%name%>", name).Replace("<%clips%>", sb.ToString()).Replace("<%wlmp%>", "/movie_maker_convert/" + name + ".wlmp");
        }

        /// <summary>
        /// Writes the whole response: the project at mmfilepath as a .wlmp download.
        /// </summary>
        public static async Task generateWlmp(Stream resp)
        {
            MediaComposition composition = await MediaComposition.LoadAsync(await StorageFile.GetFileFromPathAsync(mmfilepath));
            Project project = newProject(Path.GetFileNameWithoutExtension(mmfilepath));

            // The order of these two loops fixes the extent ids: every main-track clip gets a
            // lower id than any background audio track.
            foreach (MediaClip clip in composition.Clips)
                addClip(project, 1, userData(clip.UserData, "FilePath"), userData(clip.UserData, "Type"), clip.OriginalDuration, clip.TrimTimeFromStart, clip.TrimmedDuration, clip.Volume);
            foreach (BackgroundAudioTrack track in composition.BackgroundAudioTracks)
                addClip(project, 2, userData(track.UserData, "FilePath"), userData(track.UserData, "Type"), track.OriginalDuration, track.TrimTimeFromStart, track.TrimmedDuration, track.Volume);

            await writeWlmp(resp, project);
        }

        static string userData(IDictionary<string, string> userData, string key)
        {
            // A missing key reads as "", which addClip takes as a clip with no source file.
            return userData.ContainsKey(key) ? userData[key] : "";
        }

        static string clipLine(string filePath, TimeSpan duration)
        {
            // Duration to one decimal, e.g. 12.34 s shows as "12.3 s".
            return "<p><i class=\"glyphicons-icon file\"></i><a href='/files.html?pd=" + filePath + "'>" + Path.GetFileName(filePath) + "</a> " + duration.TotalSeconds.ToString("0.0") + " s</p>";
        }

        /// <summary>
        /// An empty project: the Main (1), SoundTrack (2), Narration (3) and Text (4) tracks and
        /// their placeholders.
        /// </summary>
        internal static Project newProject(string name)
        {
            Project project = new Project { name = name, themeId = 0, version = 65540, templateID = "SimpleProjectTemplate" };
            // Empty arrays rather than null, so addClip can count and append without checks.
            project.MediaItems = new ProjectMediaItem[0];
            project.Extents = new ProjectExtents { VideoClip = new ProjectExtentsVideoClip[0], ImageClip = new ProjectExtentsImageClip[0], AudioClip = new ProjectExtentsAudioClip[0] };
            // Four selectors with ids 1 to 4, one per track; only Main (1) is primary. addClip
            // picks a track's selector by position, so this order must stay.
            project.Extents.ExtentSelector = new byte[] { 1, 2, 3, 4 }.Select(id => new ProjectExtentsExtentSelector { extentID = id, primaryTrack = id == 1, Effects = new object(), Transitions = new object(), BoundProperties = new object(), ExtentRefs = new ProjectExtentsExtentSelectorExtentRef[0] }).ToArray();
            project.BoundPlaceholders = new[] {
                new ProjectBoundPlaceholder { placeholderID = "SingleExtentView", extentID = 0 },
                new ProjectBoundPlaceholder { placeholderID = "Main", extentID = 1 },
                new ProjectBoundPlaceholder { placeholderID = "SoundTrack", extentID = 2 },
                new ProjectBoundPlaceholder { placeholderID = "Text", extentID = 4 },
                new ProjectBoundPlaceholder { placeholderID = "Narration", extentID = 3 } };
            // 1.7777778 is 16/9, rounded.
            project.BoundProperties = new ProjectBoundProperties {
                BoundPropertyFloatSet = new ProjectBoundPropertiesBoundPropertyFloatSet { Name = "AspectRatio", BoundPropertyFloatElement = new ProjectBoundPropertiesBoundPropertyFloatSetBoundPropertyFloatElement { Value = 1.7777778m } },
                BoundPropertyFloat = new ProjectBoundPropertiesBoundPropertyFloat[0] };
            project.ThemeOperationLog = new ProjectThemeOperationLog { themeID = 0, MonolithicThemeOperations = new object() };
            project.AudioDuckingProperties = new ProjectAudioDuckingProperties { emphasisPlaceholderID = "Narration" };
            return project;
        }

        /// <summary>
        /// Appends a clip of the composition to track 1 (an image when its Type is 1, else a
        /// video) or a background audio track to track 2. Clips of one source file share their
        /// media item; a clip with no source file is left out.
        /// </summary>
        internal static void addClip(Project project, byte track, string filePath, string type, TimeSpan originalDuration, TimeSpan trimTimeFromStart, TimeSpan trimmedDuration, double volume)
        {
            if (filePath.Equals(""))
                return;

            ProjectExtents extents = project.Extents;
            // Ids count every clip already added plus the four selectors, so clip ids start at 5
            // and never meet a selector's. E.g. with 2 video clips and 1 audio clip in place: 2 +
            // 0 + 1 + 4 + 1 = 8. The first 251 clips get ids 5 to 255.
            byte extentID = (byte)(extents.VideoClip.Length + extents.ImageClip.Length + extents.AudioClip.Length + extents.ExtentSelector.Length + 1);
            // Background tracks are always audio; only a main-track clip can be an image.
            bool image = track == 1 && type.Equals("1");

            // Clips whose paths match exactly share one media item; its type and duration come
            // from the first of them.
            ProjectMediaItem item = project.MediaItems.FirstOrDefault(m => m.filePath.Equals(filePath));
            if (item == null)
            {
                // Media item ids run 1, 2, 3 in order of first use.
                item = new ProjectMediaItem { id = project.MediaItems.Length + 1, filePath = filePath, duration = image ? 0 : originalDuration.TotalSeconds, mediaItemType = (byte)(track == 2 ? 4 : image ? 2 : 1) };
                project.MediaItems = project.MediaItems.Concat(new[] { item }).ToArray();
            }

            ProjectBoundProperties volumeProperty = new ProjectBoundProperties { BoundPropertyFloat = new[] { new ProjectBoundPropertiesBoundPropertyFloat { Name = "Volume", Value = (decimal)volume } } };
            double inTime = trimTimeFromStart.TotalSeconds;
            // E.g. trimmed by 2 s from the start and 5 s long: inTime 2, outTime 7.
            double outTime = (trimTimeFromStart + trimmedDuration).TotalSeconds;
            if (track == 2)
                extents.AudioClip = extents.AudioClip.Concat(new[] { new ProjectExtentsAudioClip { extentID = extentID, mediaItemID = item.id, inTime = inTime, outTime = outTime, BoundProperties = volumeProperty } }).ToArray();
            else if (image)
                extents.ImageClip = extents.ImageClip.Concat(new[] { new ProjectExtentsImageClip { extentID = extentID, mediaItemID = item.id, duration = trimmedDuration.TotalSeconds } }).ToArray();
            else
                extents.VideoClip = extents.VideoClip.Concat(new[] { new ProjectExtentsVideoClip { extentID = extentID, mediaItemID = item.id, inTime = inTime, outTime = outTime, BoundProperties = volumeProperty } }).ToArray();

            // Track 1 maps to selector 0 (Main), track 2 to selector 1 (SoundTrack). Refs are
            // appended in call order, which is the play order.
            ProjectExtentsExtentSelector selector = extents.ExtentSelector[track - 1];
            selector.ExtentRefs = selector.ExtentRefs.Concat(new[] { new ProjectExtentsExtentSelectorExtentRef { id = extentID } }).ToArray();
        }

        /// <summary>
        /// Writes the project as a .wlmp file download, headers included.
        /// </summary>
        internal static async Task writeWlmp(Stream resp, Project project)
        {
            // The document is built in memory first so its length is known for Content-Length
            // before any byte is sent.
            MemoryStream doc = new MemoryStream();
            new XmlSerializer(typeof(Project)).Serialize(doc, project);

            // The status line and headers are written here by hand, and Connection: close ends the
            // connection after this one response.
            byte[] header = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + doc.Length + "\r\nContent-Disposition: attachment; filename=" + project.name + ".wlmp\r\nConnection: close\r\n\r\n");
            await resp.WriteAsync(header, 0, header.Length);
            await resp.WriteAsync(doc.ToArray(), 0, (int)doc.Length);
        }
    }
}
