/*
 * Reacts to the encoder page's format choices and prepares square video output. The audio-format
 * handler shows or hides the audio options and rewrites the file name's extension. The
 * video-format handler maps the chosen quality tag to a preset bitrate index and frame rate. Both
 * handlers return at once when App.FlagU2IG is set, and IsMp3 decides which one acts: the audio
 * handler only when it is true, the video handler only when it is false. Folder-picker
 * continuation is forwarded to a shared handler, and a helper builds a crop effect while resizing
 * the encoding profile.
 */
using System;
using System.IO;
using Windows.UI.Xaml.Controls;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Markup;
using System.Linq;
using Windows.UI.Xaml.Navigation;
using Windows.Media.MediaProperties;
using Windows.System.Display;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.UI.Xaml;
using Windows.Media.Transcoding;
using Windows.Media.Editing;
using Windows.Media.Effects;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.ApplicationModel.Activation;
using Windows.Storage.Pickers;
using System.Diagnostics;
using System.Collections.Generic;

namespace MovieMaker.Pages
{
    public sealed partial class EncoderPage : Page, IFolderPickerContinuable
    {
        private void ComboBoxAudioFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (App.FlagU2IG || !IsMp3) return;
                // The selected item's Tag is read as a string; a missing item or Tag throws and is
                // reported by the catch below.
                string type = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString();
                // Index 0 hides the channel, quality and bits-per-sample choices; any other index
                // shows them.
                if (ComboBoxAudioFormat.SelectedIndex == 0)
                {
                    ComboBoxAudioChannels.Visibility = Visibility.Collapsed;
                    ComboBoxAudioQuality.Visibility = Visibility.Collapsed;
                    ComboBoxAudioBit4Sample.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ComboBoxAudioChannels.Visibility = Visibility.Visible;
                    ComboBoxAudioQuality.Visibility = Visibility.Visible;
                    ComboBoxAudioBit4Sample.Visibility = Visibility.Visible;
                }
                // Lower-cases the name, removes known extensions and every dot, so "Track.WAV"
                // becomes "track" before the new extension is added.
                string text = TextBoxFileName.Text.ToLower().Replace("mp3", "").Replace(".wav", "").Replace(".wma", "").Replace(".m4a", "").Replace(".", "");
                // If nothing is left, a month_day_hour_minute_second timestamp is used as the base
                // name.
                if (text.Length == 0)
                    text = DateTime.Now.ToString("MM_dd_HH_mm_ss");
                // Any tag other than M4a, Wav or Wma falls through to the .mp3 extension.
                switch (type)
                {
                    case "M4a": text += ".m4a"; break;
                    case "Wav": text += ".wav"; break;
                    case "Wma": text += ".wma"; break;
                    default: text += ".mp3"; break;
                }
                TextBoxFileName.Text = text;
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ComboBoxAudioFormat_SelectionChanged");
            }
        }

        private void ComboBoxFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (App.FlagU2IG || IsMp3) return;
                // Index 0 hides the bitrate and frame-rate controls and leaves their values
                // untouched.
                if (ComboBoxFormat.SelectedIndex == 0)
                {
                    ComboBoxRate.Visibility = Visibility.Collapsed;
                    SliderFps.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ComboBoxRate.Visibility = Visibility.Visible;
                    SliderFps.Visibility = Visibility.Visible;
                    VideoEncodingQuality quality = VideoEncodingQuality.Auto;
                    // The Tag must hold a boxed int, because it is unboxed directly; any other
                    // type throws into the catch.
                    int i = (int)((sender as ComboBox).SelectedItem as ComboBoxItem).Tag;
                    // The square sizes map to HD720p presets and UHD 4K or QHD map to HD1080p;
                    // every other tag is taken as a VideoEncodingQuality value.
                    if (i == (int)QualitySq612x612) quality = VideoEncodingQuality.HD720p;
                    else if (i == (int)QualitySq640x640) quality = VideoEncodingQuality.HD720p;
                    else if (i == (int)QualitySq720x720) quality = VideoEncodingQuality.HD720p;
                    else if (i == (int)QualityUhd4K) quality = VideoEncodingQuality.HD1080p;
                    else if (i == (int)QualityQhd) quality = VideoEncodingQuality.HD1080p;
                    else quality = (VideoEncodingQuality)i;
                    // Auto and any unlisted quality keep the current bitrate and frame rate.
                    switch (quality)
                    {
                        case VideoEncodingQuality.Auto:
                            break;
                        case VideoEncodingQuality.HD1080p:
                            // For example, HD1080p picks bitrate index 9 at 30 fps, while Ntsc and
                            // Pal both pick index 4 at 25 fps.
                            ComboBoxRate.SelectedIndex = 9;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.HD720p:
                            ComboBoxRate.SelectedIndex = 7;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Wvga:
                            ComboBoxRate.SelectedIndex = 5;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Vga:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 30;
                            break;
                        case VideoEncodingQuality.Ntsc:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 25;
                            break;
                        case VideoEncodingQuality.Pal:
                            ComboBoxRate.SelectedIndex = 4;
                            SliderFps.Value = 25;
                            break;
                        case VideoEncodingQuality.Qvga:
                            ComboBoxRate.SelectedIndex = 1;
                            SliderFps.Value = 30;
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                App.DisplayMessage(exc, "ComboBoxFormat_SelectionChanged");
            }
        }

        public void ContinueFolderPicker(FolderPickerContinuationEventArgs args)
        {
            // Passes the picker result, with this page as sender, to the handler shared with other
            // continuation paths.
            App_ContinuationEventArgsChanged(this, args);
        }


        /// <summary>
        /// Makes the profile's output square. Returns null when the source is already 1:1;
        /// otherwise returns a crop effect and sets the profile to croplimit by croplimit.
        /// </summary>
        IVideoEffectDefinition CreateSquareEffectDefinition(MediaEncodingProfile encoder, uint size)
        {
            uint sizeinpt = size;
            VideoEncodingProperties properties = encoder.Video;
            uint min;
            min = Math.Min(properties.Width, properties.Height);
            // A size of 0, or one larger than the shorter side, becomes the shorter side: for
            // 1280x720 with size 0, sizeinpt is 720.
            if (sizeinpt == 0 || sizeinpt > min)
                sizeinpt = min;
            if (sizeinpt % 2 != 0)  // CropFilter require even size
                sizeinpt++;

            // get aspect ratio of source video
            uint croplimit = 0;
            // Aspect is width over height, so 1280x720 gives about 1.78.
            double aspect = (double)properties.Width / (double)properties.Height;
            // A square source needs no crop; the profile is just resized, and the caller gets no
            // effect.
            if (aspect == 1)  // if aspect-ratio is 1:1, no crop required
            {
                encoder.Video.Width = sizeinpt;
                encoder.Video.Height = sizeinpt;
                return null;
            }
            else if (aspect > 1)
                croplimit = (uint)(sizeinpt * aspect);
            else
                croplimit = (uint)(sizeinpt / aspect);
            // For 720 at 1.78 aspect, croplimit is 1280, which is already even.
            if (croplimit % 2 != 0)  // CropFilter require even size
                croplimit++;

            // On a low-RAM device, a limit above 1088 is capped at 728.
            if (croplimit > 1088 && Utils.IsLowRamDevice()) croplimit = 728; // some constant for low ram device

            Rect cropArea = new Rect();
            // The crop is centred on the same offset in both axes: (1280 - 720) / 2 gives X = Y =
            // 280, with a 720x720 area.
            cropArea.X = (croplimit - sizeinpt) / 2;
            cropArea.Y = cropArea.X;
            cropArea.Width = sizeinpt;
            cropArea.Height = sizeinpt;

            // The factory builds a new filter list holding one crop filter each time it runs, and
            // the effect's input and output are both croplimit square.
            var sizedefinition = new VideoEffects.LumiaEffectDefinition(new VideoEffects.FilterChainFactory(() =>
            {
                var filters = new List<Lumia.Imaging.IFilter>();
                filters.Add(new Lumia.Imaging.Transforms.CropFilter(cropArea));
                return filters;
            }))
            {
                InputHeight = croplimit,
                InputWidth = croplimit,
                OutputWidth = croplimit,
                OutputHeight = croplimit
            };

            // now update profile settings
            encoder.Video.Width = croplimit;
            // Height copies width, so the profile stays square at croplimit.
            encoder.Video.Height = encoder.Video.Width;
            return sizedefinition;
        }
    }
}
