// Stand-in for the waveform renderer (namespace LorenzRoxSoftware.Audio.MovieMaker) that draws the audio of a
// media stream as an image. Its audio decoding is native media code that is not to be had: the render ends at
// once and ImageSource stays null, so no waveform is shown.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Core;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace LorenzRoxSoftware.Audio.MovieMaker
{
    public enum WaveformRenderMode
    {
        RMS
    }

    public class WaveformRendererOptions
    {
        public int ChannelHeight { get; set; }
        public int PixelsPerSecond { get; set; }
        public WaveformRenderMode RenderMode { get; set; }
        public Color ForegroundColor { get; set; }
        public Color BackgroudColor { get; set; }

        public WaveformRenderer CreateRenderer()
        {
            return new WaveformRenderer();
        }
    }

    public class WaveformRenderer
    {
        public ImageSource ImageSource { get; }

        public IAsyncAction SetSourceAsync(MediaStreamSource source)
        {
            return Task.CompletedTask.AsAsyncAction();
        }
    }
}
