namespace FyberPlugin
{
    /// <summary>
    /// Plain holder for longitude and latitude passed to the ad plugin; values are not
    /// range-checked.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Longitude
        /// </summary>
        public double Long { get; set; }

        /// <summary>
        /// Latitude
        /// </summary>
        public double Lat { get; set; }
    }
}
