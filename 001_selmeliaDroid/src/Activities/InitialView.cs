using Android.App;
using Android.OS;
using selmelia.Core.ViewModels;
using selmelia.Droid.Infrastructure;

namespace selmelia.Droid.Activities
{
    /// <summary>
    /// The start screen while InitialViewModel sets the app up; it opens onboarding or the main screen.
    /// </summary>
    [Activity(Theme = "@style/selmelia_theme", NoHistory = true)]
    [InitActivityPresentation]
    public class InitialView : BaseActivity<InitialViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Window.SetBackgroundDrawableResource(Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait
                ? Resource.Drawable.backgroud_gradient_portrait : Resource.Drawable.backgroud_gradient_landscape);
        }
    }
}
