/*
 * Declares a read-only property that exposes a database path as a string.
 */
namespace selmelia.Data.Contracts
{
    public interface IStore
    {
        string DatabasePath { get; }
    }
}
