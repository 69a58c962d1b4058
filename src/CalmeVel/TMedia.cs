namespace CalmeVel
{
    /// <summary>
    /// The kind of a media file. DBHyperText indexes its MultiMediaTypes array with it, so the
    /// order must stay as it is.
    /// </summary>
    public enum TMedia
    {
        mtUndefined,
        mtImage,
        mtSound,
        mtVideo
    }
}
