/*
 * Names the two mobile platforms, iOS and Android, numbered from zero.
 */
namespace selmelia.Core.API.Models
{
    public enum Platform
    {
        Ios,
        Android
    }
}
