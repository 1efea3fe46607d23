// Stand-in for the Windows Phone API Windows.Media.Effects.SlowMotionEffectDefinition: the definition of the
// phone's slow-motion video effect, carrying its time stretch rate in the effect's properties.
using Windows.Foundation.Collections;

namespace Windows.Media.Effects
{
    public sealed class SlowMotionEffectDefinition : IVideoEffectDefinition
    {
        private readonly PropertySet properties = new PropertySet();

        public SlowMotionEffectDefinition()
        {
            TimeStretchRate = 1.0;
        }

        public string ActivatableClassId
        {
            get { return "Windows.Media.Effects.SlowMotionEffect"; }
        }

        public IPropertySet Properties
        {
            get { return properties; }
        }

        public double TimeStretchRate
        {
            get { return (double)properties["TimeStretchRate"]; }
            set { properties["TimeStretchRate"] = value; }
        }
    }
}
