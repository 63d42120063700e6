namespace selmelia.Droid.Enums
{
    /// <summary>
    /// Keys of the presentation bundle that the view presenter reads; the name is the key.
    /// </summary>
    public enum PresentationBundleKeyOption
    {
        MainStack
    }
}
