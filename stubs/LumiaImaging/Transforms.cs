// Stand-in for the Lumia Imaging SDK's transform filters (namespace Lumia.Imaging.Transforms), done with the
// matching operations of SixLabors.ImageSharp 2.1.13.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Lumia.Imaging.Transforms
{
    public enum FlipMode
    {
        Both
    }

    public sealed class FlipFilter : IFilter, IImageSharpFilter
    {
        public FlipFilter(FlipMode mode)
        {
        }

        // Both: flipped left to right and top to bottom.
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Flip(SixLabors.ImageSharp.Processing.FlipMode.Horizontal).Flip(SixLabors.ImageSharp.Processing.FlipMode.Vertical);
        }
    }

    public sealed class CropFilter : IFilter, IImageSharpFilter
    {
        private readonly Windows.Foundation.Rect area;

        public CropFilter(Windows.Foundation.Rect area)
        {
            this.area = area;
        }

        // The part of the area that lies outside the image is left out.
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            var bounds = new Rectangle(Point.Empty, context.GetCurrentSize());
            context.Crop(Rectangle.Intersect(bounds, new Rectangle((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height)));
        }
    }
}
