// Stand-in for the Lumia VideoEffects component (namespace VideoEffects): the definition of a video effect
// that runs a chain of Lumia Imaging filters over each frame. The effect itself is native media code that is
// not to be had, so the definition only carries its filter chain factory and frame sizes.
using System.Collections.Generic;
using Windows.Foundation.Collections;
using Windows.Media.Effects;

namespace VideoEffects
{
    public delegate IEnumerable<Lumia.Imaging.IFilter> FilterChainFactory();

    public sealed class LumiaEffectDefinition : IVideoEffectDefinition
    {
        private readonly PropertySet properties = new PropertySet();

        private readonly FilterChainFactory factory;

        public LumiaEffectDefinition(FilterChainFactory factory)
        {
            this.factory = factory;
        }

        public string ActivatableClassId
        {
            get { return "VideoEffects.LumiaEffect"; }
        }

        public IPropertySet Properties
        {
            get { return properties; }
        }

        public uint InputWidth
        {
            set { properties["InputWidth"] = value; }
        }

        public uint InputHeight
        {
            set { properties["InputHeight"] = value; }
        }

        public uint OutputWidth
        {
            set { properties["OutputWidth"] = value; }
        }

        public uint OutputHeight
        {
            set { properties["OutputHeight"] = value; }
        }
    }
}
