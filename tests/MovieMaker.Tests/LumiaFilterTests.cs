using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Windows.Storage.Streams;
using Xunit;

namespace MovieMaker.Tests
{
    public class LumiaFilterTests
    {
        // A 40x30 JPEG: the left half red, the right half blue.
        private static IBuffer MakeJpeg()
        {
            using (var image = new Image<Rgba32>(40, 30))
            using (var output = new MemoryStream())
            {
                for (int y = 0; y < 30; y++)
                    for (int x = 0; x < 40; x++)
                        image[x, y] = x < 20 ? new Rgba32(220, 20, 20) : new Rgba32(20, 20, 220);
                image.SaveAsJpeg(output);
                return output.ToArray().AsBuffer();
            }
        }

        private static Image<Rgba32> Decode(IBuffer buffer)
        {
            return Image.Load<Rgba32>(buffer.ToArray());
        }

        [Fact]
        public async Task ApplyFilter_Grayscale_ChangesThePixelsAndKeepsTheSize()
        {
            var source = MakeJpeg();

            var result = await new LumiaFilter().ApplyFilter(source, new Windows.Foundation.Size(0, 0), "Grayscale");

            using (var image = Decode(result))
            {
                Assert.Equal(40, image.Width);
                Assert.Equal(30, image.Height);
                var red = image[5, 15];
                Assert.InRange(red.R - red.B, -10, 10);
                Assert.InRange(red.R - red.G, -10, 10);
            }
        }

        [Fact]
        public async Task ApplyFilter_WithASize_FitsTheImageInIt()
        {
            var result = await new LumiaFilter().ApplyFilter(MakeJpeg(), new Windows.Foundation.Size(20, 20), "Sepia");

            using (var image = Decode(result))
            {
                Assert.Equal(20, image.Width);
                Assert.Equal(15, image.Height);
            }
        }

        [Fact]
        public async Task ApplyFilter_UnknownOrNoneName_ReturnsTheInputUnchanged()
        {
            var filter = new LumiaFilter();
            var source = MakeJpeg();

            Assert.Same(source, await filter.ApplyFilter(source, new Windows.Foundation.Size(0, 0), "NoSuchFilter"));
            Assert.Same(source, await filter.ApplyFilter(source, new Windows.Foundation.Size(0, 0), "NoSuchFilter"));
            Assert.Same(source, await filter.ApplyFilter(source, new Windows.Foundation.Size(0, 0), "NONE"));
        }
    }
}
