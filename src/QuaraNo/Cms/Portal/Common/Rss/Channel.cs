/*
 * Plain data classes holding an RSS channel's header fields and its image URL; lastBuildDate is
 * nullable, and no logic lives here.
 */
using System;

namespace QuaraNo.Cms.Portal.Common.Rss
{
    public class Channel
    {
        public string title { get; set; }
        public string description { get; set; }
        public string link { get; set; }
        public DateTime? lastBuildDate { get; set; }
        public string docs { get; set; }
        public string generator { get; set; }


        public Image image { get; set; }
    }

    public class Image
    {
        public string url { get; set; }
    }
}
