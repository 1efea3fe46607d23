// Stand-in for the Lumia Imaging SDK's adjustment filters (namespace Lumia.Imaging.Adjustments). A filter
// that SixLabors.ImageSharp 2.1.13 has a matching operation for applies it; one without passes the image
// through unchanged, as its comment says.
using System;
using SixLabors.ImageSharp.Processing;

namespace Lumia.Imaging.Adjustments
{
    public enum DespeckleLevel
    {
        High
    }

    public enum ExposureMode
    {
        Natural
    }

    // Passes the image through: ImageSharp has no automatic contrast, brightness and local boost enhancement.
    public sealed class AutoEnhanceFilter : IFilter
    {
        public bool IsContrastAndBrightnessEnhancementEnabled { get; set; }
        public bool IsLocalBoostEnhancementEnabled { get; set; }
    }

    // Nearest ImageSharp operation: histogram equalization, which spreads the levels over the whole range.
    public sealed class AutoLevelsFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.HistogramEqualization();
        }
    }

    public sealed class BlurFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.GaussianBlur();
        }
    }

    public sealed class BrightnessFilter : IFilter, IImageSharpFilter
    {
        // The stand-in's level for the parameterless filter, on Lumia's -1..1 scale (0 leaves the image as it is).
        private const double level = 0.5;

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Brightness((float)(1 + level));
        }
    }

    // Passes the image through: ImageSharp has no per-channel colour adjustment.
    public sealed class ColorAdjustFilter : IFilter
    {
        public ColorAdjustFilter(double red, double green, double blue)
        {
        }
    }

    // Nearest ImageSharp operation: saturation raised by the gain.
    public sealed class ColorBoostFilter : IFilter, IImageSharpFilter
    {
        private readonly double gain;

        public ColorBoostFilter(double gain)
        {
            this.gain = gain;
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Saturate((float)(1 + gain));
        }
    }

    public sealed class ContrastFilter : IFilter, IImageSharpFilter
    {
        private readonly double level;

        // level on Lumia's -1..1 scale, 0 leaving the image as it is.
        public ContrastFilter(double level)
        {
            this.level = level;
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Contrast((float)(1 + level));
        }
    }

    // Passes the image through: ImageSharp has no despeckle (noise removal) operation.
    public sealed class DespeckleFilter : IFilter
    {
        public DespeckleFilter(DespeckleLevel level)
        {
        }
    }

    // Nearest ImageSharp operation: brightness scaled by 2^gain, the gain being in exposure stops.
    public sealed class ExposureFilter : IFilter, IImageSharpFilter
    {
        private readonly double gain;

        public ExposureFilter(ExposureMode mode, double gain)
        {
            this.gain = gain;
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Brightness((float)Math.Pow(2, gain));
        }
    }

    public sealed class GrayscaleFilter : IFilter, IImageSharpFilter
    {
        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Grayscale();
        }
    }

    public sealed class HueSaturationFilter : IFilter, IImageSharpFilter
    {
        private readonly double hue;
        private readonly double saturation;

        // Both on Lumia's -1..1 scale (0 leaves the image as it is); values past it are taken as its ends.
        public HueSaturationFilter(double hue, double saturation)
        {
            this.hue = Math.Max(-1, Math.Min(1, hue));
            this.saturation = Math.Max(-1, Math.Min(1, saturation));
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.Hue((float)(hue * 180)).Saturate((float)(1 + saturation));
        }
    }

    // Passes the image through: ImageSharp has no white, gray and black point levels operation.
    public sealed class LevelsFilter : IFilter
    {
        public LevelsFilter(double white, double gray, double black)
        {
        }
    }

    // Passes the image through: ImageSharp has no local contrast boost.
    public sealed class LocalBoostFilter : IFilter
    {
        public LocalBoostFilter(double level, double size, double pixelLevel, double pixelSize)
        {
        }
    }

    public sealed class SharpnessFilter : IFilter, IImageSharpFilter
    {
        public SharpnessFilter(int level)
        {
        }

        void IImageSharpFilter.Apply(IImageProcessingContext context)
        {
            context.GaussianSharpen();
        }
    }

    // Passes the image through: ImageSharp has no colour temperature and tint operation.
    public sealed class TemperatureAndTintFilter : IFilter
    {
        public TemperatureAndTintFilter(double temperature, double tint)
        {
        }
    }

    // Passes the image through: ImageSharp has no whiteboard enhancement.
    public sealed class WhiteboardEnhancementFilter : IFilter
    {
    }
}
