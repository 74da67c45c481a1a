/*
 * Holds one directive of a Content-Security-Policy header as a base source, three flags and a list
 * of extra hosts, and renders it as the header value. Merge combines two directives into a new one
 * and changes neither input. AddDomain, Merge and ToValue each lock the Domains list they read or
 * change, so these methods can share an instance across threads.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaraNo.Cms.CSP
{
    /// <summary>
    /// One directive of a Content-Security-Policy header: its base source, flags and extra hosts.
    /// </summary>
    public class ContentSecurityPolicy
    {
        /// <summary>
        /// Without a change, a directive allows only its own origin.
        /// </summary>
        public ContentSecurityPolicySource Source { get; set; } = ContentSecurityPolicySource.Self;
        public bool Data { get; set; }
        public bool UnsafeEval { get; set; }
        public bool UnsafeInline { get; set; }
        public List<string> Domains { get; } = new List<string>();

        public ContentSecurityPolicy AddDomain(string domain)
        {
            lock (Domains)
            {
                // Empty names and duplicates are ignored; returning this lets calls be chained.
                if (!string.IsNullOrEmpty(domain) && !Domains.Contains(domain))
                {
                    Domains.Add(domain);
                }
            }

            return this;
        }

        /// <summary>
        /// The sources of both policies; flags are set when either sets them. The other policy may
        /// be null.
        /// </summary>
        public ContentSecurityPolicy Merge(ContentSecurityPolicy other)
        {
            // The source with the higher enum value wins, and each flag is set when either side
            // sets it.
            var merged = new ContentSecurityPolicy()
            {
                Source = other != null && other.Source > Source ? other.Source : Source,
                Data = Data || (other?.Data ?? false),
                UnsafeEval = UnsafeEval || (other?.UnsafeEval ?? false),
                UnsafeInline = UnsafeInline || (other?.UnsafeInline ?? false)
            };
            // This directive's hosts come first, then the other's new ones, so order is kept and
            // nothing repeats. The two locks are taken one after the other, never nested.
            lock (Domains)
            {
                merged.Domains.AddRange(Domains);
            }
            if (other != null)
            {
                lock (other.Domains)
                {
                    merged.Domains.AddRange(other.Domains.Where(d => !merged.Domains.Contains(d)));
                }
            }

            return merged;
        }

        /// <summary>
        /// The directive's value, e.g. "'self' data: https://a.example".
        /// </summary>
        public string ToValue()
        {
            var parts = new List<string>();
            switch (Source)
            {
                // 'none' is written only when nothing else follows it. None with Data gives just
                // "data:".
                case ContentSecurityPolicySource.None:
                    if (Domains.Count == 0 && !Data)
                    {
                        parts.Add("'none'");
                    }
                    break;
                case ContentSecurityPolicySource.Self:
                    parts.Add("'self'");
                    break;
                case ContentSecurityPolicySource.Any:
                    parts.Add("*");
                    break;
            }
            if (UnsafeInline)
            {
                parts.Add("'unsafe-inline'");
            }
            if (UnsafeEval)
            {
                parts.Add("'unsafe-eval'");
            }
            if (Data)
            {
                parts.Add("data:");
            }
            lock (Domains)
            {
                parts.AddRange(Domains);
            }

            return string.Join(" ", parts);
        }
    }
}
