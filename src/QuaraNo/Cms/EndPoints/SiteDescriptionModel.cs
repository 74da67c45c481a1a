using System;
using System.Collections.Generic;

namespace QuaraNo.Cms.EndPoints
{
    /// <summary>
    /// The urls a site offers: its nodes and its actions.
    /// </summary>
    public class SiteDescriptionModel
    {
        public DateTime? Created { get; set; }

        public string Version { get; set; }

        public List<SiteDescriptionUrlModel> Urls { get; set; } = new List<SiteDescriptionUrlModel>();
    }

    public class SiteDescriptionUrlModel
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public SiteDescriptionUrlSource Source { get; set; }

        public uint? FkNode { get; set; }

        public uint? FkDomain { get; set; }

        /// <summary>
        /// Set when the url needs an authorization; null for a public url.
        /// </summary>
        public SiteDescriptionAuthorizationModel Authorization { get; set; }

        /// <summary>
        /// True for an action that answers scripts (JSON) rather than a page.
        /// </summary>
        public bool? AjaxRequest { get; set; }
    }

    public enum SiteDescriptionUrlSource
    {
        Node = 0,
        Action = 1,
    }

    /// <summary>
    /// What a url requires: the roles or authorization names of its action, when known.
    /// </summary>
    public class SiteDescriptionAuthorizationModel
    {
        public List<string> Roles { get; set; }
    }
}
