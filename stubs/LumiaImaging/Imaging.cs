// Stand-in for the Lumia Imaging SDK (namespace Lumia.Imaging): a JPEG buffer source, the filter effect that
// runs a chain of filters over it and the JPEG renderer. The pixel work is done by SixLabors.ImageSharp 2.1.13.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Windows.Storage.Streams;

namespace Lumia.Imaging
{
    public interface IImageProvider
    {
    }

    public interface IFilter
    {
    }

    public enum ImageFormat
    {
        Jpeg
    }

    // The stand-in's own plumbing, not the library's surface: a provider hands over its pixels, and a filter
    // that ImageSharp can do adds its operations. A filter without this interface passes the image through.
    internal interface IImageSharpProvider
    {
        Image<Rgba32> Load();
    }

    internal interface IImageSharpFilter
    {
        void Apply(IImageProcessingContext context);
    }

    public sealed class BufferImageSource : IImageProvider, IImageSharpProvider, IDisposable
    {
        private readonly IBuffer buffer;

        public BufferImageSource(IBuffer buffer, ImageFormat format)
        {
            this.buffer = buffer;
        }

        // Only JPEG is declared, so only JPEG data decodes; anything else throws while rendering.
        Image<Rgba32> IImageSharpProvider.Load()
        {
            return Image.Load<Rgba32>(buffer.ToArray(), new JpegDecoder());
        }

        public void Dispose()
        {
        }
    }

    public sealed class FilterEffect : IImageProvider, IImageSharpProvider, IDisposable
    {
        private readonly IImageProvider source;

        public FilterEffect(IImageProvider source)
        {
            this.source = source;
        }

        public IEnumerable<IFilter> Filters { get; set; }

        Image<Rgba32> IImageSharpProvider.Load()
        {
            var image = ((IImageSharpProvider)source).Load();
            foreach (var filter in Filters ?? new IFilter[0])
            {
                if (filter == null)
                {
                    image.Dispose();
                    throw new ArgumentNullException("Filters", "The filter chain holds a null filter.");
                }
                var pixelFilter = filter as IImageSharpFilter;
                if (pixelFilter != null)
                {
                    image.Mutate(pixelFilter.Apply);
                }
            }
            return image;
        }

        public void Dispose()
        {
        }
    }

    public sealed class JpegRenderer : IDisposable
    {
        private readonly IImageProvider source;

        public JpegRenderer(IImageProvider source)
        {
            this.source = source;
        }

        // Empty keeps the source's size; otherwise the image is fitted inside it, keeping its aspect ratio
        // (the library's default output option), and a zero side follows the other one.
        public Windows.Foundation.Size Size { get; set; }

        public Task<IBuffer> RenderAsync()
        {
            return Task.Run(() =>
            {
                using (var image = ((IImageSharpProvider)source).Load())
                using (var output = new System.IO.MemoryStream())
                {
                    if (Size.Width > 0 || Size.Height > 0)
                    {
                        image.Mutate(c => c.Resize(new ResizeOptions
                        {
                            Size = new SixLabors.ImageSharp.Size((int)Size.Width, (int)Size.Height),
                            Mode = ResizeMode.Max
                        }));
                    }
                    image.SaveAsJpeg(output);
                    return output.ToArray().AsBuffer();
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
