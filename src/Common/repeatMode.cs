namespace KMusic.Common
{
    /// <summary>
    /// Whether the end of the last song plays the first one again.
    /// </summary>
    public enum repeatMode
    {
        noRepeat,
        allRepeat
    }
}
