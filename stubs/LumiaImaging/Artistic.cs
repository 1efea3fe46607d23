// Stand-in for the Lumia Imaging SDK's artistic filters (namespace Lumia.Imaging.Artistic). A filter that
// SixLabors.ImageSharp 2.1.13 has a matching operation for applies it; one without passes the image through
// unchanged, as its comment says.
using SixLabors.ImageSharp.Processing;

namespace Lumia.Imaging.Artistic
{
    public enum LomoVignetting
    {
        Medium,
        High
    }

    public enum LomoStyle
    {
        Neutral,
        Yellow
    }

    public enum SketchMode
    {
        Gray
    }

    public enum WarpEffect
    {
        Twister
    }

    // Nearest ImageSharp operation: the aged, warm-toned Polaroid look.
    public sealed class AntiqueFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Polaroid();
        }
    }

    // Passes the image through: ImageSharp has no cartoon effect.
    public sealed class CartoonFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no emboss effect.
    public sealed class EmbossFilter : IFilter
    {
        public EmbossFilter(double level)
        {
        }
    }

    // Passes the image through: ImageSharp has no fog effect.
    public sealed class FogFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no foundation (skin smoothing) effect.
    public sealed class FoundationFilter : IFilter
    {
    }

    // ImageSharp's Lomograph effect, which has no brightness, saturation, vignetting or style settings.
    public sealed class LomoFilter : IFilter, IImageSharpFilter
    {
        public LomoFilter(double brightness, double saturation, LomoVignetting vignetting, LomoStyle style)
        {
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Lomograph();
        }
    }

    // Passes the image through: ImageSharp has no magic pen effect.
    public sealed class MagicPenFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no milky effect.
    public sealed class MilkyFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no half-image mirror effect.
    public sealed class MirrorFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no keep-one-colour effect.
    public sealed class MonoColorFilter : IFilter
    {
        public MonoColorFilter(Windows.UI.Color color, double tolerance)
        {
        }
    }

    // Passes the image through: ImageSharp has no moonlight effect.
    public sealed class MoonlightFilter : IFilter
    {
    }

    public sealed class NegativeFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Invert();
        }
    }

    public sealed class OilyFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.OilPaint();
        }
    }

    // Passes the image through: ImageSharp has no paint effect.
    public sealed class PaintFilter : IFilter
    {
    }

    // Passes the image through: ImageSharp has no posterize effect.
    public sealed class PosterizeFilter : IFilter
    {
    }

    public sealed class SepiaFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Sepia();
        }
    }

    // Passes the image through: ImageSharp has no pencil sketch effect.
    public sealed class SketchFilter : IFilter
    {
        public SketchFilter(SketchMode mode)
        {
        }
    }

    // Passes the image through: ImageSharp has no solarize effect.
    public sealed class SolarizeFilter : IFilter
    {
        public SolarizeFilter(double threshold)
        {
        }
    }

    // Passes the image through: ImageSharp has no stamp effect.
    public sealed class StampFilter : IFilter
    {
        public StampFilter(int smoothness, double threshold)
        {
        }
    }

    public sealed class VignettingFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Vignette();
        }
    }

    // Passes the image through: ImageSharp has no warp effect.
    public sealed class WarpFilter : IFilter
    {
        public WarpFilter(WarpEffect effect, double level)
        {
        }
    }

    // Passes the image through: ImageSharp has no watercolor effect.
    public sealed class WatercolorFilter : IFilter
    {
        public WatercolorFilter(double brightness, double lighting)
        {
        }
    }
}
