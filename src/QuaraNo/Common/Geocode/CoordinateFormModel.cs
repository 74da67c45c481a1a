namespace QuaraNo.Common.Geocode
{
    /// <summary>
    /// A geographic position in decimal degrees (WGS84), as entered in the coordinate form.
    /// </summary>
    public class CoordinateFormModel
    {
        [System.ComponentModel.DataAnnotations.Range(-90d, 90d)]
        public double? Latitude { get; set; }

        [System.ComponentModel.DataAnnotations.Range(-180d, 180d)]
        public double? Longitude { get; set; }
    }
}
