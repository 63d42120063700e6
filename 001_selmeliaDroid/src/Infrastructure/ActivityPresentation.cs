/*
 * Declares an empty subclass of MvvmCross's activity presentation attribute, adding nothing of its
 * own.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace selmelia.Droid.Infrastructure
{
    public class ActivityPresentation : MvxActivityPresentationAttribute { }
}
