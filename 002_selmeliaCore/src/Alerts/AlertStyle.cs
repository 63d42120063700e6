/*
 * Lists the presentation kinds an alert can take, numbered zero to three.
 */
namespace selmelia.Core.Alerts
{
  public enum AlertStyle
  {
    Alert = 0,
    Sheet = 1,
    Notification = 2,
    ChooseCameraInput = 3
  }
}
