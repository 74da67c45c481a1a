/*
 * Payload that GetTrackedUrl encrypts into the tracking link's key; only I, T and R are set there.
 */
namespace QuaraNo.Cms.Portal.Common.Rss {
    public class TrackExternalUrlShortModel {
        public uint? I { get; set; }
        public int? T { get; set; }
        public uint? F { get; set; }
        public int? R { get; set; }
        public uint? A { get; set; }
    }

    
}
