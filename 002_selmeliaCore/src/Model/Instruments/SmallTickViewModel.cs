/*
 * An unlabelled gauge tick that carries only its angle.
 */
namespace selmelia.Core.Model.Instruments
{
    public class SmallTickViewModel : TickViewModel
    {
        public SmallTickViewModel(float angle) : base(angle)
        {
        }
    }
}
