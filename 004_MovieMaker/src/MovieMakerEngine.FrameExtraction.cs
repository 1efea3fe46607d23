using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Ralrevia;
using Ralrevia.Base;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace MovieMaker
{
	/// <summary>
	/// Class representing engine for operations on MediaComposition, MediaClips, MediaTracks
	/// </summary>
	public partial class MovieMakerEngine : Ralrevia.Base
	{
		/// <summary>
		/// Get copy of image of a certain video or image clip at given timestamp
		/// </summary>
		/// <param name="position">Timestamp of the image on the mediaclip</param>
		/// <param name="maxWidth">Maximum width of new image. If set to zero or negative, max width is unlimited</param>
		/// <param name="maxHeight">Maximum height of new image. If set to zero or negative, max height is unlimited</param>
		public async Task<ImageStream> ExtractSingleClipFrame(TimeSpan position, int maxWidth = 0, int maxHeight = 0)
		{
			try
			{
				// Keeps the requested time at least 100 ms before the end of the composition. For
				// example, with a 10 s composition, 9.95 s becomes 9.9 s.
				if ((position+TimeSpan.FromMilliseconds(100))>=m_composition.Duration )
				{
					position = m_composition.Duration - TimeSpan.FromMilliseconds(100);
				}
				// Among clips covering the position, the one with the latest start wins. A clip's
				// end is exclusive, so a position exactly on a boundary belongs to the next clip.
				var mediaClip = m_composition.Clips.OrderBy(x => x.StartTimeInComposition).LastOrDefault(
					S =>
					S.StartTimeInComposition <= position &&
					(S.StartTimeInComposition + S.TrimmedDuration > position));
				if (mediaClip == null)
				{
					// A position that falls in no clip, such as a gap, gives null rather than an
					// image.
					return null;
				}
				int width = 0;
				int height = 0;
				if (mediaClip.MediaType() == MediaTypeEnum.Image)
				{
					var im = await ImageManipulator.LoadImage(mediaClip.FilePath());
					width = im.PixelWidth;
					height = im.PixelHeight;
				}
				else
				{
					var videoProps = mediaClip.GetVideoEncodingProperties();
					width = (int)videoProps.Width;
					height = (int)videoProps.Height;
				}
				double aspectRatio = width/(double) height;
				// Landscape or square sources are limited only by maxWidth, and portrait sources
				// only by maxHeight. The other limit is ignored, and the aspect ratio is kept. For
				// example, 1920x1080 with maxWidth 640 gives 640x360.
				if (aspectRatio >= 1)
				{
					if (width > maxWidth && maxWidth > 0)
					{
						width = maxWidth;
						height = (int)(maxWidth/aspectRatio);
					}
				}
				else
				{
					if (height > maxHeight && maxHeight > 0)
					{
						height = maxHeight;
						width = (int)(maxHeight*aspectRatio);
					}
				}
				return
					await
					m_composition.GetThumbnailAsync(position, width, height, VideoFramePrecision.NearestFrame);
			} catch (Exception exc)
			{
				RaiseError(exc, "ExtractSingleClipFrame", SeverityType.Sev_Critical);
				return null;
			}
		}

		/// <summary>
		/// Extract all frames of <paramref name="clip"/> 
		/// </summary>
		/// <param name="clip">Clip to scan</param>
		/// <param name="duration">Length of time to scan from the start of the composition</param>
		/// <param name="width">If both width and height are not zero, frames are taken at that width</param>
		/// <param name="height">If both width and height are not zero, frames are taken at that height</param>
		/// <param name="fps">Frames per second to check</param>
		public async Task<List<ImageStream>> ExtractAllFramesOfClip(MediaClip clip, TimeSpan duration, int width = 0, int height = 0, int fps = 30)
		{
			int frameWidth = width;
			int frameHeight = height;
			try
			{
				var list = new List<ImageStream>();
				// If either dimension is zero, both fall back to a default. For an image clip that
				// is the image's pixel size. Otherwise it is the composition's default encoding
				// profile, not the clip's own size.
				if ((width==0) || (height==0))
				{
					if (clip.MediaType() == MediaTypeEnum.Image)
					{
						var im = await ImageManipulator.LoadImage(clip.FilePath());
						frameWidth = im.PixelWidth;
						frameHeight = im.PixelHeight;
					}
					else
					{
						var videoProps =m_composition.CreateDefaultEncodingProfile().Video;
						frameWidth = (int)videoProps.Width;
						frameHeight = (int)videoProps.Height;
					}
				}
				TimeSpan spanFrame = TimeSpan.FromSeconds(1d/fps);
				List<TimeSpan> milliseconds = new List<TimeSpan>();
				TimeSpan t = TimeSpan.Zero;
				// The do/while always queues time zero, even when duration is shorter than one
				// frame. Each later timestamp is added only if one more frame still fits within
				// duration. For example, fps 10 and duration 1 s gives 0, 100, ... 900 ms, which
				// is 10 frames.
				do
				{
					milliseconds.Add(t);
					t +=spanFrame;
				} while (t + spanFrame<=duration);

				var ir = await m_composition.GetThumbnailsAsync(milliseconds, frameWidth, frameHeight, VideoFramePrecision.NearestFrame);
				list = ir.ToList();
				return list;

			} catch (Exception exc)
			{
				// Unlike the other methods, failures here propagate to the caller instead of being
				// reported through RaiseError.
				throw exc;
			}
		}

		public async Task<MediaClip> AddRotation(MediaClip clip, StorageFile file, bool skipResetStreamSource = false)
		{
			try
			{
				// The clip is cloned into a separate composition so that rendering leaves
				// m_composition untouched until the new clip replaces the old one.
				var newComposition = new MediaComposition();
				var newClip = clip.Clone();
				newComposition.Clips.Add(newClip);
				var profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Wvga);
				profile.Video.Properties[new Guid("C380465D-2271-428C-9B83-ECEA3B4A85C1")] = 180u;

				var operation = newComposition.RenderToFileAsync(file, MediaTrimmingPreference.Precise, profile);
				operation.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>(OnProgressHandler);
				TranscodeFailureReason renderResult = await operation;
				renderResult.ThrowIfRenderFailed();
				if (m_parentHandler!=null)
				{
					// The listener is always sent a final 100 once the render has completed,
					// regardless of the last progress value the render reported.
					m_parentHandler(this, new ValueEventArgs<double>(100));
				}
				MediaClip modifiedClip = await MediaClip.CreateFromFileAsync(file);

				Extensions.AddOrUpdateFilePath(modifiedClip, file.Path);
				Extensions.AddOrUpdateType(modifiedClip, MediaTypeEnum.Video);
				// The new clip is inserted at the original's index before the original is removed.
				// The original, now shifted up one place, is then removed by reference.
				m_composition.Clips.Insert(clip.IndexInComposition(), modifiedClip);
				m_composition.Clips.Remove(clip);
				UpdateClipIndexes();
				if (!skipResetStreamSource)
					ResetStreamSource();
				return modifiedClip;
			} catch (Exception exc)
			{
				RaiseError(exc, "AddRotation", SeverityType.Sev_Critical);
				return null;
			}
		}

		/// <summary>
		/// Merge clips between given indexes
		/// </summary>
		/// <param name="fromIndexIncluded">First index to process..</param>
		/// <param name="toIndexIncluded">Last index to process</param>
		/// <param name="file">File where rendered clip will be placed</param>
		/// <param name="skipResetStreamSource">Don't reset stream source</param>
		/// <returns>New clip</returns>
		public async Task<MediaClip> MergeClips(int fromIndexIncluded, int toIndexIncluded, StorageFile file, bool skipResetStreamSource = false)
		{
			try
			{
				if (MediaPlayer != null)
				{
					MediaPlayer.Pause();
				}
				// At least two clips must be merged, so fromIndexIncluded must be strictly below
				// toIndexIncluded. An out-of-range toIndexIncluded is clamped to the last clip
				// rather than rejected.
				if ((fromIndexIncluded >= toIndexIncluded) || (fromIndexIncluded > m_composition.Clips.Count - 1)
				|| (file==null))
				{
					return null;
				}
				if (toIndexIncluded > m_composition.Clips.Count - 1)
				{
					toIndexIncluded = m_composition.Clips.Count-1;
				}
				var newClip = new MediaComposition();
				// The flag stays true only if every merged clip has volume 0. In that case the
				// merged clip is also muted.
				bool isAudioOnly = true;
				for (int t = fromIndexIncluded; t <= toIndexIncluded; t++)
				{
					MediaClip clip = m_composition.Clips[t];
					if (clip.Volume > 0)
						isAudioOnly = false;
					newClip.Clips.Add(clip.Clone());

				}
				var operation = newClip.RenderToFileAsync(file);
				operation.Progress = new AsyncOperationProgressHandler<TranscodeFailureReason, double>(OnProgressHandler);
				TranscodeFailureReason renderResult = await operation;
				renderResult.ThrowIfRenderFailed();
				if (m_parentHandler != null)
				{
					m_parentHandler(this, new ValueEventArgs<double>(100));
				}
				MediaClip modifiedClip = await MediaClip.CreateFromFileAsync(file);
				Extensions.AddOrUpdateFilePath(modifiedClip, file.Path);
				Extensions.AddOrUpdateType(modifiedClip, MediaTypeEnum.Video);

				if (isAudioOnly)
				{
					modifiedClip.Volume = 0;	
				}

				// Removing from the highest index down keeps the lower indexes valid. The merged
				// clip then takes the first removed clip's place.
				for (int n = toIndexIncluded; n >= fromIndexIncluded; n--)
				{
					m_composition.Clips.RemoveAt(n);
				}
				m_composition.Clips.Insert(fromIndexIncluded, modifiedClip);
				UpdateClipIndexes();
				if (!skipResetStreamSource)
					ResetStreamSource();
				return modifiedClip;
			}
			catch (Exception exc)
			{
				RaiseError(exc, "MergeClips", SeverityType.Sev_Critical);
				return null;
			}
		}

		/// <summary>
		/// Trim track 
		/// </summary>
		/// <param name="Track">Track to modify</param>
		/// <param name="fromStart">Trim start by this position</param>
		/// <param name="fromEnd">Trim end by this position</param>
		/// <param name="skipResetStreamSource">Don't reset stream source</param>
		public async Task TrimTrack(BackgroundAudioTrack Track, TimeSpan fromStart, TimeSpan fromEnd, bool skipResetStreamSource = false)
		{
			try
			{
				// A track that is not in the composition is ignored without an error.
				if (m_composition.BackgroundAudioTracks.Contains(Track))
				{
					if (MediaPlayer != null)
					{
						MediaPlayer.Pause();
					}
					// Trims add to the track's existing trim values rather than replacing them.
					Track.TrimTimeFromStart += fromStart;
					Track.TrimTimeFromEnd += fromEnd;
					await AddOrUpdateAudioOnlyClip(true);
					if (!skipResetStreamSource)
						ResetStreamSource();
				}
			}
			catch (Exception exc)
			{
				RaiseError(exc, "TrimTrack", SeverityType.Sev_Critical);
			}
		}
	}
}
