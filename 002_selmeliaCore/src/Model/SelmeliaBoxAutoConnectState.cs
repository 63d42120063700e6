/*
 * Lists the stages of automatic box connection: connecting, validating and cancelled.
 */
namespace selmelia.Core.Model
{
    public enum SelmeliaBoxAutoConnectState
    {
        Connecting = 0,
        Validating = 1,
        Cancelled = 2
    }
}
