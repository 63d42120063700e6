/*
 * Lists the visual roles an alert button can take, numbered zero to two.
 */
namespace selmelia.Core.Alerts
{
  public enum AlertActionStyle
  {
    Default = 0,
    Cancel = 1,
    Destructive = 2
  }
}
