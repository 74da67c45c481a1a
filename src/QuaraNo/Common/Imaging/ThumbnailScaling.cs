namespace QuaraNo.Common.Imaging
{
    /// <summary>
    /// How an image is fitted into a width x height box.
    /// </summary>
    public enum ThumbnailScaling
    {
        /// <summary>
        /// Fill the box exactly; what sticks out is cut off around the centre.
        /// </summary>
        Crop,

        /// <summary>
        /// Fit inside the box keeping the aspect ratio; never enlarged.
        /// </summary>
        Scale
    }
}
