/*
 * Base tick on a gauge dial. It holds a fixed angle in degrees and exposes the same angle in
 * radians.
 */
using selmelia.Core.Extensions;

namespace selmelia.Core.Model.Instruments
{
    public class TickViewModel
    {
        public TickViewModel(float angle)
        {
            Angle = angle;
        }

        public float Angle { get; }
        public float Angle_Rad => Angle.ToRad();
    }
}
