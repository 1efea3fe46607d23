/*
 * Exposes a background audio track's start and end positions within a composition as TimeSpan
 * properties. Each one is stored as a millisecond string in the track's UserData dictionary under
 * its own key. Both properties follow the same pattern: with no track they read as zero and ignore
 * writes, and a missing key also reads as zero.
 */
using System;
using Windows.Media.Editing;
using System.Linq;
namespace MovieMaker
{
    class MediaAudioTrack
    {
        public TimeSpan StartTimeInComposition
        {
            get
            {
                if(backgroundAudioTrack == null)
                {
                    return TimeSpan.Zero;
                }
                // A missing key yields the default KeyValuePair, whose Value is null, and that is
                // the case tested next.
                var millsec = backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "StartTimeInComposition_ms").Value;
                if(millsec == null)
                {
                    return TimeSpan.Zero;
                }
                // For example, a stored "1500" comes back as 1.5 seconds.
                return TimeSpan.FromMilliseconds(double.Parse(millsec));
            }
            set
            {
                if(backgroundAudioTrack == null)
                {
                    return;
                }
                var millsec = backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "StartTimeInComposition_ms").Value;
                if(millsec == null)
                {
                    backgroundAudioTrack.UserData.Add("StartTimeInComposition_ms",value.TotalMilliseconds.ToString());
                    return;
                }
                // An existing entry is removed and re-added rather than overwritten. The pair
                // removed is the one just looked up, so its key and value both match and Remove
                // takes it out.
                backgroundAudioTrack.UserData.Remove(backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "StartTimeInComposition_ms"));
                backgroundAudioTrack.UserData.Add("StartTimeInComposition_ms",value.TotalMilliseconds.ToString());
            }
        }

        public TimeSpan EndTimeInComposition
        {
            get
            {
                if(backgroundAudioTrack == null)
                {
                    return TimeSpan.Zero;
                }
                var millsec = backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "EndTimeInComposition_ms").Value;
                if(millsec == null)
                {
                    return TimeSpan.Zero;
                }
                return TimeSpan.FromMilliseconds(double.Parse(millsec));
            }
            set
            {
                if(backgroundAudioTrack == null)
                {
                    return;
                }
                var millsec = backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "EndTimeInComposition_ms").Value;
                if(millsec == null)
                {
                    backgroundAudioTrack.UserData.Add("EndTimeInComposition_ms",value.TotalMilliseconds.ToString());
                    return;
                }
                backgroundAudioTrack.UserData.Remove(backgroundAudioTrack.UserData.SingleOrDefault(x => x.Key == "EndTimeInComposition_ms"));
                backgroundAudioTrack.UserData.Add("EndTimeInComposition_ms",value.TotalMilliseconds.ToString());
            }
        }

        /// <summary>
        /// This is the only source of the UserData both properties use, and while it is null they
        /// are inert.
        /// </summary>
        Windows.Media.Editing.BackgroundAudioTrack backgroundAudioTrack;
    }
}
