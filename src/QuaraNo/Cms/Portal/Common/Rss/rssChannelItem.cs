/*
 * One RSS item's fields. Only description carries the RssCData marker, and pubDate may be null.
 */
using System;

namespace QuaraNo.Cms.Portal.Common.Rss
{
    public class rssChannelItem
    {
        public string title { get; set; }

        [RssCDataAttribute]
        public string description { get; set; }
        
        public DateTime? pubDate { get; set; }

        public string guid { get; set; }

        public string link { get; set; }

    }
}
