/*
 * Compares two version strings after removing every "v". The result is positive when online is
 * newer, zero when equal and negative when older.
 */
namespace selmelia.Core.Helpers
{
	public static class VersionsComparison
    {
        public static int CompareVersions(string online, string local)
        {
            var onlineVersion = new System.Version(online.Replace("v", string.Empty));
            var localVersion = new System.Version(local.Replace("v", string.Empty));
            return onlineVersion.CompareTo(localVersion);
        }       
    }
}
