namespace selmelia.Core.Alerts.Contracts
{
    /// <summary>
    /// Marks an alert description, whatever its result type.
    /// </summary>
    public interface IAlert
    {
    }
}
