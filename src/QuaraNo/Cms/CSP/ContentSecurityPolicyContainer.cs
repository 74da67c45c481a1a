using System.Collections.Generic;

namespace QuaraNo.Cms.CSP
{
    /// <summary>
    /// The directives of a Content-Security-Policy; a null directive is left out of the header.
    /// </summary>
    public class ContentSecurityPolicyContainer
    {
        public ContentSecurityPolicy ConnectSrc { get; set; }
        public ContentSecurityPolicy ScriptSrc { get; set; }
        public ContentSecurityPolicy FrameAncestors { get; set; }
        public ContentSecurityPolicy FormAction { get; set; }

        /// <summary>
        /// This policy with the other's additions; the other may be null.
        /// </summary>
        public ContentSecurityPolicyContainer Merge(ContentSecurityPolicyContainer other)
        {
            return new ContentSecurityPolicyContainer()
            {
                ConnectSrc = Merge(ConnectSrc, other?.ConnectSrc),
                ScriptSrc = Merge(ScriptSrc, other?.ScriptSrc),
                FrameAncestors = Merge(FrameAncestors, other?.FrameAncestors),
                FormAction = Merge(FormAction, other?.FormAction)
            };
        }

        /// <summary>
        /// The header value, or null when no directive is set.
        /// </summary>
        public string ToHeaderValue()
        {
            var directives = new List<string>();
            Add(directives, "connect-src", ConnectSrc);
            Add(directives, "script-src", ScriptSrc);
            Add(directives, "frame-ancestors", FrameAncestors);
            Add(directives, "form-action", FormAction);

            return directives.Count == 0 ? null : string.Join("; ", directives);
        }

        private static ContentSecurityPolicy Merge(ContentSecurityPolicy a, ContentSecurityPolicy b)
        {
            if (a == null)
            {
                return b?.Merge(null);
            }

            return a.Merge(b);
        }

        private static void Add(List<string> directives, string name, ContentSecurityPolicy policy)
        {
            if (policy != null)
            {
                directives.Add(name + " " + policy.ToValue());
            }
        }
    }
}
