/*
 * Needle of an analog gauge: its angle in degrees and its image style names, with AngleRad derived
 * from the angle.
 */
using selmelia.Core.Extensions;
using MvvmCross.ViewModels;

namespace selmelia.Core.Model.Instruments
{
    public class NeedleModel : MvxNotifyPropertyChanged
    {
        private float _angle;
        public NeedleModel(float angle, string imageStyle, string coverViewStyle = null)
        {
            Angle = angle;
            ImageStyle = imageStyle;
            CoverViewStyle = coverViewStyle;
        }

        public string ImageStyle { get; }
        public string CoverViewStyle { get; }
        public float AngleRad => Angle.ToRad();
        public float Angle
        {
            get => _angle;
            set
            {
                // AngleRad has no field of its own, so it is raised here, and only when the angle
                // actually changes.
                if (SetProperty(ref _angle, value))
                    RaisePropertyChanged(nameof(AngleRad));
            }
        }
    }
}
