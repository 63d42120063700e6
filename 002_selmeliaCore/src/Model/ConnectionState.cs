/*
 * Lists connection states from disconnected to connected, plus a bad connection state.
 */
namespace selmelia.Core.Model
{
    public enum ConnectionState
    {
        Disconnected = 0, 
        Connecting = 1, 
        Connected = 2, 
        BadConnection = 3
    }
}
