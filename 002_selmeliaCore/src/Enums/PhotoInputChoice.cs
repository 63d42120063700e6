/*
 * Names the two photo sources: camera or library.
 */
namespace selmelia.Core.Enums
{
    public enum PhotoInputChoice
    {
        Camera,
        Library
    }
}
