/*
 * Finds and attaches effect definitions on media clips and background audio tracks. Toolbar effect
 * choices become a video effect class id plus an optional property filter. The lookup methods
 * narrow a definition list by class id, then by property key, then by property value. The add
 * methods pause playback if it is playing, drop conflicting definitions of the same class, append
 * the new one and call ResetStreamSource unless told to skip it. The fade helpers build start, end
 * and direction settings and pass skip so the stream is reset once, and errors go to RaiseError
 * and come back as false.
 */
using MovieMaker.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation.Collections;
using Windows.Media.Capture;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Ralrevia.Base;

namespace MovieMaker
{
	public partial class MovieMakerEngine : Ralrevia.Base
	{
		/// <summary>
		/// Fisheye, Pinch and Warp share the polar class id, so they are told apart by the "effect"
		/// property. For example, Pinch_FX looks for a polar definition whose effect is "Pinch",
		/// and a clip holding only a Fisheye polar effect gives false. Toolbar items with no case
		/// here return false without looking at the clip.
		/// </summary>
		public bool ContainsVideoEffect(MediaClip clip, ToolBarItemEnum effect)
		{
			try
			{
				VideoEffectClassIds videoEffectClassId = VideoEffectClassIds.Undefined;
				switch(effect)
				{
					case ToolBarItemEnum.Gray_FX:
						videoEffectClassId = VideoEffectClassIds.GreyEffect;
						break;
					case ToolBarItemEnum.Fisheye_FX:
						videoEffectClassId = VideoEffectClassIds.PolarEffect;
						break;
					case ToolBarItemEnum.Pinch_FX:
						videoEffectClassId = VideoEffectClassIds.PolarEffect;
						break;
					case ToolBarItemEnum.Warp_FX:
						videoEffectClassId = VideoEffectClassIds.PolarEffect;
						break;
					case ToolBarItemEnum.Slow_FX:
						videoEffectClassId = VideoEffectClassIds.SlowMotionEffect;
						break;
					case ToolBarItemEnum.Sepia_FX:
						videoEffectClassId = VideoEffectClassIds.SepiaEffect;
						break;
					case ToolBarItemEnum.Bright_FX:
						videoEffectClassId = VideoEffectClassIds.BrightEffect;
						break;
					case ToolBarItemEnum.LeftShadow_FX:
						videoEffectClassId = VideoEffectClassIds.LeftShadowEffect;
						break;
					case ToolBarItemEnum.BlueContrast_FX:
						videoEffectClassId = VideoEffectClassIds.BlueContrastEffect;
						break;
					case ToolBarItemEnum.Edge_FX:
						videoEffectClassId = VideoEffectClassIds.EdgeEffect;
						break;
					case ToolBarItemEnum.Toon_FX:
						videoEffectClassId = VideoEffectClassIds.ToonEffect;
						break;
					case ToolBarItemEnum.Twirl_FX:
						videoEffectClassId = VideoEffectClassIds.TwirlEffect;
						break;
					default:
						return false;
				}

				// Left empty for every non-polar effect, so the string overload matches on class
				// id alone.
				var propertyName = string.Empty;
				var propertyValue = string.Empty;

				switch(effect)
				{
					case ToolBarItemEnum.Fisheye_FX:
						propertyName = "effect";
						propertyValue = "Fisheye";
						break;
					case ToolBarItemEnum.Pinch_FX:
						propertyName = "effect";
						propertyValue = "Pinch";
						break;
					case ToolBarItemEnum.Warp_FX:
						propertyName = "effect";
						propertyValue = "Warp";
						break;
				}

				return ContainsVideoEffect(clip, videoEffectClassId.ToClassId(), propertyName, propertyValue);
			}
			catch(Exception ex)
			{
				RaiseError(ex, "ContainsVideoEffect", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Narrows in up to three steps. With no property, any definition of the class is enough.
		/// With a property but no value, any such definition carrying that key is enough. Otherwise
		/// exactly one must hold that value.
		/// </summary>
		public bool ContainsVideoEffect(MediaClip clip, string activatableClassId, string property = "", string value = "")
		{
			try
			{
				var list = clip.VideoEffectDefinitions.Where(x => x.ActivatableClassId == activatableClassId);
				if(list.Count() == 0)
					return false;

				if(!string.IsNullOrEmpty(property))
				{
					list = list.Where(x => x.Properties != null && x.Properties.ContainsKey(property));
					if(list.Count() == 0)
						return false;

					if(!string.IsNullOrEmpty(value))
					{
						// Values are compared by their ToString form. If two definitions hold the
						// same value, SingleOrDefault throws, and the catch reports it and returns
						// false.
						var effect = list.Where(x => x.Properties[property].ToString() == value).SingleOrDefault();
						if(effect == null)
							return false;
					}
				}

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "ContainsVideoEffect", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Same three-step narrowing as the video lookup, applied to the clip's audio effect
		/// definitions.
		/// </summary>
		public bool ContainsAudioEffect(MediaClip clip, string activatableClassId, string property = "", string value = "")
		{
			try
			{
				var list = clip.AudioEffectDefinitions.Where(x => x.ActivatableClassId == activatableClassId);
				if(list.Count() == 0)
					return false;

				if(!string.IsNullOrEmpty(property))
				{
					list = list.Where(x => x.Properties != null && x.Properties.ContainsKey(property));
					if(list.Count() == 0)
						return false;

					if(!string.IsNullOrEmpty(value))
					{
						var effect = list.Where(x => x.Properties[property].ToString() == value).SingleOrDefault();
						if(effect == null)
							return false;
					}
				}

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "ContainsAudioEffect", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Same narrowing again, over the background track's audio effect definitions.
		/// </summary>
		public bool ContainsAudioEffect(BackgroundAudioTrack track, string activatableClassId, string property = "", string value = "")
		{
			try
			{
				var list = track.AudioEffectDefinitions.Where(x => x.ActivatableClassId == activatableClassId);
				if(list.Count() == 0)
					return false;

				if(!string.IsNullOrEmpty(property))
				{
					list = list.Where(x => x.Properties != null && x.Properties.ContainsKey(property));
					if(list.Count() == 0)
						return false;

					if(!string.IsNullOrEmpty(value))
					{
						var effect = list.Where(x => x.Properties[property].ToString() == value).SingleOrDefault();
						if(effect == null)
							return false;
					}
				}

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "ContainsAudioEffect", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Keeps at most one definition per class id, except fades, where one fade per Direction is
		/// kept. This lets a clip hold both a fade-in and a fade-out.
		/// </summary>
		public bool AddAudioEffect(MediaClip clip, string activatableClassId, PropertySet configuration = null, bool skipResetStreamSource = false)
		{
			try
			{
				if(clip == null)
					return false;

				// Playback is paused before the clip's effect list is changed.
				if(MediaPlayer != null && MediaPlayer.CurrentState == MediaElementState.Playing)
					MediaPlayer.Pause();

				// ToList takes a snapshot, because items are removed from the live collection
				// inside the loop.
				foreach(var item in clip.AudioEffectDefinitions.Where(x => x.ActivatableClassId == activatableClassId).ToList())
				{
					// An existing fade with the same Direction and equal StartTime and EndTime
					// means nothing changes, so the method returns true without adding or
					// resetting. A fade with the same Direction but other times is replaced. When
					// a matching fade exists, configuration must be non-null and hold all three
					// keys, or the lookup throws and the method returns false.
					if(activatableClassId == AudioEffectClassIds.FadeEffect.ToClassId())
					{
						if(item.Properties["Direction"].ToString() == configuration["Direction"].ToString())
						{
							if(item.Properties["StartTime"].ToString() == configuration["StartTime"].ToString() && item.Properties["EndTime"].ToString() == configuration["EndTime"].ToString())
							{
								// nothing to do
								return true;
							}
							else
								clip.AudioEffectDefinitions.Remove(item);
						}
					}
					else
						clip.AudioEffectDefinitions.Remove(item);
				}

				var effect = new AudioEffectDefinition(activatableClassId, configuration);
				clip.AudioEffectDefinitions.Add(effect);

				if(!skipResetStreamSource)
					ResetStreamSource();

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "AddAudioEffect: " + activatableClassId, SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// On a track, replacement is keyed on StartTime. An existing definition of the class is
		/// removed only if its StartTime equals the new one. Definitions without a StartTime stay.
		/// </summary>
		public bool AddAudioEffect(BackgroundAudioTrack track, string activatableClassId, PropertySet configuration = null, bool skipResetStreamSource = false)
		{
			try
			{
				if(track == null)
					return false;

				if(MediaPlayer != null && MediaPlayer.CurrentState == MediaElementState.Playing)
					MediaPlayer.Pause();

				foreach(var item in track.AudioEffectDefinitions.Where(x => x.ActivatableClassId == activatableClassId).ToList())
				{
					if(item.Properties.ContainsKey("StartTime") && item.Properties["StartTime"].ToString() == configuration["StartTime"].ToString())
						track.AudioEffectDefinitions.Remove(item);
				}

				var effect = new AudioEffectDefinition(activatableClassId, configuration);
				track.AudioEffectDefinitions.Add(effect);

				if(!skipResetStreamSource)
					ResetStreamSource();

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "AddAudioEffect: " + activatableClassId, SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// A muted track (Volume 0) gets no fade and still returns true.
		/// </summary>
		public bool AddAudioFade(BackgroundAudioTrack track, FadeTypeEnum fadeType, TimeSpan duration, bool skipResetStreamSource = false)
		{
			try
			{
				if(track.Volume == 0)
					return true;

				// Caps the fade at just under half the trimmed length so a fade-in and a fade-out
				// cannot overlap. For example, with a 10 s track and a 6 s request, the fade
				// becomes (10000 - 33) / 2 = 4983.5 ms.
				if(duration.TotalMilliseconds > (track.TrimmedDuration.TotalMilliseconds / 2))
					duration = TimeSpan.FromMilliseconds(((track.TrimmedDuration.TotalMilliseconds - 33) / 2));

				// Fades under 250 ms are skipped as a success. For example, with a 400 ms track,
				// the cap gives 183.5 ms, so no effect is added.
				if(duration.TotalMilliseconds < 250)
					return true;

				var propertySet = new PropertySet();
				if(track.TrimmedDuration < duration)
					duration = track.TrimmedDuration;

				// A fade-in runs from zero to the duration with Direction 0. A fade-out uses
				// Direction 1; for example, a 2 s fade on a 10 s track runs from 8 s to 10 s.
				if(fadeType == FadeTypeEnum.FadeIn)
				{
					propertySet.Add("StartTime", TimeSpan.Zero);
					propertySet.Add("EndTime", duration);
					propertySet.Add("Direction", 0);
				}
				else
				{
					// Fade-out ends at the track end, as for a clip.
					propertySet.Add("StartTime", track.TrimmedDuration - (duration));
					propertySet.Add("EndTime", track.TrimmedDuration);
					propertySet.Add("Direction", 1);
				}

				// Passes true so the stream is reset only once, by the check below.
				AddAudioEffect(track, AudioEffectClassIds.FadeEffect.ToClassId(), propertySet, true);

				if(!skipResetStreamSource)
					ResetStreamSource();

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "AddAudioFade", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Unlike the track version, this has no volume check, no half-length cap and no minimum.
		/// It only clamps to the trimmed length, so a 5 s request on a 3 s clip fades out from 0 to
		/// 3 s.
		/// </summary>
		public bool AddAudioFade(MediaClip clip, FadeTypeEnum fadeType, TimeSpan duration, bool removeAndExitIfPresent = true, bool skipResetStreamSource = false)
		{
			try
			{
				var propertySet = new PropertySet();
				if(clip.TrimmedDuration < duration)
					duration = clip.TrimmedDuration;

				if(fadeType == FadeTypeEnum.FadeIn)
				{
					propertySet.Add("StartTime", TimeSpan.Zero);
					propertySet.Add("EndTime", duration);
					propertySet.Add("Direction", 0);
				}
				else
				{
					propertySet.Add("StartTime", clip.TrimmedDuration - (duration));
					propertySet.Add("EndTime", clip.TrimmedDuration);
					propertySet.Add("Direction", 1);
				}

				// Skip is passed so the reset below happens once.
				AddAudioEffect(clip, AudioEffectClassIds.FadeEffect.ToClassId(), propertySet, true);

				if(!skipResetStreamSource)
					ResetStreamSource();

				return true;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "AddAudioFade", SeverityType.Sev_Critical);
				return false;
			}
		}

		/// <summary>
		/// Turns the rotation enum into degrees, for example Clockwise270Degrees gives 270. Any
		/// value without a case, including no rotation, gives 0.
		/// </summary>
		private int ConvertVideoRotationToMFRotation(VideoRotation rotation)
		{
			int mfRotation = 0;
			switch(rotation)
			{
				case VideoRotation.Clockwise90Degrees:
					mfRotation = 90;
					break;
				case VideoRotation.Clockwise180Degrees:
					mfRotation = 180;
					break;
				case VideoRotation.Clockwise270Degrees:
					mfRotation = 270;
					break;
				default:
					break;
			}

			return mfRotation;
		}

		/// <summary>
		/// Read-only; nothing in these methods changes the backing field.
		/// </summary>
		public int CurrentUndoLevel
		{
			get
			{
				return currentUndoLevel;
			}
		}

		public int MaxUndoLevel
		{
			get
			{
				return maxUndoLevel;
			}
		}
	}
}
