/*
 * Map model for a fixed web map page that raises its URL again whenever the view appears and has
 * nothing to refresh on Update.
 */
using MvvmCross.Commands;

namespace selmelia.Core.ViewModels
{
    public class OnlineMapModel : BaseViewModel, IMapModel
    {
        public OnlineMapModel()
        {
            MapUrl = "https://tracker-map.example/map";
        }

        public string MapUrl { get; }


        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaisePropertyChanged(() => MapUrl);
        }

        public void Update()
        {
            //not needed
        }
    }
}
